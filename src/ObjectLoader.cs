using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Component that loads one resource and hands it to a callback. Given a WwwRes it waits for the
/// download, fills the result for the asked type and calls the success callback, or the error
/// callback (with error set) when the download or the asset is missing; a failed download is asked
/// again once through ObjectFactory.Retry. Given an asset that is already at hand (scene assets) it
/// just hands that one over. Callbacks come from a coroutine, never from inside SetParams; the
/// coroutine starts at the loader's Start, so a loader on an inactive object loads once it is active.
/// When the callbacks have run the loader is stopped (IsStoped) and its WwwRes handed back to
/// ObjectFactory (SaveBundle); a stopped loader then removes its component, as its owners take an
/// attached loader for a load in progress (Element.IsLoadingView).
/// Results by type: string -> Text (unzipped when the file is a zip archive) and Bytes; Texture /
/// Texture2D -> texture, TextureNonReadable and asset; GameObject, AudioClip or any other type ->
/// asset, the asset bundle's main asset, with bundle.
/// </summary>
public class ObjectLoader : MonoBehaviour
{
	private const int MAX_RETRY = 1;

	private WwwRes m_res;
	private Type m_type;
	private CallBackLoad m_onSuccess;
	private CallBackLoad m_onError;
	private object[] m_params;
	private string m_name = string.Empty;
	private string m_url = string.Empty;
	private string m_error;
	private UnityEngine.Object m_asset;
	private Texture2D m_texture;
	private Texture2D m_textureNonReadable;
	private AssetBundle m_bundle;
	private string m_text;
	private byte[] m_bytes;
	private bool m_isOwnedAsset;
	private bool m_isStoped;
	private float m_timeStartLoading;
	private IEnumerator m_loading;

	#region member access
	public string nameToLoad { get { return m_name; } }

	public string url { get { return m_url; } }

	public string error { get { return m_error; } }

	public object[] Params { get { return m_params; } }

	public UnityEngine.Object asset { get { return m_asset; } }

	public Texture2D texture { get { return m_texture; } }

	public Texture2D TextureNonReadable { get { return m_textureNonReadable; } }

	public AssetBundle bundle { get { return m_bundle; } }

	public string Text { get { return m_text; } }

	public byte[] Bytes { get { return m_bytes; } }

	/// <summary>
	/// True when the asset was downloaded for this loader, so its user may destroy it; false for an
	/// asset handed over from the scene.
	/// </summary>
	public bool IsOwnedAsset { get { return m_isOwnedAsset; } }

	/// <summary>
	/// True once loading is over: callbacks done, or stopped.
	/// </summary>
	public bool IsStoped { get { return m_isStoped; } }

	/// <summary>
	/// Time.time when SetParams was called.
	/// </summary>
	public float TimeStartLoading { get { return m_timeStartLoading; } }
	#endregion

	/// <summary>
	/// _pathInGame is the name given back as nameToLoad; _onComplete is called instead of _onSuccess
	/// when loading fails.
	/// </summary>
	public void SetParams(WwwRes _path, string _pathInGame, Type _type, CallBackLoad _onSuccess, CallBackLoad _onComplete = null, params object[] _params)
	{
		Init(_pathInGame, _onSuccess, _onComplete, _params);
		m_res = _path;
		m_type = _type;
		if (_path != null)
		{
			m_url = _path.url;
		}
		m_loading = LoadFromRes();
	}

	public void SetParams(UnityEngine.Object _asset, string _name, CallBackLoad _onSuccess, params object[] _params)
	{
		Init(_name, _onSuccess, null, _params);
		m_asset = _asset;
		m_texture = _asset as Texture2D;
		m_textureNonReadable = m_texture;
		m_isOwnedAsset = false;
		m_loading = DeliverAsset();
	}

	private void Start()
	{
		StartCoroutine(m_loading);
	}

	/// <summary>
	/// No callback is called after Stop. Stopping twice does nothing.
	/// </summary>
	public void Stop()
	{
		if (m_isStoped)
		{
			return;
		}
		m_isStoped = true;
		StopAllCoroutines();
		Release();
		Destroy(this);
	}

	public void Abort()
	{
		Stop();
	}

	public void LoadImageIntoTexture(Texture2D _tex)
	{
		if (m_res != null)
		{
			m_res.LoadImageIntoTexture(_tex);
		}
	}

	private void OnDestroy()
	{
		Stop();
	}

	private void Init(string _name, CallBackLoad _onSuccess, CallBackLoad _onError, object[] _params)
	{
		m_name = (_name != null) ? _name : string.Empty;
		m_onSuccess = _onSuccess;
		m_onError = _onError;
		m_params = _params;
		m_error = null;
		m_isStoped = false;
		m_timeStartLoading = Time.time;
	}

	private IEnumerator DeliverAsset()
	{
		yield return null;
		if (m_asset == null)
		{
			m_error = "No asset given for " + m_name;
		}
		Finish();
	}

	private IEnumerator LoadFromRes()
	{
		int retry = 0;
		while (true)
		{
			if (m_res == null)
			{
				yield return null;
				m_error = "No resource to load for " + m_name;
				break;
			}
			yield return m_res.Wait();
			if (string.IsNullOrEmpty(m_res.error))
			{
				m_error = null;
				ReadResult();
				break;
			}
			m_error = m_res.error;
			if (retry >= MAX_RETRY || ObjectFactory.instance == null)
			{
				break;
			}
			// Retry releases this loader's use of the failed download and gives a fresh one, or
			// null when ObjectFactory does not hold that download.
			WwwRes retried = ObjectFactory.instance.Retry(m_res, m_url);
			if (retried == null)
			{
				break;
			}
			retry++;
			Log.Warn("ObjectLoader: retry " + m_url + " (" + m_error + ")", Log.LOGTYPE_LOAD);
			m_res = retried;
		}
		Finish();
	}

	private void ReadResult()
	{
		m_bytes = m_res.bytes;
		if (m_type == typeof(string))
		{
			m_text = IsZip(m_bytes) ? ZipUtils.UnzipFileFromByteArray(m_bytes) : m_res.text;
			return;
		}
		m_isOwnedAsset = true;
		m_bundle = m_res.assetBundle;
		if (m_bundle != null)
		{
			m_asset = m_bundle.mainAsset;
		}
		if (m_type == typeof(Texture) || m_type == typeof(Texture2D))
		{
			m_texture = m_asset as Texture2D;
			m_textureNonReadable = m_texture;
			if (m_texture == null)
			{
				// A plain image file rather than a bundle.
				m_texture = m_res.texture;
				m_textureNonReadable = m_res.textureNonReadable;
				m_asset = m_texture;
			}
		}
		else if (m_type == typeof(AudioClip) && !(m_asset is AudioClip))
		{
			// A plain sound file rather than a bundle.
			m_asset = m_res.GetAudioClip(false);
		}
		if (m_asset == null)
		{
			m_error = "No " + m_type.Name + " in " + m_url;
		}
	}

	private static bool IsZip(byte[] _bytes)
	{
		return _bytes != null && _bytes.Length >= 4 && _bytes[0] == 'P' && _bytes[1] == 'K' && _bytes[2] == 3 && _bytes[3] == 4;
	}

	private void Finish()
	{
		m_isStoped = true;
		if (m_error == null)
		{
			if (m_onSuccess != null)
			{
				m_onSuccess(this);
			}
		}
		else
		{
			Log.Warn("ObjectLoader: failed to load " + m_name + " " + m_url + " : " + m_error, Log.LOGTYPE_LOAD);
			if (m_onError != null)
			{
				m_onError(this);
			}
		}
		Release();
		Destroy(this);
	}

	// Hands the WwwRes back to ObjectFactory, once.
	private void Release()
	{
		if (m_res != null && ObjectFactory.instance != null)
		{
			ObjectFactory.instance.SaveBundle(m_res);
		}
		m_res = null;
	}
}
