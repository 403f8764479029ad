/*
 * Keeps a stack of popups under one root object, with the newest on top, and queues popups to open
 * later against the game clock. Opening creates the popup through the factory, pauses the game if
 * the popup freezes it, deactivates the previous top, then starts a coroutine that waits for
 * assets before showing and restacking. Closing removes the popup, activates whatever is now on
 * top and unpauses the game once the stack is empty. Restacking renames popups with a three-digit
 * order prefix, spaces them along z and puts one shared grey mask just behind the highest popup
 * that uses it. The root, mask and instance are static and are built together the first time the
 * instance is read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopupManager : MonoBehaviour
{
	private struct TempoPopup
	{
		public string typePopup;
		public object[] parameters;
		public double timer;
	}
	
	/// <summary>
	/// Z gap between stacked popups, so index 2 sits at POPUP_POSITION.z - 40.
	/// </summary>
	private const float m_incZ = -20.0f;
	
	private static GameObject m_parentPopup = null;
	
	private static UMovieClip m_mcLoading;
	private static GameObject m_planeGrey;
	private static PopupManager m_instance;
	private static PopupBase m_curPopup;
	
	private List<PopupBase>	m_popupList = new List<PopupBase>();
	/// <summary>
	/// Pending popups whose timer is an absolute game time, not a delay.
	/// </summary>
	private List<TempoPopup> m_tempoPopup;
	/// <summary>
	/// Seconds spent with no popup open; it resets to zero on every frame that has a popup, and
	/// IsNoMorePopupToDisplay compares it with 5.
	/// </summary>
	private float m_timePopupIdle;
	/// <summary>
	/// Cleared only while CloseAllPopup runs, so any OpenPopup call made during that loop returns
	/// null.
	/// </summary>
	private bool m_isPopupEnabled = true;
	
	//Only call by script
	public static PopupManager instance
	{
		get
		{
			// The first read builds the root under the object tagged GUI, then the loading clip,
			// the mask and the queue; the mask needs the root to exist first.
			if(m_instance == null)
			{
				m_parentPopup = new GameObject("PopupManager");
				m_parentPopup.transform.parent = GameObject.FindGameObjectWithTag("GUI").transform;
				m_parentPopup.transform.localPosition = new Vector3(0, 0, 700);
				m_instance = m_parentPopup.AddComponent<PopupManager>();
				
				m_mcLoading = PopupBase.InitAnimAssetLoading();
				m_mcLoading.gameObject.name = "0-Loading";
				
				CreatePopupDarkMask();
				m_planeGrey.name = "1-Mask";
				
				m_instance.m_timePopupIdle = 0;						
				m_instance.m_tempoPopup = new List<TempoPopup>();
			}//end if
			return m_instance;
		}
	}//end instance
	
	private void OnDestroy()
	{
		if(m_planeGrey != null){
			DestroyObject(m_planeGrey);
			m_planeGrey = null;
		}
		m_tempoPopup.Clear();
	}//end OnDestroy
	
	public GameObject PopupRoot { get { return m_parentPopup; } }
	public bool IsPopupShown { get { return m_popupList.Count > 0; } }
	public PopupBase currentPopup { get { return (m_popupList.Count == 0)?null:m_popupList[m_popupList.Count-1]; } }
	public string CurrentPopupType { get { return (m_popupList.Count == 0)?string.Empty:m_popupList[m_popupList.Count-1].TypePopup; } }
	public bool IsCurrentPopupShop { get { return IsPopupShop(CurrentPopupType); } }
	
	// to know if idle for another popup
	public bool IsNoMorePopupToDisplay() { return !IsPopupShown && m_timePopupIdle >= 5f; }
	
	private void Update()
	{
		// manage time popup idle
		if(!IsPopupShown)
			m_timePopupIdle += Time.deltaTime;
		else
			m_timePopupIdle = 0;
		
		// manage tempo popup
		for(int i=0; i<m_tempoPopup.Count;i++)
		{
			// A due entry also waits for Main to be ready. If OpenPopup returns null the entry
			// stays queued and is tried again next frame.
			if(Main.Instance.gameTime >= m_tempoPopup[i].timer && Main.Instance.IsReadyToDisplayPopup())
			{
				PopupBase popup = OpenPopup(m_tempoPopup[i].typePopup,m_tempoPopup[i].parameters);
				if(popup != null)
				{
					m_tempoPopup.RemoveAt(i);
				}
				break; // Open only one popup at most at a time!
			}
		}
	}//end Update
	
	public void AddPopupLater(string typePopup, double timer, params object[] parameters)
	{
		OpenPopupWhenPossible(timer, typePopup, parameters);
	}//end AddPopupLater
	
	public void OpenPopupWhenPossible(double timer, string typePopup, params object[] parameters)
	{
		// A delay of zero or less opens at once only when Main is ready. Otherwise the popup is
		// queued: with gameTime 100 and timer 3 the deadline is 103, and a negative timer gives a
		// deadline that has already passed.
		if(timer <= 0 && Main.Instance.IsReadyToDisplayPopup())
		{
			OpenPopup(typePopup, parameters);
		}
		else
		{
			// Any matching queued entry is dropped first, so one copy remains and the new deadline
			// wins.
			RemoveAllSamePopup(typePopup,parameters);
			
			TempoPopup newTempoPopup = new TempoPopup();
			newTempoPopup.parameters = parameters;
			newTempoPopup.typePopup = typePopup;
			newTempoPopup.timer = Main.Instance.gameTime + timer;
			
			m_tempoPopup.Add(newTempoPopup);
		}
	}//end OpenPopupWhenPossible
	
	public PopupBase OpenPopup(string typePopup, params object[] parameters)
	{
		if(!m_isPopupEnabled)
			return null;
		PopupBase popup = ObjectFactory.instance.CreatePopup(typePopup, m_parentPopup.transform, parameters);
		if(popup != null)
		{
			// pause when freeze
			if(popup.IsFreezeGame())
				Main.Instance.PauseGame(true);
			
			HoneyTracksUtil.OpenPopup(typePopup,parameters);
			
			// The prefix encodes stack order: with two popups open the new one gets "P030 ".
			popup.name = "P" + string.Format("{0:D3}",(m_popupList.Count+1)*10) + " " + popup.name;
			Log.Print("OpenPopup #" + m_popupList.Count + " name=" + popup.name + " time=" + Time.time,4);
			
			m_popupList.Add(popup);
			
			// deactive popup precedente
			if(m_curPopup != null)
			{
				m_curPopup.OnDeactivatePopup();
			}			
			m_curPopup = popup;
			
			// The popup is already listed and counted by IsPopupShown before its assets are ready.
			StartCoroutine(ShowPopupAsync(popup));
		}
		else
		{
			Log.Warn("Failed to open popup " + typePopup, 4);
		}
		return popup;
	}//end OpenPopup
	
	/// <summary>
	/// Check si des popups identiques sont deja presents dans la liste
	/// et les enleves.
	/// </summary>
	public void RemoveAllSamePopup(string typePopup, params object[] parameters)
	{
		for(int i=0; i<m_tempoPopup.Count; i++){
			if(m_tempoPopup[i].typePopup == typePopup){
				// Entries can match only when the type and the parameter count are equal;
				// parameters are compared by their ToString text.
				if(parameters.Length == m_tempoPopup[i].parameters.Length) {
					bool isSame = true;
					for(int j=0; j<parameters.Length; j++) {
						// Null parameters, callback parameters and parameters whose text is empty are
						// skipped, so entries differing only in those still count as the same.
						if(parameters[j] != null && parameters[j].GetType() != typeof(CallBackBtnMethod) && !string.IsNullOrEmpty(parameters[j].ToString())) {
							if(m_tempoPopup[i].parameters[j] == null || parameters[j].ToString() != m_tempoPopup[i].parameters[j].ToString()) {
								isSame = false;
								break;
							}
						}
					}
					if(isSame) {
						m_tempoPopup.RemoveAt(i);
						// Steps back so the element shifted into slot i is checked too.
						i--;
					}
				}
			}
		}
	}//end RemoveAllSamePopup
	
	public void ParsePopups(OnParsePopupCB _callback,object _userParam=null)
	{
		if(_callback == null)
			return;
		for(int i=0; i<m_popupList.Count; i++) {
			// Walks from the bottom popup to the top one, and stops when the callback returns
			// false.
			if(_callback(m_popupList[i],_userParam) == false)
				break;
		}
	}//end ParsePopups
	
	public void ClosePopup(PopupBase popup)
	{
		if(popup == null) return;
		
		// enleve le popup de la liste
		for(int i=0; i<m_popupList.Count; i++)
		{
			if(m_popupList[i] == popup)
			{
				HoneyTracksUtil.ClosePopup(popup.TypePopup);
				
				// Only the active popup needs deactivating before it goes away.
				if(m_curPopup == popup) {
					popup.OnDeactivatePopup();
					m_curPopup = null;
				}
				
				m_popupList.RemoveAt(i);
				Log.Print("ClosePopup #" + m_popupList.Count + " name=" + popup.name,4);
				
				// Unity destroys the object at the end of the frame, but it is already out of the
				// list, so the restacking below skips it.
				Destroy(popup.gameObject);
					
				RecalcPopupPos();
				
				// A current popup that is no longer the top of the list is deactivated before the
				// top takes over.
				if(m_curPopup != null && m_curPopup != currentPopup)
				{
					OnDeactivePopup(m_curPopup);
				}
				
				// active popup suivant
				m_curPopup = currentPopup;
				if(m_curPopup != null)
				{
					OnActivePopup(m_curPopup);
				}
				// The game unpauses only when the last popup closes, whichever popups froze it.
				if(m_popupList.Count == 0)
				{
					Main.Instance.PauseGame(false);
				}
				break;
			}//end if
		}//end for
	}//end ClosePopup
	
	public void CloseCurrentPopup()
	{
		if(m_popupList.Count > 0)
		{
			ClosePopup(m_popupList[m_popupList.Count-1]);
		}
	}//end CloseCurrentPopup
	
	public void CloseAllPopup()
	{
		if(m_popupList != null)
		{
			List<PopupBase> popupToClose = new List<PopupBase>();
			// Iterates over a copy because ClosePopup removes entries from m_popupList.
			popupToClose.AddRange(m_popupList);
			
			m_isPopupEnabled = false;
			foreach(PopupBase popup in popupToClose)
			{
				ClosePopup(popup);
			}
			m_isPopupEnabled = true;
		}
	}//end CloseAllPopup
	
	public void OnScreenChange()
	{
		foreach(PopupBase popup in m_popupList)
		{
			popup.OnScreenChange(popup == m_curPopup);
		}
	}//end OnScreenChange
	
	private void OnActivePopup(PopupBase _popup)
	{
		UpdateMaskColor(_popup);
		_popup.OnActivatePopup();
	}//end OnActivePopup
	
	private void OnDeactivePopup(PopupBase _popup)
	{
		_popup.OnDeactivatePopup();
	}//end OnDeactivePopup
	
	IEnumerator ShowPopupAsync(PopupBase popup)
	{
		if(popup == null)
		{
			yield break;
		}
		// PrepareShow is called once per frame until the assets report ready.
		while(!popup.IsPopupAssetReady)
		{
			popup.PrepareShow();
			yield return null;
		}
		if(!popup.IsPopupAssetFailed)
		{
			popup.Show();
			OnActivePopup(popup);
			RecalcPopupPos();
		}
		else
		{
			// On asset failure the popup stays in the list without being shown or activated.
			popup.ApplyErrorCallback();
		}
	}
	
	private void RecalcPopupPos()
	{
		for(int i=0; i< m_popupList.Count; i++)
		{
			// Drops the four-character "Pddd" prefix and keeps the following space.
			string baseName = m_popupList[i].name.Substring(4);
			m_popupList[i].name = "P" + string.Format("{0:D3}",(i+1)*10) + baseName;
			
			// Calculate position
			float posZ = PopupConstants.POPUP_POSITION.z + m_incZ*i;
			// Index 0 sits at POPUP_POSITION.z and each higher index sits 20 units lower.
			m_popupList[i].transform.localPosition = new Vector3(0, 0, posZ);
		}//end for
		
		MoveMask();
	}//end RecalcPopupPos
	
	private int GetTheLatestMaskedPopup()
	{
		// Searches from the top of the stack downward and returns -1 if no popup uses the mask.
		int index = m_popupList.Count-1;
		while(index>=0)
		{
			if(m_popupList[index].IsUseMaskPlane())
				break;
			--index;
		}
		return index;
	}//end GetTheLatestMaskedPopup
	
	private void MoveMask()
	{
		if(m_popupList.Count == 0)
		{
			m_planeGrey.SetActive(false);
		}
		else
		{
			// Get the most upper masked popup
			int maskedPopupIndex = GetTheLatestMaskedPopup();
			
			// Test if it is possible to show a grey plane
			// If it is not possible - disable a gray plane and exit
			if(maskedPopupIndex < 0 ||
				!m_popupList[maskedPopupIndex].EnabledMaskPlane())
			{
				m_planeGrey.SetActive(false);
				return;
			}
			
			// Calculate position
			float posZ = PopupConstants.POPUP_POSITION.z + m_incZ*maskedPopupIndex - (-10f);
			
			// Calculate old-style number for sorting popup in right z-order
			maskedPopupIndex = (maskedPopupIndex+1)*10 - 1;
			// Index 0 gives 9, so the name "P009" sorts just before "P010".
			if(maskedPopupIndex < 0)
			{
				maskedPopupIndex = 0;
			}
			// Add old-sthle number to name
			m_planeGrey.name = "P" + string.Format("{0:D3}",maskedPopupIndex) + " Mask";
			
			// Set position
			m_planeGrey.transform.parent = m_parentPopup.transform;
			m_planeGrey.transform.localPosition = new Vector3(0, 0, posZ);
			
			// show plane grey
			m_planeGrey.SetActive(true);
		}
	}//end MoveMask
	
	// Update color of mask
	private void UpdateMaskColor(PopupBase _popup)
	{
		if(m_planeGrey != null && _popup != null)
		{
			// The colour follows the popup being activated, which may differ from the popup the
			// mask sits behind.
			m_planeGrey.renderer.material.color = _popup.IsCustomMaskColor()?
				_popup.GetMaskColor() : PopupConstants.COLOR_GRAY_PLANE;
		}//end if
	}//end UpdateMaskColor
	
	private static void CreatePopupDarkMask()
	{
		m_planeGrey = new GameObject("PopupDarkMask");
		m_planeGrey.transform.parent = m_parentPopup.transform;
		m_planeGrey.transform.localPosition = Vector3.forward;
		
		MeshFilter meshFilter = m_planeGrey.AddComponent<MeshFilter>();
		// The plane mesh is sized from the larger of the two screen dimensions.
		meshFilter.mesh = ObjectFactory.instance.createPlane(Math.Max(Screen.height,Screen.width));
		
		m_planeGrey.AddComponent<MeshRenderer>();
		m_planeGrey.renderer.material.shader = Shader.Find(PopupConstants.SHADER_GRAY_PLANE);
		m_planeGrey.renderer.material.color = PopupConstants.COLOR_GRAY_PLANE;
		m_planeGrey.layer = 11;
		
		// Gives the mask a child box collider on the same layer, sized to the mesh bounds.
		GameObject _colliderGo = new GameObject("GreyPlaneCollider");
		_colliderGo.transform.parent = m_planeGrey.transform;
		_colliderGo.layer = m_planeGrey.layer;
		BoxCollider _boxCollider = _colliderGo.AddComponent<BoxCollider>();
		_colliderGo.transform.localPosition = Vector3.forward;
		_boxCollider.size = meshFilter.mesh.bounds.size;
		
		// Stays hidden until MoveMask finds a popup that uses it.
		m_planeGrey.SetActive(false);
	}//end CreatePopupDarkMask
	
	private static bool IsPopupShop(string strPopupType)
	{
		// Exact string match; the empty type returned when no popup is open counts as not a shop.
		return (strPopupType == "popup_buy_wardrobe" ||
			strPopupType == "popup_buy_surgery" ||
			strPopupType == "popup_buy_hair" ||
			strPopupType == "popup_feeding" ||
			strPopupType == "popup_furnitures_shop" ||
			strPopupType == "popup_build_shop" ||
			strPopupType == "popup_purchase");
	}//end IsPopupShop
}//end class
