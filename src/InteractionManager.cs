using System.Collections.Generic;

/// <summary>
/// Says which interactions (InteractionsModel.Type) the player may use on the items and the PM,
/// from the interaction configs of the running missions: each mission config is ANDed in, so an
/// interaction stays allowed only if no mission forbids it. Without missions everything is allowed.
/// </summary>
public class InteractionManager
{
	private static InteractionManager s_instance = null;

	/// <summary>Created on first use.</summary>
	public static InteractionManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new InteractionManager();
			return s_instance;
		}
	}

	/// <summary>The manager draws nothing on screen, so the mouse is never over it.</summary>
	public static bool isMouseOver()
	{
		return false;
	}

	private GameInteractionsModel m_interactions = new GameInteractionsModel();

	private InteractionManager()
	{
	}

	/// <summary>Rebuilds the allowed interactions from the missions' configs.</summary>
	public void InitFromMissions(List<MissionPlayerInfo> _listCurrentMission)
	{
		GameInteractionsModel interactions = new GameInteractionsModel();
		if (_listCurrentMission != null)
		{
			foreach (MissionPlayerInfo mission in _listCurrentMission)
			{
				if (mission == null)
					continue;
				GameInteractionsModel config = mission.GetInteractionConfig();
				if (config != null)
					interactions.Merge(config);
			}
		}
		m_interactions = interactions;
	}

	public bool IsEnabled(InteractionsModel.Type _type)
	{
		return m_interactions.IsEnabled(_type);
	}

	public bool IsEnabled(Element _element, InteractionsModel.Type _type)
	{
		return m_interactions.IsEnabled(_element, _type);
	}

	public bool IsEnabled(ElementModel _elemModel, InteractionsModel.Type _type)
	{
		return m_interactions.IsEnabled(_elemModel, _type);
	}

	public bool IsEnabled(ItemModel _itemModel, InteractionsModel.Type _type)
	{
		return m_interactions.IsEnabled(_itemModel, _type);
	}
}
