using UnityEngine;

/// <summary>
/// Panel above the building site of a room under construction: it shows the time left and the
/// price to finish at once, refreshed every second while shown. A click on the room opens the
/// popup where the player asks friends to help (each helper shortens the construction).
/// </summary>
public class RoomParameter : MonoBehaviour
{
	private const float REFRESH_DELAY = 1f;

	private Room m_room;
	private TextMesh m_text;
	private float m_nextRefresh;

	/// <summary>Hangs the panel on the room at a world position (top of the building site).</summary>
	public void SetRoomParameter(Room _room, Vector3 _worldPosition)
	{
		m_room = _room;
		name = "RoomParameter";
		if (_room != null)
			transform.parent = _room.transform;
		// Slightly in front of the building site.
		transform.position = new Vector3(_worldPosition.x, _worldPosition.y, _worldPosition.z - 1f);
		m_text = gameObject.AddComponent<TextMesh>();
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	private void Refresh()
	{
		m_nextRefresh = REFRESH_DELAY;
		if (m_room == null || m_text == null)
			return;
		m_text.text = Utils.SecondsToDateString(m_room.TimeLeft, false) + "\n" + m_room.CurrentPrice;
	}

	void Update()
	{
		m_nextRefresh -= Time.deltaTime;
		if (m_nextRefresh <= 0f)
			Refresh();
	}

	/// <summary>Asks friends to help build the room (not while visiting a friend).</summary>
	public void OnClick()
	{
		if (m_room == null || Main.Instance == null || Main.Instance.IsFriendPlace || PopupManager.instance == null)
			return;
		PopupManager.instance.OpenPopup(PopupConstants.POPUP_ASK_FRIEND_HELP, Main.Instance.Player, m_room.id,
		                                new Main.CallBackFriend(Main.Instance.AddRoomFriendHelper), m_room.MaxHelper,
		                                m_room.ListHelper, Main.Instance.GetAllHelperRoomExcept(m_room.id));
	}
}
