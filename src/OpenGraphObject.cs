/// <summary>
/// Base for share descriptors: each subclass constructor fills the protected action, object type,
/// title, description and image fields, and the two URL builders turn them into a posting path and
/// a template page address that carries the share's metadata as query parameters.
/// </summary>
public abstract class OpenGraphObject
{
	protected string _OGAction;
	protected string _OGObject;
	protected string _OGTemplate="template.php";	
	protected string _locale;
	protected string _title;
	protected bool _explicitShare;
	private bool _postOnWall;
	protected uint _bonusItemId ;
	protected uint _bonusItemCount ;
	private string _appId=WSConst.FACEBOOK_APP_ID ;
	private string _appName=WSConst.FACEBOOK_APP_NAME;
	private string _appUrl=WSConst.FACEBOOK_APP_URL;
	
	protected string _image;
	protected string _video;
	protected string _description;
	protected string _profile_id;
	
	protected string _id=string.Empty;

	
	/// <summary>
	/// The unique id ends up at the tail of the appUrl parameter, and the locale is read once here
	/// rather than when URLs are built.
	/// </summary>
	public OpenGraphObject (string uniqueId, bool bPostOnWall)
	{
		_locale=LocaleHelper.GetLocale()	;
		_id=uniqueId	;
		_postOnWall=bPostOnWall	;
	}
		
	public bool IsExplicit()
	{return _explicitShare ; }
	public void setOnWall(bool b)
	{_postOnWall=b ; }
	/// <summary>
	/// Builds "me/{appName}:{action}". Only explicit shares get the explicitly_shared flag, so
	/// _postOnWall has no effect otherwise. For example, appName "a", action "win", explicit and on
	/// wall gives "me/a:win?fb:explicitly_shared=true".
	/// </summary>
	public string getUrlOpenGraph()
	{			

		string theChain= "me/"+_appName+":"+_OGAction ;
		if (_explicitShare)
			theChain+= "?fb:explicitly_shared="+ (_postOnWall? "true" : "false") ;
		return theChain ;
							
	}
	public string getUrlTemplate()
	{
		
		string theChain;
		
		theChain		=	WSConst.URL_OPENGRAPH_BASE+"/facebook/opengraph/"+_OGTemplate;
		theChain		+= "?";
		// An empty title is replaced by a fixed default and written back into _title, so later
		// calls also see the default.
		if (_title.Length==0)
			_title="My Perfect Man";
		theChain += "title="+Utils.PrepareURLForOpenGraph(_title);
		theChain += "&description="+Utils.PrepareURLForOpenGraph(_description);
		theChain += "&image="+Utils.PrepareURLForOpenGraph(_image) ;
		// The profile id is not encoded, and when it is null it adds an empty value.
		theChain += "&profile_id="+_profile_id;
		theChain += "&locale="+_locale;
		theChain += "&appName="+_appName;
		theChain += "&appId="+_appId;
		theChain += "&type="+_OGObject;
		// Only the app URL is encoded, and the suffix built from action, object, language and _id
		// is appended after it unencoded.
		theChain += "&appUrl="+Utils.PrepareURLForOpenGraph(_appUrl)+"?"+_OGAction+_OGObject+Const.CURRENT_LANG+"="+_id ;												
							
		return theChain ;							
	}

	public uint getOGBonusId()
	{
		return _bonusItemId ;
	}
	public uint getOGBonusCount()
	{
		return _bonusItemCount ;
	}
	public string getOGObject()
	{ 
		return _OGObject ;
	}
	
}
