/*
 * Wraps a Unity WWW download and adds an optional local cache. Load creates the object and hands
 * it to WwwResLoader, which drives InternalLoadAsync. That coroutine tries the cached copy from
 * WwwResCache first, then the original URL, stores a successful network result in the cache, and
 * finally calls Finish to set the done flag and notify WwwResLoader. The accessors forward to the
 * current WWW and return null, zero or empty when there is none, such as before loading starts or
 * after Dispose.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class WwwRes : System.IDisposable
{
  #region data members
  protected string m_strUrl;
  protected string m_strLocalUrl;
  protected WWW m_www;
  /// <summary>
  /// Set only by Finish. isDone reports this flag rather than the WWW's own, so it turns true only
  /// after caching, and it also turns true when the download failed.
  /// </summary>
  protected bool m_bDone;
  protected bool m_bEnabledCache = true;
  #endregion // data members    

  #region constructor, destructor
  protected WwwRes(string strUrl, bool bEnableCache)
  {
    m_strUrl = strUrl;
    m_bEnabledCache = bEnableCache;
  }
  #endregion // constructor, destructor

  #region System.IDisposable implementation
  private static readonly Dictionary<string, string> DEFAULT_RESPONSE_HEADERS = new Dictionary<string, string>();

  /// <summary>
  /// Unloads the bundle of a successful download with Unload(false), which keeps objects already
  /// loaded from it. It then disposes the WWW and marks the resource finished so that anything
  /// waiting on it stops.
  /// </summary>
  public void Dispose()
  {
    if (m_www != null)
    {
      if (m_www.isDone &&
          string.IsNullOrEmpty(m_www.error) &&
          (m_www.assetBundle != null))
      {
        m_www.assetBundle.Unload(false);
      }
      m_www.Dispose();
      m_www = null;
    }

    Finish();
  }
  #endregion // System.IDisposable implementation

  #region member access
  public AssetBundle assetBundle
  {
    get { return (m_www != null) ? m_www.assetBundle : null; }
  }

  public AudioClip audioClip
  {
    get { return (m_www != null) ? m_www.audioClip : null; }
  }

  public byte[] bytes
  {
    get { return (m_www != null) ? m_www.bytes : null; }
  }

  public int bytesDownloaded
  {
    get { return (m_www != null) ? m_www.bytesDownloaded : 0; }
  }

  public string error
  {
    get { return (m_www != null) ? m_www.error : null; }
  }

  public bool isDone
  {
    get { return m_bDone; }
  }

  public float progress
  {
    get { return (m_www != null) ? m_www.progress : 0; }
  }

  public Dictionary<string, string> responseHeaders
  {
    // Each call returns a fresh copy of an empty dictionary, so callers may modify it without
    // affecting one another.
    get { return (m_www != null) ? m_www.responseHeaders : new Dictionary<string, string>(DEFAULT_RESPONSE_HEADERS); }
  }

  public string text
  {
    get { return (m_www != null) ? m_www.text : string.Empty; }
  }

  public Texture2D texture
  {
    get { return (m_www != null) ? m_www.texture : null; }
  }

  public Texture2D textureNonReadable
  {
    get { return (m_www != null) ? m_www.textureNonReadable : null; }
  }

  public string url
  {
    get { return m_strUrl; }
  }
  #endregion // member access

  #region member functions

  /// <summary>
  /// The constructor is protected, so this is how instances are created; the load is queued with
  /// WwwResLoader before the object is returned.
  /// </summary>
  static public WwwRes Load(string strUrl, bool bEnableCache = true)
  {
    WwwRes res = new WwwRes(strUrl, bEnableCache);
    WwwResLoader.Load(res);
    return res;
  }

  public YieldInstruction Wait()
  {
    return WwwResLoader.Wait(this);
  }

  public void LoadImageIntoTexture(Texture2D tex)
  {
    if (m_www == null)
    {
      return;
    }
    m_www.LoadImageIntoTexture(tex);
  }

  public AudioClip GetAudioClip(bool threeD)
  {
    return (m_www != null) ? m_www.GetAudioClip(threeD) : null;
  }
  public AudioClip GetAudioClip(bool threeD, bool stream)
  {
    return (m_www != null) ? m_www.GetAudioClip(threeD, stream) : null;
  }
  public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
  {
    return (m_www != null) ? m_www.GetAudioClip(threeD, stream, audioType) : null;
  }

  /// <summary>
  /// With caching on, a local URL from WwwResCache is tried first. A successful read finishes at
  /// once, while a failed one removes the cache entry and falls through to the network. "Cache
  /// MISS" is logged both when there is no entry and when the entry fails.
  /// </summary>
  public IEnumerator InternalLoadAsync()
  {
    if (m_bEnabledCache)
    {
      m_strLocalUrl = WwwResCache.GetLocalUrl(m_strUrl);
      if (!string.IsNullOrEmpty(m_strLocalUrl))
      {
        m_www = new WWW(m_strLocalUrl);
        yield return m_www;
        if (string.IsNullOrEmpty(m_www.error))
        {
          Log.Print(string.Format("Cache HIT : {0} ({1})", m_strUrl, m_strLocalUrl));
          Finish();

          yield break;
        }
        WwwResCache.RemoveEntry(m_strUrl);
      }
      Log.Print(string.Format("Cache MISS : {0}", m_strUrl));
    }

    m_www = new WWW(m_strUrl);
    yield return m_www;

    if (m_bEnabledCache &&
        (m_www != null) &&
        string.IsNullOrEmpty(m_www.error))
    {
      // Only error-free network results are cached, keyed by the original URL.
      WwwResCache.AddData(m_strUrl, m_www.bytes);
    }

    // Runs whether or not the download failed, so consumers must check error.
    Finish();
  }

  /// <summary>
  /// Polls once per frame until Finish has run.
  /// </summary>
  public IEnumerator InternalWaitAsync()
  {
    while (!m_bDone)
    {
      yield return null;
    }
  }

  protected void Finish()
  {
    m_bDone = true;
    WwwResLoader.Finish(this);
  }
  #endregion // member functions    
}
