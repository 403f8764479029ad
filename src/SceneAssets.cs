/*
 * Acts as a scene-level registry for textures, animation clips, audio clips and prefabs assigned
 * in its four public arrays. In Awake the first instance becomes the static instance and indexes
 * each array by object name. The static Find methods then answer by exact name and return null
 * before that Awake or when the name is absent.
 */
using UnityEngine;

using System.Collections.Generic;

public class SceneAssets : MonoBehaviour
{
  /// <summary>
  /// Read only once, in Awake, so later changes to these arrays do not show up in lookups.
  /// </summary>
  public Texture[] m_textures = null;
  public AnimationClip[] m_animationClips = null;
  public AudioClip[] m_audioClips = null;
  public GameObject[] m_prefabs = null;


  /// <summary>
  /// Name-to-asset maps built from the arrays; when two entries share a name, the later array
  /// element replaces the earlier one.
  /// </summary>
  protected Dictionary<string, Texture> m_dicTextures = new Dictionary<string, Texture>();
  protected Dictionary<string, AnimationClip> m_dicAnimationClips = new Dictionary<string, AnimationClip>();
  protected Dictionary<string, AudioClip> m_dicAudioClips = new Dictionary<string, AudioClip>();
  protected Dictionary<string, GameObject> m_dicPrefabs = new Dictionary<string, GameObject>();

  #region static
  protected static SceneAssets m_instance = null;

  static public Texture FindTexture(string _strName)
  {
    if (m_instance == null)
    {
      return null;
    }
    return m_instance._FindTexture(_strName);
  }

  static public AnimationClip FindAnimationClip(string _strName)
  {
    if (m_instance == null)
    {
      return null;
    }
    return m_instance._FindAnimationClip(_strName);
  }

  static public AudioClip FindAudioClip(string _strName)
  {
    if (m_instance == null)
    {
      return null;
    }
    return m_instance._FindAudioClip(_strName);
  }

  static public GameObject FindPrefab(string _strName)
  {
    if (m_instance == null)
    {
      return null;
    }
    return m_instance._FindPrefab(_strName);
  }
  #endregion // static

  #region implementation
  /// <summary>
  /// A second SceneAssets logs an error and leaves its own dictionaries empty, so lookups keep
  /// going to the first instance.
  /// </summary>
  protected void Awake()
  {
    if (m_instance != null)
    {
      Debug.LogError("Multiple instance of SceneAssets found");
      return;
    }
    m_instance = this;

    if (m_textures != null)
    {
      foreach (Texture tex in m_textures)
      {
        m_dicTextures[tex.name] = tex;
      }
    }

    if (m_animationClips != null)
    {
      foreach (AnimationClip anim in m_animationClips)
      {
        m_dicAnimationClips[anim.name] = anim;
      }
    }

    if (m_audioClips != null)
    {
      foreach (AudioClip audioClip in m_audioClips)
      {
        m_dicAudioClips[audioClip.name] = audioClip;
      }
    }

    if (m_prefabs != null)
    {
      foreach (GameObject prefab in m_prefabs)
      {
        m_dicPrefabs[prefab.name] = prefab;
      }
    }
  }

  /// <summary>
  /// Matching is exact and case-sensitive, and a missing key gives null.
  /// </summary>
  protected Texture _FindTexture(string _strName)
  {
    Texture texture;
    if (!m_dicTextures.TryGetValue(_strName, out texture))
    {
      texture = null;
    }
    return texture;
  }

  protected AnimationClip _FindAnimationClip(string _strName)
  {
    AnimationClip ac;
    if (!m_dicAnimationClips.TryGetValue(_strName, out ac))
    {
      ac = null;
    }
    return ac;
  }

  protected AudioClip _FindAudioClip(string _strName)
  {
    AudioClip ac;
    if (!m_dicAudioClips.TryGetValue(_strName, out ac))
    {
      ac = null;
    }
    return ac;
  }

  protected GameObject _FindPrefab(string _strName)
  {
    GameObject go;
    if (!m_dicPrefabs.TryGetValue(_strName, out go))
    {
      go = null;
    }
    return go;
  }
  #endregion // implementation    
}
