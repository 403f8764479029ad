/*
 * Gives access by name to GameObjects stored under a root object called "Resources". That root is
 * either already in the scene or arrives when the LEVEL_DELAYED level is loaded additively. Call
 * Init to start the load and run FinalizeInitCoroutine to completion to cache the root; only then
 * can Find return anything. Once found, the root is deactivated, and Find returns its direct
 * children.
 */
using UnityEngine;

using System;
using System.Collections;

public static class SceneResources
{
  #region static
  private const string LEVEL_DELAYED = "MPM_Resources_960x640";
  private const string GAMEOBJECT_ROOT_PATH = "Resources";
  private static GameObject m_goRoot = null;
  #endregion // static

  #region static
  static private AsyncOperation m_asyncLoad = null;
  static private DateTime m_dt0;
  /// <summary>
  /// Uses an active root right away if one exists; otherwise it starts the additive load, but not
  /// while an earlier load is still running.
  /// </summary>
  static public void Init()
  {
    if (string.IsNullOrEmpty(LEVEL_DELAYED))
    {
      return;
    }

    GameObject goRoot = FindResourcesRoot();
    if (goRoot != null)
    {
      m_goRoot = goRoot;
      return;
    }

    if ((m_asyncLoad != null) && !m_asyncLoad.isDone)
    {
      return;
    }
    m_dt0 = DateTime.Now;
    m_asyncLoad = Application.LoadLevelAdditiveAsync(LEVEL_DELAYED);
    if (m_asyncLoad != null)
    {
      Log.Print(String.Format("Loading delayed level \"{0}\" asynchronously", LEVEL_DELAYED));
    }
  }

  /// <summary>
  /// Waits on the pending AsyncOperation so that FinalizeInit looks for the root only after the
  /// level's objects exist.
  /// </summary>
  static public IEnumerator FinalizeInitCoroutine()
  {
    if (string.IsNullOrEmpty(LEVEL_DELAYED))
    {
      yield break;
    }

    if (m_asyncLoad != null)
    {
      yield return m_asyncLoad;
    }
    FinalizeInit();
  }

  static public UnityEngine.Object Find(String strName)
  {
    CheckInit();

    UnityEngine.Object obj = _Find(strName);
    if (obj == null)
    {
      Log.Warn(string.Format("Failed to find \"{0}\" in SceneResources. Add the scene \"{1}\" containing resources in File>Build Settings.", strName, LEVEL_DELAYED));
    }
    return obj;
  }
  #endregion // static

  #region implementation
  /// <summary>
  /// Only reports that a load is still in progress; it neither waits nor aborts, so the lookup that
  /// follows will miss.
  /// </summary>
  static private void CheckInit()
  {
    if ((m_goRoot != null) || (m_asyncLoad == null))
    {
      return;
    }

    if (!m_asyncLoad.isDone)
    {
      Log.Error(String.Format("Level \"{0}\" still loading ({1}%), check you have called the coroutine FinalizeInitCoroutine() and you have waited its completion", LEVEL_DELAYED, m_asyncLoad.progress * 100));
      return;
    }
  }

  static private void FinalizeInit()
  {
    if ((m_goRoot != null) || (m_asyncLoad == null))
    {
      return;
    }

    TimeSpan dtLoad = DateTime.Now - m_dt0;
    Log.Print(String.Format("Finished loading delayed level \"{0}\" in {1} sec.", LEVEL_DELAYED, dtLoad.TotalSeconds));

    m_goRoot = FindResourcesRoot();
    m_asyncLoad = null;
  }

  /// <summary>
  /// GameObject.Find returns only active objects, so once SetActive(false) runs, the root cannot be
  /// found this way again and m_goRoot must hold the reference. Deactivating the root also disables
  /// every stored object.
  /// </summary>
  static private GameObject FindResourcesRoot()
  {
    GameObject goRoot = null;
    goRoot = GameObject.Find(GAMEOBJECT_ROOT_PATH);

    if (goRoot != null)
    {
      goRoot.SetActive(false);
    }

    return goRoot;
  }

  static private UnityEngine.Object _Find(String strName)
  {
    if (m_goRoot == null)
    {
      return null;
    }
    // Searches the direct children of the root by name, not deeper descendants.
    Transform tr = m_goRoot.transform.FindChild(strName);
    if (tr == null)
    {
      return null;
    }
    return tr.gameObject;
  }
  #endregion // implementation
}
