/*
 * Displays one shared hover tooltip, drawn with one of seven sub-clips, that either describes an
 * item (name, description and skill bonuses) or shows localized text. A launcher's hover calls
 * SetParameters, which redraws at once if a tooltip is already up or otherwise arms a show timer.
 * StartHide arms a hide timer. Update counts both timers against the GDModel delays before calling
 * Show or Hide. Show picks the final clip, offsets the tooltip from the linked object by a
 * fraction of that object's size, then fills it through UpdateVisual. A m_currentToolTip of
 * TotalToolTip means nothing is shown or pending.
 */
using System;
using UnityEngine;

public class ToolTip : MonoBehaviour
{
	/// <summary>
	/// Holds either a text key, with optional customTxt appended after the localized text, or an
	/// item model. A customDelay above zero overrides the global show delay, and the default -1
	/// keeps it.
	/// </summary>
	public class ToolTipParameters
	{
		public string textID;
		public ItemModel itemModel;

		public string customTxt = string.Empty;
		public float customDelay;

		public ToolTipParameters( string _text, float _customDelay = -1f )
		{
			this.textID = _text;
			this.itemModel = null;
			this.customDelay = _customDelay;
		}

		public ToolTipParameters( ItemModel _itemModel, float _customDelay = -1f )
		{
			this.textID = string.Empty;
			this.itemModel = _itemModel;
			this.customDelay = _customDelay;
		}
	}

	/// <summary>
	/// Character count of the combined text above which a top or bottom request uses the 1 variant
	/// instead of the 2 variant.
	/// </summary>
	private const int SIZE_MINI_TOOLTIP = 20;

    // Gameobjects names
	private const string TOOLTIP_ITEM_DESC		= "mc_tooltip_4_top";
	private const string TOOLTIP_1_LEFT			= "mc_tooltip_1_left";
	private const string TOOLTIP_1_RIGHT		= "mc_tooltip_1_right";
    private const string TOOLTIP_1_BOTTOM		= "mc_tooltip_1_bottom";
	private const string TOOLTIP_1_TOP			= "mc_tooltip_1_top";
	private const string TOOLTIP_2_TOP			= "mc_tooltip_2_top";
	private const string TOOLTIP_2_BOTTOM		= "mc_tooltip_2_bottom";

	private const string TOOLTIP_ITEM_TITLE		= "mc_txt_tooltip_2";
    private const string TOOLTIP_ITEM_TEXT		= "mc_txt_tooltip_4";

	// Sometimes a same asset has different MovieClip fo each language => Need to use UMovieClip.FindByTag
	private const string MC_BONUS_0				= "mc_mission_gain";
	private const string MC_BONUS_1				= "mc_mission_gain_1";
	private const string MC_BONUS_2				= "mc_mission_gain_2";
	private const string MC_TXT_MISSION_GAIN	= "mc_txt_nbr_mission_gain";

	// Layers names
	private const string LAYER_BONUS_FX			= "layer_fx_bonus";
	private const string LAYER_BONUS_1			= "layer_bonus_1";
	private const string LAYER_BONUS_2			= "layer_bonus_2";
	private const string LAYER_ENERGY			= "layer_energy";
	private const string LAYER_XP				= "layer_xp";
	private const string LAYER_COIN				= "layer_coin";
	private const string LAYER_INGENIOUS		= "layer_ingenious";
	private const string LAYER_FASHION			= "layer_fashion";
	private const string LAYER_COOK				= "layer_cook";
	private const string LAYER_CLEAN			= "layer_clean";
	private const string LAYER_NATURE			= "layer_nature";
	private const string LAYER_ART				= "layer_art";
	private const string LAYER_SPORT			= "layer_sport";
	private const string LAYER_REPAIR			= "layer_repair";
	private const string LAYER_LOVE				= "layer_love_point";
	private static readonly string[] LAYER_TAB_NAME = { LAYER_ENERGY, LAYER_XP, LAYER_COIN, LAYER_INGENIOUS, LAYER_FASHION, LAYER_COOK, LAYER_CLEAN, LAYER_NATURE, LAYER_ART, LAYER_SPORT, LAYER_REPAIR, LAYER_LOVE };


	private MelviFen.Unity.UMovieClip m_baseMovieClip;
	private MelviFen.Unity.UMovieClip[] m_tabToolTip;
	private MelviFen.Unity.UMovieClip m_ToolTip;
	/// <summary>
	/// Used as an index into m_tabToolTip; TotalToolTip marks that nothing is shown or pending.
	/// </summary>
	private GUIManager.TOOLTIP m_currentToolTip;
	private ToolTipParameters m_parameters;
	private GameObject m_gameObjectLink;
	/// <summary>
	/// Holds the linked object's size as passed to SetParameters until Show overwrites it with the
	/// offset it derives from that size.
	/// </summary>
	private float m_height;
	private float m_width;

	private Cursor m_cursor;

	/// <summary>
	/// Seconds since StartHide and since the show request; m_timerShow may start above zero to
	/// shorten the wait.
	/// </summary>
	private float m_timerDiseapear;
	private float m_timerShow;
	/// <summary>
	/// Original height of the item text box, captured once so the tripled height is always derived
	/// from it and never compounded.
	/// </summary>
	private float m_itemTextBoxHeight = -1f;

	public bool m_isShow;
	public bool m_startHide;
	public bool m_startShow;
	
	void Awake() {
		m_baseMovieClip = GetComponent<MelviFen.Unity.UMovieClip>();

		m_baseMovieClip.SetWrapMode( WrapMode.Once );

		m_currentToolTip = GUIManager.TOOLTIP.TotalToolTip;

		// Show compares each index with (int)m_currentToolTip, so this order must follow the
		// GUIManager.TOOLTIP values, with the item description clip at zero.
		m_tabToolTip = new MelviFen.Unity.UMovieClip[7];
		m_tabToolTip[0] = m_baseMovieClip.FindByTag( TOOLTIP_ITEM_DESC ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[1] = m_baseMovieClip.FindByTag( TOOLTIP_1_LEFT ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[2] = m_baseMovieClip.FindByTag( TOOLTIP_1_RIGHT ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[3] = m_baseMovieClip.FindByTag( TOOLTIP_1_TOP ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[4] = m_baseMovieClip.FindByTag( TOOLTIP_1_BOTTOM ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[5] = m_baseMovieClip.FindByTag( TOOLTIP_2_TOP ) as MelviFen.Unity.UMovieClip;
		m_tabToolTip[6] = m_baseMovieClip.FindByTag( TOOLTIP_2_BOTTOM ) as MelviFen.Unity.UMovieClip;
		// Only the bonus effect loops; the rest of the clip plays once per Show.
		Utils.SetWrapAnimationRecursively(m_tabToolTip[0].GetLayer( LAYER_BONUS_FX ).gameObject, WrapMode.Loop);
		foreach( MelviFen.Unity.UMovieClip toolTip in m_tabToolTip )
			toolTip.Visible = false;

		m_isShow = false;
		m_startHide = false;
		m_startShow = false;

		m_cursor = Cursor.Instance;
	}

	public void SetParameters( GUIManager.TOOLTIP type, GameObject objectLink, float height, float width, ToolTipParameters parameters )
	{
		// Hovering the object already linked leaves the running tooltip or timer as it is; only a
		// pending hide is cancelled below.
		if( objectLink != m_gameObjectLink )
		{
			m_currentToolTip = type;

			m_parameters = parameters;
			m_gameObjectLink = objectLink;

			m_height = height;
			m_width = width;

			// While a tooltip is displayed, moving to a new object swaps the content without
			// waiting for the appear delay again.
			if( m_isShow )
				Show();
			else
			{
				m_startShow = true;

				// Pre-loading the timer makes Update fire after exactly customDelay seconds. With
				// timerTooltipAppear 0.5 and customDelay 0.2, the timer starts at 0.3 and passes
				// 0.5 after 0.2 seconds.
				if( m_parameters != null && m_parameters.customDelay > 0f )
					m_timerShow = GDModel.instance.timerTooltipAppear - m_parameters.customDelay;
				else
					m_timerShow = 0f;
			}

		}

		// This runs even for the same object, so moving back over it keeps the tooltip up.
		m_startHide = false;
	}

	public ToolTipParameters GetParameters()
	{
		return m_parameters;
	}

	void Show()
	{
		// This must run first, because it may switch between the 1 and 2 variants, and the
		// visibility loop and the offsets below depend on the final type.
		SetCurrentToolTipFromText();

		for( int i = 0; i < 7; i++ )
			m_tabToolTip [i].Visible = ((int)m_currentToolTip == i);
		m_baseMovieClip.Play();

		// Vertical offset from the object's position. For a height of 100, ToolTip1Top sits 25
		// above, and ToolTip2Top and the item clip sit 50 above. The bottom types sit the same
		// distances below, and any other type stays level.
		if( m_currentToolTip == 0 || m_currentToolTip == GUIManager.TOOLTIP.ToolTip2Top )
		{
			m_height = m_height / 2f;
		}
		else if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Top )
		{
			m_height = m_height / 4f;
		}
		else if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Bottom )
		{
			m_height = -m_height / 4f;
		}
		else if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip2Bottom )
		{
			m_height = -m_height / 2f;
		}
		else
			m_height = 0f;
		
		
		// A left tooltip moves half the width toward positive x and a right one toward negative x;
		// every other type is centered horizontally.
		if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Left )
		{
			m_width = m_width / 2f;
		}
		else if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Right )
		{
			m_width = -m_width / 2f;
		}
		else
			m_width = 0f;
		
		if( m_gameObjectLink != null )
		{
			// Depth is tied to the cursor, one unit less on z.
			Vector3 position = new Vector3( m_gameObjectLink.transform.position.x + m_width, m_gameObjectLink.transform.position.y + m_height, (m_cursor.transform.position.z - 1f) );
			transform.position = position;
		}

		UpdateVisual();

		m_isShow = true;
	}

	void Hide()
	{
		// The guard avoids indexing the array with the TotalToolTip sentinel.
		if( m_currentToolTip != GUIManager.TOOLTIP.TotalToolTip )
			m_tabToolTip[((int)m_currentToolTip)].Visible = false;

		m_startHide = false;
		m_isShow = false;
		// Clearing the link lets a later SetParameters call for the same object start a new show.
		m_gameObjectLink = null;
		m_currentToolTip = GUIManager.TOOLTIP.TotalToolTip;
	}

	void UpdateVisual()
	{
		MelviFen.Unity.UMovieClipText[] texts;
		// The item layout is used only for the item clip with a model; every other case falls to
		// the text branch.
		if( ( m_currentToolTip == 0 ) && ( m_parameters != null ) && ( m_parameters.itemModel != null ) )
		{
			if( m_parameters.itemModel != null )
			{
				ItemModel model = m_parameters.itemModel;

				if( model != null )
				{
					if( model.getDisplayName().Length == 0 )
					{
						Hide();
						return;
					}

					// update Movieclip
					MelviFen.Unity.UMovieClip toolTip = m_tabToolTip[((int)m_currentToolTip)];
					toolTip.GetLayer( LAYER_BONUS_1 ).Visible = true;
					toolTip.GetLayer( LAYER_BONUS_2 ).Visible = true;

					// Set name & description
					{
						texts = toolTip.FindByTag( TOOLTIP_ITEM_TEXT ).GetComponentsInChildren<MelviFen.Unity.UMovieClipText>( true );

						MelviFen.Unity.UMovieClipText[] tooltipText = toolTip.FindByTag( TOOLTIP_ITEM_TITLE ).GetComponentsInChildren<MelviFen.Unity.UMovieClipText>( true );

                        foreach( MelviFen.Unity.UMovieClipText text in tooltipText )
                            text.SetText( model.getDisplayName() );
				
						foreach( MelviFen.Unity.UMovieClipText text in texts )
                        {
							string txt = model.getDisplayDescription();
							text.SetText( txt );
							text.verticalCenter = true;
                        }
					}

					// listCategoryBonus takes precedence over the single
					// skillCategory/gainCategoryPoint pair. With one entry the MC_BONUS_0 slot is
					// used; with two or more, only the first two entries fill MC_BONUS_1 and
					// MC_BONUS_2.
					if( model.listCategoryBonus.Count > 0 )
					{
						// Hide FX, activate it only if exist bonus
						toolTip.GetLayer( LAYER_BONUS_FX ).Visible = true;

						if( model.listCategoryBonus.Count == 1 )
						{
							toolTip.FindByTag( MC_BONUS_1 ).Visible = false;
							toolTip.FindByTag( MC_BONUS_2 ).Visible = false;

							MelviFen.Unity.UMovieClip mc_nb_gain = toolTip.FindByTag( MC_BONUS_0 ) as MelviFen.Unity.UMovieClip;
							mc_nb_gain.Visible = true;
							SetGain( mc_nb_gain, model.listCategoryBonus[0].category, model.listCategoryBonus[0].bonus );
						}
						else
						{
							toolTip.FindByTag( MC_BONUS_0 ).Visible = false;

							MelviFen.Unity.UMovieClip mc_nb_gain = toolTip.FindByTag( MC_BONUS_1 ) as MelviFen.Unity.UMovieClip;
							mc_nb_gain.Visible = true;
							SetGain( mc_nb_gain, model.listCategoryBonus[0].category, model.listCategoryBonus[0].bonus );

							mc_nb_gain = toolTip.FindByTag( MC_BONUS_2 ) as MelviFen.Unity.UMovieClip;
							mc_nb_gain.Visible = true;
							SetGain( mc_nb_gain, model.listCategoryBonus[1].category, model.listCategoryBonus[1].bonus );
						}
					}
					
					else if( model.skillCategory != 0 && model.gainCategoryPoint > 0 )
					{
						// Fallback single bonus in the MC_BONUS_0 slot, reached only for a nonzero
						// skillCategory with a positive gain.
						toolTip.FindByTag( MC_BONUS_1 ).Visible = false;
						toolTip.FindByTag( MC_BONUS_2 ).Visible = false;

						// Only one bonus
						MelviFen.Unity.UMovieClip mc_nb_gain = toolTip.FindByTag( MC_BONUS_0 ) as MelviFen.Unity.UMovieClip;
						mc_nb_gain.Visible = true;
						SetGain( mc_nb_gain, model.skillCategory, model.gainCategoryPoint );
					}
					// No bonus
					else
					{
						toolTip.GetLayer( LAYER_BONUS_FX  ).Visible = false;
						toolTip.FindByTag( MC_BONUS_0 ).Visible = false;
						toolTip.FindByTag( MC_BONUS_1 ).Visible = false;
						toolTip.FindByTag( MC_BONUS_2 ).Visible = false;
					}
				}
			}
		}
		else if( m_parameters != null )
		{
			// With neither a key nor custom text, the previous content is left untouched.
			if( !string.IsNullOrEmpty( m_parameters.textID ) || !string.IsNullOrEmpty( m_parameters.customTxt ) )
			{
				if( m_currentToolTip == 0 )
				{
					MelviFen.Unity.UMovieClip toolTip = m_tabToolTip[((int)m_currentToolTip)];
					toolTip.GetLayer( LAYER_BONUS_FX  ).Visible = false;
					toolTip.GetLayer( LAYER_BONUS_1  ).Visible = false;
					toolTip.GetLayer( LAYER_BONUS_2  ).Visible = false;

					MelviFen.Unity.UMovieClipText title = toolTip.FindByTag( TOOLTIP_ITEM_TITLE ).GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
					MelviFen.Unity.UMovieClipText text = toolTip.FindByTag( TOOLTIP_ITEM_TEXT ).GetComponentInChildren<MelviFen.Unity.UMovieClipText>();

					// The first line becomes the title and the rest the body. For "Title\nBody"
					// the title reads "Title" and the body "\nBody", since Replace strips every
					// occurrence of the title text.
					string txt = MelviFen.Unity.UTextManager.GetText( m_parameters.textID ) + m_parameters.customTxt;

					if( txt != null && txt != string.Empty )
					{
						title.SetText( txt.Split( '\n' )[0] );

						// Permet l'affichage de 3 lignes, sinon le texte se superpose.
						if( m_itemTextBoxHeight < 0f )
							m_itemTextBoxHeight = text.boxSize.y;
						text.boxSize.y = m_itemTextBoxHeight * 3;
						text.SetText( txt.Replace( title.text, string.Empty ) );
					}
					else
					{
						title.SetText( string.Empty );
						text.SetText( string.Empty );
					}

					text.verticalCenter = true;
					return;
				}

				// Clips other than the item clip get the full combined text in every text
				// component, including inactive ones.
				texts = m_tabToolTip[((int)m_currentToolTip)].GetComponentsInChildren<MelviFen.Unity.UMovieClipText>( true );
				foreach( MelviFen.Unity.UMovieClipText text in texts )
				{
					if( m_currentToolTip == 0 )
						text.boxSize.y = text.boxSize.y * 2;

					text.SetText( MelviFen.Unity.UTextManager.GetText( m_parameters.textID ) + m_parameters.customTxt );

					text.verticalCenter = true;
				}
			}
		}
	}

	/// <summary>
	/// indexCategory is one-based: it is reduced by one to a GDConst.SKILLS value, so zero or less
	/// is rejected with a logged error. A category without a case selects no layer and leaves every
	/// category layer hidden. valueBonus is written as digits into every gain text.
	/// </summary>
	private void SetGain( MelviFen.Unity.UMovieClip clipGain, int indexCategory, int valueBonus )
	{
		if( indexCategory > 0 )
		{
			string MC_CATEGORY;
			switch( ( GDConst.SKILLS )( indexCategory - 1 ) )
			{
			case GDConst.SKILLS.SPORT:
				MC_CATEGORY = LAYER_SPORT;
				break;
			case GDConst.SKILLS.ART:
				MC_CATEGORY = LAYER_ART;
				break;
			case GDConst.SKILLS.BRICOLAGE:
				MC_CATEGORY = LAYER_REPAIR;
				break;
			case GDConst.SKILLS.CLEANNESS:
				MC_CATEGORY = LAYER_CLEAN;
				break;
			case GDConst.SKILLS.COOK:
				MC_CATEGORY = LAYER_COOK;
				break;
			case GDConst.SKILLS.FASHION:
				MC_CATEGORY = LAYER_FASHION;
				break;
			case GDConst.SKILLS.INGENOUS:
				MC_CATEGORY = LAYER_INGENIOUS;
				break;
			case GDConst.SKILLS.NATURE:
				MC_CATEGORY = LAYER_NATURE;
				break;
			default:
				MC_CATEGORY = string.Empty;
				break;
			}
			// Energy, XP, coin and love have no case above, so their layers are always hidden
			// here.
			foreach( string layerName in LAYER_TAB_NAME )
				clipGain.GetLayer( layerName ).Visible = ( layerName == MC_CATEGORY );

			MelviFen.Unity.UMovieClipText[] txt_nb_gain = clipGain.FindByTag( MC_TXT_MISSION_GAIN ).GetComponentsInChildren<MelviFen.Unity.UMovieClipText>( true );
			foreach( MelviFen.Unity.UMovieClipText text in txt_nb_gain )
				text.SetText( valueBonus.ToString() );
		}
		else
		{
			Debug.LogError( "Bonus category < 0 in ToolTip" );
		}
	}

	/// <summary>
	/// Cancels any pending show. With no linked object the tooltip disappears at once. Otherwise
	/// the link is cleared and Update hides the tooltip after timerToolTipDiseapear, unless a
	/// SetParameters call resets m_startHide first.
	/// </summary>
	public void StartHide( GUIManager.TOOLTIP typeToSHow, GameObject objectLinkToToolTip )
	{
		m_startShow = false;

		if( objectLinkToToolTip == null )
			Hide();
		else
		{
			m_gameObjectLink = null;
			m_startHide = true;
			m_timerDiseapear = 0f;
		}
	}

	void Update() {

		if( m_currentToolTip != GUIManager.TOOLTIP.TotalToolTip )
		{
			if( m_isShow )
			{
				if( m_startHide )
				{
					m_timerDiseapear += Time.deltaTime;
					if( m_timerDiseapear > GDModel.instance.timerToolTipDiseapear )
						Hide();
				}
			}
			else if( m_startShow )
			{
				m_timerShow += Time.deltaTime;
				if( m_timerShow > GDModel.instance.timerTooltipAppear )
					Show();
			}
		}
	}

	/// <summary>
	/// Only top and bottom requests are adjusted. Text longer than 20 characters uses the 1 variant
	/// and shorter text the 2 variant, so a 25-character ToolTip2Top becomes ToolTip1Top.
	/// m_parameters is read without a null check on these paths.
	/// </summary>
	void SetCurrentToolTipFromText()
	{
		if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Bottom || m_currentToolTip == GUIManager.TOOLTIP.ToolTip2Bottom )
		{
			string txt = MelviFen.Unity.UTextManager.GetText( m_parameters.textID ) + m_parameters.customTxt;
			
			if( txt.Length > SIZE_MINI_TOOLTIP )
			{
				m_currentToolTip = GUIManager.TOOLTIP.ToolTip1Bottom;
			}
			else
			{
				m_currentToolTip = GUIManager.TOOLTIP.ToolTip2Bottom;
			}
		}
		else if( m_currentToolTip == GUIManager.TOOLTIP.ToolTip1Top || m_currentToolTip == GUIManager.TOOLTIP.ToolTip2Top )
		{
			string txt = MelviFen.Unity.UTextManager.GetText( m_parameters.textID ) + m_parameters.customTxt;
			
			if( txt.Length > SIZE_MINI_TOOLTIP )
			{
				m_currentToolTip = GUIManager.TOOLTIP.ToolTip1Top;
			}
			else
			{
				m_currentToolTip = GUIManager.TOOLTIP.ToolTip2Top;
			}
		}
	}
}
