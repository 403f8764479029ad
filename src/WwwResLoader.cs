/*
 * Runs WwwRes loads as coroutines on one component, at most 20 at a time. The component is found
 * or created on a GameObject named "WwwResLoader". Requests beyond the limit wait in a list and
 * start from Update in arrival order as slots free. A slot is freed only by Finish, which also
 * drops a request still waiting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WwwResLoader : MonoBehaviour
{
    protected const string GAMEOBJECT_NAME = "WwwResLoader";
    protected const int MAX_WWW_LOAD = 20;

    protected static GameObject m_go = null;
    protected static WwwResLoader m_loader = null;

    protected HashSet<WwwRes> m_wwwLoading = new HashSet<WwwRes>();
    protected List<WwwRes> m_wwwWaitQueue = new List<WwwRes>();

    public static void Load(WwwRes wres) {
        Init();

        m_loader._Load(wres);
    }

    public static Coroutine Wait(WwwRes wres) {
        Init();

        return m_loader._Wait(wres);
    }

    public static void Finish(WwwRes wres) {
        Init();

        m_loader._Finish(wres);
    }

    /// <summary>
    /// Reuses an existing object and component by name before creating either.
    /// </summary>
    protected static void Init() {
        if (m_go == null ||
            m_loader == null)
        {
            m_go = GameObject.Find(GAMEOBJECT_NAME);
            if (m_go == null)
            {
                m_go = new GameObject(GAMEOBJECT_NAME);
            }

            m_loader = m_go.GetComponent<WwwResLoader>();
            if (m_loader == null)
            {
                m_loader = m_go.AddComponent<WwwResLoader>();
            }
        }

        if (m_loader == null)
            Log.Error("Failed to create instance for WwwResLoader");
    }

    protected void _Load(WwwRes wres) {
        if (m_wwwLoading.Count < MAX_WWW_LOAD)
            LoadAsync(wres);
        else
            m_wwwWaitQueue.Add(wres);
    }

    protected void LoadAsync(WwwRes wres) {
        m_wwwLoading.Add(wres);
        StartCoroutine(wres.InternalLoadAsync());
    }

    protected Coroutine _Wait(WwwRes wres) {
        return StartCoroutine(wres.InternalWaitAsync());
    }

    protected void _Finish(WwwRes wres) {
        // A request not yet started is taken out of the wait queue instead.
        if (!m_wwwLoading.Remove(wres)) {
            m_wwwWaitQueue.Remove(wres);
        }
    }

    void Update() {
        // Starts as many waiting requests as free slots allow each frame.
        while (m_wwwWaitQueue.Count > 0 && m_wwwLoading.Count < MAX_WWW_LOAD)
        {
            var wres = m_wwwWaitQueue[0];
            m_wwwWaitQueue.RemoveAt(0);
            LoadAsync(wres);
        }
    }
}
