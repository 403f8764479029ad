/*
 * A static logger that filters each message through two bit masks before writing it. DebugLevel
 * selects which of Print, Warn, Error and Critical are active, and TypeLevel selects which message
 * types pass. Print adds the tag registered for the exact type, and Warn, Error and Critical wrap
 * the message in colored rich text. Every message that passes goes to the Unity console and, after
 * init has opened a path, is also appended to a file until end closes it. Trace instead logs
 * straight to the console, with the class and method taken from the stack.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using System.Diagnostics;
using System.Reflection;
public static class Log 
{

    // Consts
    #region LOG_TYPES
    public const int LOGTYPE_ACTION_LOG = 1;
    /// <summary>
    /// Each type is a separate power of two, so types can be combined with | into the TypeLevel
    /// mask and tested with &amp;.
    /// </summary>
    public const int LOGTYPE_FACEBOOK = 2;
    public const int LOGTYPE_GAMEPLAY = 4;
    public const int LOGTYPE_CONFIG =		8;
	public const int LOGTYPE_HONEY_TRACK =	16;
	public const int LOGTYPE_HTTP =			32;
	public const int LOGTYPE_MISSION =		64;
	public const int LOGTYPE_LOAD =			128;
	public const int LOGTYPE_JAVASCRIPT =	256;
	public const int LOGTYPE_CURRENCY =		512;
	public const int LOGTYPE_GD =			1024;//Graine d'espoir
	public const int LOGTYPE_DISASTER =		2048;
	public const int LOGTYPE_FRIENDS  =		4096;
	public const int LOGTYPE_SEND_ACTIONS = 8192;
    public const int LOGTYPE_CHARACTER = 16384;
    public const int LOGTYPE_GAME_FLOW = 32768;
    public const int LOGTYPE_MOBILE_UUID = 65536;
    public const int LOGTYPE_APPSFLYER = 131072;
	public const int LOGTYPE_ACTION_LOG_STORAGE = 262144;
	public const int LOGTYPE_GUI_MANAGER = 524288;
	public const int LOGTYPE_STARTING_GAME = 1048576;
	public const int LOGTYPE_LOAD_PLAYER = 2097152;
	public const int LOGTYPE_ANIMATION = 4194304;
	public const int LOGTYPE_INSTANCE_ID = 8388608;
	public const int LOGTYPE_PUSH_NOTIFICATION = 16777216;
    #endregion


    #region LOG_LEVELS
    /// <summary>
    /// Levels are separate bits as well; DebugLevel is their OR, and each output method tests a
    /// single one of them.
    /// </summary>
    public const int LOG_INFO     = 1;
    public const int LOG_WARN     = 2;
    public const int LOG_ERROR    = 4;
    public const int LOG_CRITICAL = 8;
    #endregion

    #region LOG_CATEGORY_NAMES
    // Category names the callers pass as logType; each is one of the LOGTYPE_* bits above, or -1
    // (every bit: shown whatever the enabled types) for the general ones. 0 selects nothing.
    public const int NETWORK = LOGTYPE_HTTP;
    public const int INPUT = LOGTYPE_GAMEPLAY;
    public const int BREAKDOWN = LOGTYPE_GAMEPLAY;

    public static class LOG_FLAG
    {
        public const int LOG_FLAG_FACEBOOK = LOGTYPE_FACEBOOK;
        public const int LOG_FLAG_ERROR = -1;
        public const int LOG_FLAG_DEBUG_MODE = -1;
    }

    public static class Layer
    {
        public const int Facebook = LOGTYPE_FACEBOOK;
        public const int Main = LOGTYPE_GAME_FLOW;
        public const int Web = LOGTYPE_HTTP;
    }

    public static class Channel
    {
        public const int HONEY_TRACKS = LOGTYPE_HONEY_TRACK;
    }

    public static class CHANNEL
    {
        public const int HUD = LOGTYPE_GUI_MANAGER;
    }

    public static class ErrorLevel
    {
        public const int INFO = -1;
    }

    public static class Filter
    {
        public const int BONUS = LOGTYPE_GAMEPLAY;
        public const int FRIEND = LOGTYPE_FRIENDS;
        public const int NET = LOGTYPE_HTTP;
    }

    public static class FILTER
    {
        public const int POUF = LOGTYPE_ANIMATION;
    }

    public static class Levels
    {
        public const int AUTHENTIFICATION = LOGTYPE_MOBILE_UUID;
        public const int PURCHASES = LOGTYPE_CURRENCY;
        public const int VERBOSE = -1;
    }

    public static class LogMask
    {
        public const int DEBUG = -1;
        public const int WEB = LOGTYPE_HTTP;
    }

    public static class LogType
    {
        public const int DBG = -1;
        public const int F_CRITICAL_ERROR = -1;
        public const int W_AB_TEST = LOGTYPE_CONFIG;
        public const int W_CLOUD_SAVE = LOGTYPE_LOAD_PLAYER;
        public const int W_CONSOLE = -1;
        public const int W_GENERAL_OPERATIONS = LOGTYPE_GAME_FLOW;
        public const int W_STARTING_STATE = LOGTYPE_STARTING_GAME;
    }

    public static class NetworkDebugLevel
    {
        public const int NONE = 0;
    }

    public static class Tag
    {
        public const int LoadStep = LOGTYPE_LOAD_PLAYER;
        public const int Loading = LOGTYPE_STARTING_GAME;
    }

    public static class Type
    {
        public const int MISSIONS = LOGTYPE_MISSION;
    }

    public static class ZONE
    {
        public const int ZONE_CONNECTION = LOGTYPE_FACEBOOK;
        public const int ZONE_GENERAL_ERROR = -1;
    }
    #endregion
    
    // Variables
    static private StreamWriter m_writer;
    
    static string WARN_MESSAGE_BEGIN = "<color=yellow>Warning : ";
    static string WARN_MESSAGE_END = "</color>";

    static string ERROR_MESSAGE_BEGIN = "<color=red>Error : ";
    static string ERROR_MESSAGE_END = "</color>";

  	static string CRITICAL_MESSAGE_BEGIN = "<color=magenta>Critical : ";
    static string CRITICAL_MESSAGE_END = "</color>";

	/// <summary>
	/// Keyed by the exact logType value, so a combined mask or -1 never matches an entry and is
	/// printed without a tag.
	/// </summary>
	static Dictionary<int, logTypeInfo> m_colorDico = new Dictionary<int, logTypeInfo>();

	/// <summary>
	/// Sets defaults: every type enabled and levels WARN, ERROR and CRITICAL, since the second
	/// SetLoggingLevel replaces the first. Print therefore shows nothing until LOG_INFO is added
	/// again.
	/// </summary>
	public static void startConfiguration()
	{
		// Comportement par défaut
		SetLoggingLevel(LOG_INFO | LOG_WARN | LOG_ERROR | LOG_CRITICAL);
		// -1 has every bit set, so every logType passes the TypeLevel test.
		enableMessageType(-1);
		
		SetLoggingLevel(LOG_WARN | LOG_ERROR | LOG_CRITICAL);
		
		// These register plain bracket tags, not colors. SetMessageTypeColor keeps the first entry
		// for a key, so calling this again changes nothing.
		SetMessageTypeColor(LOGTYPE_ACTION_LOG, "[ACTION_LOG:]");
		SetMessageTypeColor(LOGTYPE_FACEBOOK, "[FACEBOOK:]");
		SetMessageTypeColor(LOGTYPE_HTTP, "[HTTP:]");
		SetMessageTypeColor(LOGTYPE_MISSION, "[MISSION:]");
		SetMessageTypeColor(LOGTYPE_LOAD, "[LOAD:]");
		SetMessageTypeColor(LOGTYPE_JAVASCRIPT, "[JAVASCRIPT:]");
		SetMessageTypeColor(LOGTYPE_CURRENCY, "[CURRENCY:]");
		
		SetMessageTypeColor(LOGTYPE_HONEY_TRACK, "[HONEY_TRACK:]");
		
		SetMessageTypeColor(LOGTYPE_GD, "[GD]");
		SetMessageTypeColor(LOGTYPE_DISASTER, "[DISASTER]");

		SetMessageTypeColor(LOGTYPE_FRIENDS, "[FRIEND]");
		SetMessageTypeColor(LOGTYPE_SEND_ACTIONS, "[SEND_ACTIONS]");

        SetMessageTypeColor(LOGTYPE_CHARACTER, "[CHARACTER]");
        SetMessageTypeColor(LOGTYPE_GAME_FLOW, "[GAME_FLOW]");
        SetMessageTypeColor(LOGTYPE_MOBILE_UUID, "[MOBILE_UUID]");

        SetMessageTypeColor(LOGTYPE_APPSFLYER, "[APPSFLYER:]");

		SetMessageTypeColor(LOGTYPE_STARTING_GAME, "[START:]");
		SetMessageTypeColor(LOGTYPE_LOAD_PLAYER, "[LOAD_PLAYER:]");
		SetMessageTypeColor(LOGTYPE_ANIMATION, "[ANIMATION:]");
		SetMessageTypeColor(LOGTYPE_INSTANCE_ID, "[INSTANCE_ID:]");

		SetMessageTypeColor(LOGTYPE_PUSH_NOTIFICATION, "[PUSH_NOTIFICATION:]");
	}
	
	/// <summary>
	/// With the default empty path OpenFile returns at once, and logging goes to the console only.
	/// </summary>
	public static void init(string _path = ""){
		OpenFile (_path);
	}
	public static void end(){
		closeFile ();
	}
	// Functions 
	public static int DebugLevel { get; set; }
    public static void SetLoggingLevel(int nDebugLevel)
    {
        DebugLevel = nDebugLevel;
	}

    public static int TypeLevel { get; set; }
	public static void enableMessageType(int nTypeLevel)
	{
        TypeLevel = nTypeLevel;
	}

	public struct logTypeInfo
	{
		public string richTextBegin;
		public string richTextEnd;
		
		public logTypeInfo(string _richTextBegin, string _richTextEnd)
		{
			richTextBegin = _richTextBegin;
			richTextEnd = _richTextEnd;
		}
	};
	/// <summary>
	/// A key that is already present is left untouched, so the first registration for a type wins.
	/// </summary>
	public static void SetMessageTypeColor(int nTypeLevel, string richTextInfoBegin, string richTextInfoEnd = "")
	{
		if(m_colorDico.ContainsKey(nTypeLevel))
		{
			return;
		}
		m_colorDico.Add(nTypeLevel, new logTypeInfo(richTextInfoBegin, richTextInfoEnd));
	}
	 /// <summary>
	 /// Three gates: the LOG_INFO bit in DebugLevel, an overlap between TypeLevel and logType, then
	 /// a tag lookup. For example, with DebugLevel 15, TypeLevel -1 and logType 32 (LOGTYPE_HTTP),
	 /// "x" is logged as "[HTTP:]x". With DebugLevel 14 nothing is logged.
	 /// </summary>
	 public static void Print(object cMessage, int logType = -1)
	{
		if ((DebugLevel & LOG_INFO) != 0)
		{
			if ((TypeLevel & logType) != 0)
			{
				if(m_colorDico.ContainsKey(logType))
				{
					logTypeInfo currentInfo = m_colorDico[logType];
					toStdin(currentInfo.richTextBegin + cMessage + currentInfo.richTextEnd);
				}
				else
				{
					toStdin(cMessage);
				}

				// Only an exact LOGTYPE_HONEY_TRACK value reaches the viewer; the raw message goes
				// there without the tag.
				if(logType == LOGTYPE_HONEY_TRACK)
				{
					HoneyTracksViewer.Instance.AddMessage(cMessage.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Warn, Error and Critical skip the tag dictionary and use only their fixed colored prefix and
	/// suffix.
	/// </summary>
	public static void Warn(object cMessage, int logType = -1)
	{
		if ((DebugLevel & LOG_WARN) != 0)
		{
			if ((TypeLevel & logType) != 0)
			{
				// The true flag sends this through LogWarning; Error and Critical use the default
				// and go through LogError.
				toStderr(WARN_MESSAGE_BEGIN + cMessage + WARN_MESSAGE_END, true);
			}
		}
	}

	public static void Error(object cMessage, int logType = -1)
	{
		if ((DebugLevel & LOG_ERROR) != 0)
		{
			if ((TypeLevel & logType) != 0)
			{
				toStderr(ERROR_MESSAGE_BEGIN + cMessage + ERROR_MESSAGE_END);
			}
		}
	}
	
	public static void Critical(object cMessage, int logType = -1)
	{
		if ((DebugLevel & LOG_CRITICAL) != 0)
		{
			if ((TypeLevel & logType) != 0)
			{
				toStderr(CRITICAL_MESSAGE_BEGIN + cMessage + CRITICAL_MESSAGE_END);
			}
		}
	}

	static void toStdin( object cMessage )
	{
		// The console line gets a trailing newline; the file copy below does not, as WriteLine
		// adds its own.
		UnityEngine.Debug.Log(cMessage + "\n");
		
		if (m_writer != null)
		{
			WriteFile(cMessage.ToString());
		}
	}

	static void toStderr(object cMessage, bool warning = false)
	{
		if(warning)
		{
			UnityEngine.Debug.LogWarning(cMessage); 
		}
		else
		{
			UnityEngine.Debug.LogError(cMessage); 
		}
		
		if (m_writer != null)
		{
			WriteFile(cMessage.ToString());
		}
	}
	
	/// <summary>
	/// CreateText replaces any existing file at the path. AutoFlush writes each line to disk
	/// straight away, and exceptions are swallowed, leaving the writer as it was.
	/// </summary>
	static bool OpenFile(string _path)
	{
		if (_path ==null || _path == string.Empty)
			return false;
        try
        {
                FileInfo f = new FileInfo(_path);
                m_writer = f.CreateText();
                m_writer.AutoFlush = true;
		}
		catch
		{
		}
                return m_writer != null;												
		}

	/// <summary>
	/// Write exceptions are swallowed, so a failing file never stops console logging.
	/// </summary>
	static void WriteFile(string _data)
	{
		if (m_writer == null)
			return;
		
		try
		{
	                m_writer.WriteLine (_data);		
		}catch
		{}

}
	
	/// <summary>
	/// Resetting the writer to null makes toStdin and toStderr skip the file from then on.
	/// </summary>
	static void closeFile()
	{
		if (m_writer != null)
        {
			m_writer.Close();
			m_writer = null;
		}
        }
        
    /// <summary>
    /// Frame 0 is Trace itself and frame 1 its caller, so index 2 picks the caller's caller. It is
    /// clamped to the last frame when the stack is shallower.
    /// </summary>
    public static void Trace( object format , params object[] paramList )
    {
		System.Diagnostics.StackTrace cStackTrace = new StackTrace( );
		
		int i = 2;
		if ( i >= cStackTrace.FrameCount )
		{
			i = cStackTrace.FrameCount - 1;
		}
		
		StackFrame cFrame = cStackTrace.GetFrame( i );
		
		// Only placeholders {3} and {4} appear, so the prefix shows "[Type.Method] == " and the
		// file, line and column arguments are not printed.
		string logmsg = string.Format( "[{3}.{4}] == ", cFrame.GetFileName( ), cFrame.GetFileLineNumber( ), cFrame.GetFileColumnNumber( ), cFrame.GetMethod( ).ReflectedType.Name, cFrame.GetMethod( ).Name );
		
		UnityEngine.Object objResult = null;
		// A trailing UnityEngine.Object becomes the console context object; it also stays in
		// paramList for formatting.
		if ( paramList.Length > 0 && paramList[paramList.Length-1] is UnityEngine.Object )
		{
			objResult = paramList[paramList.Length-1] as UnityEngine.Object;
		}
		

		// A string is used as a format over paramList: Trace("hp={0}", 5) logs "[T.M] == hp=5".
		// Any other object is logged through ToString, and paramList is used only for the context
		// object.
		if ( format is string )
		{
			logmsg += format as string;
			UnityEngine.Debug.Log( string.Format( logmsg, paramList ), objResult );
		}
		else
		{
			logmsg += format.ToString( );
			UnityEngine.Debug.Log( logmsg, objResult );
		}
	}
}
