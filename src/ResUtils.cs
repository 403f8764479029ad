/*
 * Resolves assets by bare file name before falling back to slower sources. The Find helpers reduce
 * a path to its file name and query the SceneAssets or SceneResources registries. The Load methods
 * add a new ObjectLoader to a caller-supplied GameObject and give it either the asset already
 * found or a WwwRes download from ObjectFactory, along with the Unity type to expect.
 * InstantiatePrefab instead returns a live instance at once, taken from a registry hit or from
 * Resources.Load.
 */
using UnityEngine;



/// <summary>
/// Mutable description of one request. LoadResource switches on Type and uses Name as the registry
/// key, and the whole object is passed to ObjectFactory for the download fallback.
/// </summary>
public class ResParam
{
  protected ResType m_nType;
  protected string m_strPath;
  protected string m_strName;
  protected string m_strPreviewType;

  public ResParam(ResType _type, string _path, string _name, string _previewType = "")
  {
    m_nType = _type;
    m_strPath = _path;
    m_strName = _name;
    m_strPreviewType = _previewType;
  }

  public ResType Type { get { return m_nType; } set { m_nType = value; } }

  public string Path { get { return m_strPath; } set { m_strPath = value; } }

  public string Name { get { return m_strName; } set { m_strName = value; } }

  public string PreviewType { get { return m_strPreviewType; } set { m_strPreviewType = value; } }
}

public static class ResUtils
{
  /// <summary>
  /// Tries three sources in order: the SceneAssets prefab registry, then the SceneResources
  /// hierarchy, then Resources.Load. The registries are keyed by the bare file name, so
  /// "ui/menu/Pause.prefab" is looked up as "Pause", while Resources.Load receives the path
  /// unchanged.
  /// </summary>
  static public GameObject InstantiatePrefab(string _strPath, bool _bCloneSceneResource = false)
  {
    GameObject goResource = null;
    if (!string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);

      GameObject prefab = SceneAssets.FindPrefab(strName);
      if (prefab != null)
      {
        // A SceneAssets hit is always returned as a new instance, so the registered prefab stays
        // untouched.
        return GameObject.Instantiate(prefab) as GameObject;
      }
      else
      {
        goResource = SceneResources.Find(strName) as GameObject;
        if (goResource != null)
        {
          // By default the shared scene object itself is returned, so callers that change or
          // destroy it affect every later lookup; pass true to get a clone.
          if (_bCloneSceneResource)
          {
            goResource = GameObject.Instantiate(goResource) as GameObject;
          }

          return goResource;
        }
      }
    }

    // Reached only when neither registry has the name; a failure is logged and null is returned
    // instead of throwing.
    Object _resource = Resources.Load(_strPath);
    if (_resource == null)
    {
      Log.Error("Failed to retrieve prefab in Resources at path: " + _strPath);
      return null;
    }
    goResource = GameObject.Instantiate(_resource) as GameObject;

    return goResource;
  }

  /// <summary>
  /// Returns null without touching _goAttachLoader when _resParam is null. Otherwise every call
  /// adds another ObjectLoader to _goAttachLoader. A registry hit short-circuits the request and
  /// does not give _cbOnLoadError to the loader, and ResTypes not listed in the switch go straight
  /// to the download.
  /// </summary>
  static public ObjectLoader LoadResource(ResParam _resParam, GameObject _goAttachLoader, CallBackLoad _cbOnLoadSuccess, CallBackLoad _cbOnLoadError = null, params object[] objList)
  {
    if (_resParam == null)
    {
      return null;
    }
    ObjectLoader ol = _goAttachLoader.AddComponent<ObjectLoader>();

    switch (_resParam.Type)
    {
      case ResType.TexturePng:
      case ResType.PreviewPng:
        Texture tex = ResUtils.FindSceneAssetsTexture(_resParam.Name);

        if (tex != null)
        {
          ol.SetParams(tex, _resParam.Name, _cbOnLoadSuccess, objList);
          return ol;
        }
        break;

      case ResType.Sound:
        AudioClip ac = ResUtils.FindSceneAssetsAudioClip(_resParam.Name);

        if (ac != null)
        {
          ol.SetParams(ac, _resParam.Name, _cbOnLoadSuccess, objList);
          return ol;
        }
        break;

      case ResType.GameObject:
      case ResType.SceneElement:
        GameObject prefab = ResUtils.FindSceneAssetsPrefab(_resParam.Name);

        if (prefab != null)
        {
          ol.SetParams(prefab, _resParam.Name, _cbOnLoadSuccess, objList);
          return ol;
        }
        break;
    }


    // Download fallback: the ResType selects the type the loader expects, for example Sound maps
    // to AudioClip, and unlisted types keep Object.
    WwwRes www = ObjectFactory.instance.GetResLoader(_resParam);
    System.Type resType = typeof(Object);
    switch (_resParam.Type)
    {
      case ResType.GameObject:
      case ResType.SceneElement:
        resType = typeof(GameObject);
        break;

      case ResType.TexturePng:
      case ResType.PreviewPng:
        resType = typeof(Texture);
        break;

      case ResType.Sound:
        resType = typeof(AudioClip);
        break;
    }
    ol.SetParams(www, _resParam.Name, resType, _cbOnLoadSuccess, _cbOnLoadError, objList);

    return ol;
  }

  /// <summary>
  /// Same hit-or-download pattern as LoadResource, but with an explicit path and name instead of a
  /// ResParam.
  /// </summary>
  static public ObjectLoader LoadTexture(string _strPath, string _strNameTex, GameObject _goAttachLoader, CallBackLoad _cbOnLoadSuccess, CallBackLoad _cbOnLoadError, params object[] objList)
  {
    ObjectLoader ol = _goAttachLoader.AddComponent<ObjectLoader>();

    Texture tex = ResUtils.FindSceneAssetsTexture(_strNameTex);

    if (tex != null)
    {
      ol.SetParams(tex, _strNameTex, _cbOnLoadSuccess, objList);
    }
    else
    {
      // Only the exact string "preview/android/" routes to the preview loader with the fixed
      // "preview" argument; any other path, even one that differs only in a trailing slash, uses
      // the plain texture loader.
      WwwRes www = _strPath == "preview/android/" ? ObjectFactory.instance.GetPreviewPng(_strPath, _strNameTex, "preview") : ObjectFactory.instance.GetTexturePng(_strPath, _strNameTex);
      ol.SetParams(www, _strNameTex, typeof(Texture), _cbOnLoadSuccess, _cbOnLoadError, objList);
    }

    return ol;
  }

  /// <summary>
  /// Unlike LoadTexture and LoadGameObject, the error callback here is optional and defaults to
  /// null.
  /// </summary>
  static public ObjectLoader LoadAudioClip(string _strPath, string _strNameSound, GameObject _goAttachLoader, CallBackLoad _cbOnLoadSuccess, CallBackLoad _cbOnLoadError = null, params object[] objList)
  {
    ObjectLoader ol = _goAttachLoader.AddComponent<ObjectLoader>();

    AudioClip ac = ResUtils.FindSceneAssetsAudioClip(_strNameSound);

    if (ac != null)
    {
      ol.SetParams(ac, _strNameSound, _cbOnLoadSuccess, objList);
    }
    else
    {
      WwwRes www = ObjectFactory.instance.GetSoundLoader(_strPath, _strNameSound);
      ol.SetParams(www, _strNameSound, typeof(AudioClip), _cbOnLoadSuccess, _cbOnLoadError, objList);
    }

    return ol;
  }

  static public ObjectLoader LoadGameObject(string _strPath, string _strNamePrefab, GameObject _goAttachLoader, CallBackLoad _cbOnLoadSuccess, CallBackLoad _cbOnLoadError, params object[] objList)
  {
    ObjectLoader ol = _goAttachLoader.AddComponent<ObjectLoader>();

    GameObject prefab = ResUtils.FindSceneAssetsPrefab(_strNamePrefab);

    if (prefab != null)
    {
      ol.SetParams(prefab, _strNamePrefab, _cbOnLoadSuccess, objList);
    }
    else
    {
      WwwRes www = ObjectFactory.instance.GetBundleLoader(_strPath, _strNamePrefab, string.Empty);
      ol.SetParams(www, _strNamePrefab, typeof(GameObject), _cbOnLoadSuccess, _cbOnLoadError, objList);
    }

    return ol;
  }

  /// <summary>
  /// Looks only in SceneResources, which logs a warning on a miss; it never clones and never falls
  /// back to Resources.
  /// </summary>
  static public GameObject FindSceneResourcesPrefab(string _strPath)
  {
    if (string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      return null;
    }

    string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);
    GameObject prefab = SceneResources.Find(strName) as GameObject;

    return prefab;
  }
  /// <summary>
  /// The four SceneAssets finders share one pattern: strip the directory and extension, so
  /// "tex/bg_main.png" becomes "bg_main", then query SceneAssets, which gives null until a
  /// SceneAssets component has run Awake.
  /// </summary>
  static public Texture FindSceneAssetsTexture(string _strPath)
  {
    if (string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      return null;
    }

    string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);
    Texture texture = SceneAssets.FindTexture(strName);

    return texture;
  }

  static public AnimationClip FindSceneAssetsAnimationClip(string _strPath)
  {
    if (string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      return null;
    }

    string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);
    AnimationClip ac = SceneAssets.FindAnimationClip(strName);

    return ac;
  }

  static public AudioClip FindSceneAssetsAudioClip(string _strPath)
  {
    if (string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      return null;
    }

    string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);
    AudioClip ac = SceneAssets.FindAudioClip(strName);

    return ac;
  }

  static public GameObject FindSceneAssetsPrefab(string _strPath)
  {
    if (string.IsNullOrEmpty("MPM_Resources_960x640"))
    {
      return null;
    }

    string strName = System.IO.Path.GetFileNameWithoutExtension(_strPath);
    GameObject prefab = SceneAssets.FindPrefab(strName);

    return prefab;
  }

}
