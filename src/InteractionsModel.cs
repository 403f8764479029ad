/*
 * Stores whether each interaction Type is enabled as one bit in a BitVector32, where enum value n
 * maps to bit 1 << n. New or reset models have every type enabled (Int32.MaxValue). Deserialize
 * reads a packed "interactions" integer; when the attribute is absent, it falls back to older
 * boolean attributes, some of which default to each other. Merge ANDs two models, so an
 * interaction survives only if both enable it.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;

public class InteractionsModel
{
	//--------------------------------------------------------------
	//
	#region PUBLIC ENUMS
	// shorter name for better visibility (order MUST match xml file)
	public enum Type
	{
		[DescriptionAttribute("Grab")]
		PMGrab				= 0,
		
		[DescriptionAttribute("Cliquer sur des dechets")]
		ClickOnTrash		= 1,
		
		[DescriptionAttribute("Cercle d actions")]
		ActionRing			= 2 ,
		
		[DescriptionAttribute("Jeter/Vendre item")]
		ItemRemove			= 3 ,
		
		[DescriptionAttribute("Utiliser item (sauf reparer/nettoyer)")]
		ItemUse				= 4 ,
		
		[DescriptionAttribute("Donner item")]
		ItemGift			= 5 ,
		
		[DescriptionAttribute("Deplacer item")]
		ItemMove			= 6 ,
		
		[DescriptionAttribute("Reparer item")]
		ItemRepear			= 7,
		
		[DescriptionAttribute("Nettoyer item")]
		ItemClean			= 8,
		
		[DescriptionAttribute("Stocker item")]
		ItemStock			= 9,
		
		[DescriptionAttribute("Acheter item")]                              
		ItemBuyable         = 10,

		[DescriptionAttribute("Crafter item")]                              
		ItemCraftable       = 11,

		[DescriptionAttribute("Interrompre activity")]                              
		AbortActivity       = 12
	}
	#endregion
	//
	//--------------------------------------------------------------
	
	
	
	//--------------------------------------------------------------
	//
	#region PRIVATE & PROTECTED VARIABLES
	
	private const string	TAG_INTERACTIONS		= "interactions";
	/// <summary>
	/// Shared lookup table from enum value to bit mask, built on first use by GetMask.
	/// </summary>
	private static int[]	m_interactionMasks		= null;
	/// <summary>
	/// Struct field: until SetData runs it holds 0, meaning every interaction is disabled.
	/// </summary>
	private BitVector32		m_bitInteractions;
	
	#endregion
	//
	//--------------------------------------------------------------
	
	
	//--------------------------------------------------------------
	//
	#region CONSTRUCTOR
	public InteractionsModel()
	{
		SetData(int.MaxValue);
	}

	public InteractionsModel(InteractionsModel _interactions)
	{
		// A null source leaves the bits at 0, so every interaction is disabled. Derived classes
		// that go through the parameterless base constructor start with all enabled instead.
		Copy(_interactions);
	}

	public InteractionsModel(int _interaction)
	{
		SetData(_interaction);
	}
	
	public InteractionsModel(XMLNode _node)
	{
		Deserialize(_node);
	}
	#endregion
	//
	//--------------------------------------------------------------
	
	
	//--------------------------------------------------------------
	// PRIVATES
	
	private static int GetMask(Type _type)
	{
		if(m_interactionMasks == null)
		{
			int nb = Enum.GetValues(typeof(Type)).GetLength(0);
			m_interactionMasks = new int[nb];
			// CreateMask() gives 1 and each CreateMask(prev) doubles it, so index i holds 1 << i;
			// ItemUse (4) maps to 16. The enum values must run 0..n-1 without gaps, because the
			// table is indexed by value.
			m_interactionMasks[0] =  BitVector32.CreateMask();
			for(int i=1; i<nb; ++i)
			{
				m_interactionMasks[i] = BitVector32.CreateMask(m_interactionMasks[i-1]);
			}
		}
		return m_interactionMasks[(int)_type];
	}
	
	//--------------------------------------------------------------
	// PUBLICS
	
	public void Copy(InteractionsModel _interactions)
	{
		if ( _interactions != null )
		{
			SetData( _interactions.GetData() );
		}
	}
	
	public void Merge(InteractionsModel _interactions)
	{
		if ( _interactions != null )
		{
			// Example: 0b1011 & 0b0110 gives 0b0010.
			int data = GetData() & _interactions.GetData();
			SetData(data);
		}
	}
	
	public virtual void Deserialize(XMLNode _node)
	{
		if(_node != null)
		{
			// A missing attribute leaves every bit set, so the older attributes below start from
			// all enabled. Types without an older attribute (buy, craft, abort) stay enabled.
			int ints = Utils.GetXMLNodeAttributeInteger(_node, TAG_INTERACTIONS, Int32.MaxValue ) ;
			SetData(ints);
			
			// backward compatibility
			if(!_node.attributes.ContainsKey(TAG_INTERACTIONS))
			{
				{
					bool isRingEnable = Utils.GetXMLNodeAttributeBool(_node, "isRingEnable", true);
					Enable(Type.ActionRing, isRingEnable);
				}
				bool isRemovable = false;
				{
					isRemovable = Utils.GetXMLNodeAttributeBool(_node, "isRemovable", true);
					Enable(Type.ItemRemove, isRemovable);
				}
				bool isMainActivityEnabled = false;
				{
					isMainActivityEnabled = Utils.GetXMLNodeAttributeBool(_node, "isMainActivityEnabled", true);
					// Later names win: activityOnGrab overrides isActivityOnGrab, which overrides
					// isMainActivityEnabled, each defaulting to the value read before it.
					isMainActivityEnabled = Utils.GetXMLNodeAttributeBool(_node, "isActivityOnGrab", isMainActivityEnabled);
					isMainActivityEnabled = Utils.GetXMLNodeAttributeBool(_node, "activityOnGrab", isMainActivityEnabled);
					Enable(Type.ItemUse, isMainActivityEnabled);
				}
				{
					// Repair and clean default to the main activity flag, and gift defaults to the
					// remove flag.
					bool isRepearable = Utils.GetXMLNodeAttributeBool(_node, "isRepearable", isMainActivityEnabled);
					Enable(Type.ItemRepear, isRepearable);
				}
				{
					bool isCleanable = Utils.GetXMLNodeAttributeBool(_node, "isCleanable", isMainActivityEnabled);
					Enable(Type.ItemClean, isCleanable);
				}
				{
					bool isGiftable = Utils.GetXMLNodeAttributeBool(_node, "isGiftable", isRemovable);
					Enable(Type.ItemGift, isGiftable);
				}
				{
					bool isMovable = Utils.GetXMLNodeAttributeBool(_node, "isMovable", true);
					Enable(Type.ItemMove, isMovable);
				}
				{
					bool isStockable = Utils.GetXMLNodeAttributeBool(_node, "isStockable", true);
					Enable(Type.ItemStock, isStockable);
				}
				{
					bool isClickOnTrash = Utils.GetXMLNodeAttributeBool(_node, "clickOnTrash", true);
					Enable(Type.ClickOnTrash, isClickOnTrash);
				}
				{
					bool isPMGrab = Utils.GetXMLNodeAttributeBool(_node, "grabPerfectMan", true);
					Enable(Type.PMGrab, isPMGrab);
				}
			}
		}
	}

	public void SetData(int _interaction)
	{
		m_bitInteractions = new BitVector32(_interaction);
	}

	public int GetData()
	{
		return m_bitInteractions.Data;
	}
	
	public virtual void Reset()
	{
		SetData(Int32.MaxValue);
	}
	
	public void Enable(Type _type, bool _enable)
	{
		m_bitInteractions[GetMask(_type)] = _enable;
	}
	
	public bool IsEnabled(Type _type)
	{
		return m_bitInteractions[GetMask(_type)];
	}
}
