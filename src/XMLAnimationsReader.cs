/*
 * Loads an XML file from a path through UnityEngine.WWW and keeps the document's first top-level
 * child as the animations node. Animations stays null until a load yields non-empty text whose
 * root has at least one child.
 */
using System.Collections;

public class XMLAnimationsReader
{
	private XMLNode 		_xmlDoc         ;
	
	private XMLNode			_animationsNode ;
	
	public XMLAnimationsReader () { _xmlDoc = null; }
	
	/// <summary>
	/// A coroutine, so it must be run by a Unity coroutine for the yield to wait on the download.
	/// </summary>
	public IEnumerator LoadAnim( string path )
	{
        
        UnityEngine.WWW loader = new UnityEngine.WWW(path);
        yield return loader;
        
		// Empty or null text leaves both fields as they were before the call.
		if ( loader.text != null && loader.text != string.Empty )
        {
    		XMLParser xmlParser = new XMLParser();
	
			_xmlDoc=xmlParser.Parse(loader.text);
	
	        System.Collections.Generic.List<XMLNode> animations = _xmlDoc.children;
			
			if ( animations != null && animations.Count != 0 )
			{
				_animationsNode = animations[0] ;
			}
		}
	}
	
	public XMLNode Animations { get{ return _animationsNode ; } }
}
