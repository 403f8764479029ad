/*
 * Callback delegate types and enums shared through the partial Main class: startup entry kinds, a
 * GUI layer number, purchase follow-up states, storage kinds and spawn orientations.
 */
using System;
using UnityEngine;
using MelviFen.Unity;

public partial class Main : MonoBehaviour
{
	#region Callback Event
	public delegate void CallBackFriendError(int errorType, int errorCode, System.Object param);
	public delegate void CallBackSceneLoadingEnd(GridModel grid);
	#endregion
	
    public enum STARTUP_ENTRY
    {
        UNKNOWN,
        STANDART_RUN,
        FACEBOOK_SHARED_POST,
        FACEBOOK_OPENGRAPH_STORY,
        FACEBOOK_OPENGRAPH_CLICK_TO_WIN,
        FACEBOOK_NOTIF_GIFT,
        FACEBOOK_NOTIF_INVITATION,
        MEN_IN_GREY
    }
	
	/// <summary>Unity layers used by the game's rendering; GUI is the visible GUI layer (see GUIElemBase.SetClipVisible).</summary>
	public enum SRP_LAYER
	{
		/// <summary>
		/// Unity layer index 11; it must match the GUI layer configured in the project.
		/// </summary>
		GUI = 11
	}

	public enum FOLLOW_TRANSACTION
	{
		/// <summary>
		/// NONE is 0, so a default-initialized field reads as no transaction in progress.
		/// </summary>
		NONE = 0,
		SERVER_REQUEST,
		DELAYED,
		SUCCEED_CURENCY,
		SUCCEED_ITEM,
		FAILED,
		FAILED_DELETED
	};
	
	public enum STORAGE_TYPE
	{
		CREATION,
		MOVE
	};
	
	#region Random replacement conf

	public enum SpawnOrientation
	{
		FRONT1,
		FRONT2,
		BACK1,
		BACK2,
		RANDOM
	};

	#endregion
}
