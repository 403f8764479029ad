using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class EatFoodConsequenceModel : ConsequenceModel
{
	private	ElementModel	m_elemEat 		= null;
	private List<ElementModel> listWastes;
	
	public EatFoodConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.EAT_FOOD, 0)
	{}

	public override string GetInfosForExportExcel()
	{
		return "Eat food(s)";
	}

	public override bool IsFriendConsequence()
	{
		return true;
	}

	protected override bool	SpecificInitParams(string[] _strParamsList)
	{
		return true;
	}

	protected override bool	SpecificApplyInitConsequence(Character perfectman)
	{
		bool		bEatInFridge		= false;
		m_elemEat						= null;

        Element e = activity != null ? activity.elemUsed : null;
		if(e != null && e.itemModel.isContainer)
		{
			string sContainerLabel = ItemModel.optionsContainer[e.itemModel.indexContainer];
			if(sContainerLabel == "Frigo")
			{
				bEatInFridge = true;
			}
		}


		FoodInfosActivityParam	foodInfosActivityParam = null ;
		if(activity != null)
		{
			foodInfosActivityParam = (FoodInfosActivityParam)activity.GetParamType(ActivityConsequenceParam.TYPE.FOOD_INFOS);
		}
		// The fridge path is used only when the used element is the fridge and the fridge is not
		// empty.
		if(bEatInFridge && perfectman.PlayerInfo.FridgeElemModelList.Count != 0)
		{
			if(foodInfosActivityParam != null && foodInfosActivityParam.m_foodElemModel != null)
			{
				m_elemEat = foodInfosActivityParam.m_foodElemModel;
			}
			else
			{
				List<ElementModel>	foodElemList = perfectman.PlayerInfo.FridgeElemModelList;
				if(perfectman.aiController.ItemWanted != null)
				{
					// The loop has no break, so when several fridge items match the wanted item,
					// the last one wins.
					foreach(ElementModel elem in foodElemList)
					{
						if(elem != null && elem.itemModel.id == perfectman.aiController.ItemWanted.id)
						{
							m_elemEat = elem;
						}
					}				
				}
				if(m_elemEat == null)
				{
					// The list is non-empty here because of the check above, and Random.Range with
					// ints excludes the upper bound. With 3 items, the index is 0, 1 or 2.
					m_elemEat = foodElemList[UnityEngine.Random.Range(0, foodElemList.Count)];
				}
			}
		}
        else if (foodInfosActivityParam != null && foodInfosActivityParam.m_foodElement != null)
        {
            m_elemEat = foodInfosActivityParam.m_foodElement.ElemModel;
        }

		// With no food chosen, the activity is aborted. Otherwise the food is registered as used
		// by the activity.
		if(m_elemEat == null)
		{
			perfectman.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
		}
        else
        {
            perfectman.activityController.AddElemUsed(m_elemEat);
        }

		// Clears the food, table and chair references in the shared param so later steps do not
		// pick up this meal's choices.
		if(foodInfosActivityParam!=null){
			foodInfosActivityParam.m_foodElement 			= null ;
			foodInfosActivityParam.m_foodElemModel 			= null ;
			foodInfosActivityParam.m_chairUsedToEat 		= null ;
			foodInfosActivityParam.m_tableElement 			= null ;
		}
		return false;
	}
	
	protected override bool	SpecificApplyConsequence(Character perfectman , float percent = 1f)
	{
			perfectman.Eat(m_elemEat, true, false);
			return true;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceEat(m_consequenceCategory, fromId, consequenceId, (int)progress, m_elemEat));
	}
	public override string	GetStringParams()
	{
		string				strGetParams = String.Empty;
		return(strGetParams);
	}
}

//-------------------------------------------------------------------------------------------------
//-------------------------------------------------------------------------------------------------
//-------------------------------------------------------------------------------------------------

public class OutFoodConsequenceModel : ConsequenceModel
{
	private int 		activityIndex			= 0;
    private uint activityIdOutFood = 1;
    private ElementModel    foodElem;
    private ElementModel    support;

	public OutFoodConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.OUT_FOOD, 1)
	{

	}

	public override string GetInfosForExportExcel()
	{
		return "Out food";
	}

	public override bool IsFriendConsequence()
	{
		return true;
	}

	protected override bool	SpecificInitParams(string[]	_strParamsList)
	{
		activityIdOutFood = uint.Parse(_strParamsList[0]);
		return true;
	}
	
	protected override bool	SpecificApplyConsequence(Character perfectman , float percent = 1f)
	{
		FoodInfosActivityParam	foodInfosActivityParam 		= null;
		bool					bFoodOnTable				= false;
		if(perfectman.PlayerInfo.FridgeElemModelList.Count != 0)
		{
			List<ActivityConsequenceParam> foodParamList		= (activity!=null)?activity.GetParamTypeList(ActivityConsequenceParam.TYPE.FOOD_INFOS):null;
			if(foodParamList != null && foodParamList.Count != 0)
			{
				// Only the first non-null param decides. If its food model is still in the fridge,
				// the loop stops and the food is put out. Otherwise the consequence ends here
				// without putting anything on the table.
				foreach(ActivityConsequenceParam param in foodParamList)
				{
					if(param != null)
					{
						foodInfosActivityParam = (FoodInfosActivityParam)param;
						if(foodInfosActivityParam != null)
						{
							if(perfectman.PlayerInfo.FridgeElemModelList.Contains(foodInfosActivityParam.m_foodElemModel))
							{
								break;
							}
							return true;
						}
					}
				}
			}
			if(foodInfosActivityParam != null && foodInfosActivityParam.m_foodElemModel!=null && foodInfosActivityParam.m_tableElement!=null)
			{
				// Applies the spot and orientation chosen during the table search before the scene
				// object is created from the model.
				foodInfosActivityParam.m_foodElemModel.position 		= foodInfosActivityParam.m_foodPosition ;
				foodInfosActivityParam.m_foodElemModel.SetOrientation(foodInfosActivityParam.m_foodOrientation);
				foodInfosActivityParam.m_foodElement					= (Element)ObjectFactory.instance.createObject(foodInfosActivityParam.m_foodElemModel , Main.Instance.parentGameScene , false);
				StandardObject	talbleElem 								= (StandardObject)foodInfosActivityParam.m_tableElement;
				// If the table refuses the object, the created element is removed from the scene
				// and destroyed, and the param is cleared.
				if(talbleElem.PutOn((StandardObject)foodInfosActivityParam.m_foodElement))
				{
					bFoodOnTable 													= true;
					foodInfosActivityParam.m_foodElement.PlayPopFX();
				}
				if(bFoodOnTable)
				{
					// The follow-up activity locks the chair when one was chosen, otherwise the
					// food element itself.
					Element		lockElem										= foodInfosActivityParam.m_foodElement;
					if(foodInfosActivityParam.m_chairUsedToEat != null)
					{
						foodInfosActivityParam.m_chairUsedToEat.LookAt(foodInfosActivityParam.m_foodElement.position);
						lockElem 													= foodInfosActivityParam.m_chairUsedToEat;
					}
					// The food leaves the fridge only after it is actually on the table.
					perfectman.PlayerInfo.RemoveItemFromFridge(foodInfosActivityParam.m_foodElemModel);
                    foodElem                                                    = foodInfosActivityParam.m_foodElemModel;
                    support                                                     = foodInfosActivityParam.m_tableElement.ElemModel;
                    // The model reference is dropped while m_foodElement is kept, so the eat step
                    // takes the food from the scene element.
                    foodInfosActivityParam.m_foodElemModel						= null ;
					Activity	newActivity										= new Activity(activityIdOutFood);
					newActivity.isMission										= m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION ;
					newActivity.elemUsed										= lockElem;
					newActivity.AddParam(foodInfosActivityParam);
					perfectman.aiController.SetNextBehavior(perfectman.aiController.currentBehavior.behaviorID, newActivity);
				}
				else
				{
					Main.Instance.RemoveElement(foodInfosActivityParam.m_foodElement);
					GameObject.Destroy(foodInfosActivityParam.m_foodElement.gameObject);
					if(foodInfosActivityParam!=null){
						foodInfosActivityParam.m_foodElement = null ;
						foodInfosActivityParam.m_foodElemModel = null ;
						foodInfosActivityParam.m_chairUsedToEat = null ;
						foodInfosActivityParam.m_tableElement = null ;
					}
				}
			}
		}
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
        // 0 is sent as the support id when no table was recorded.
        uint supportElem = (uint)((support == null) ? 0 : support.id);
        ActionLoggerManager.instance.AddAction(new ConsequenceOutFood(m_consequenceCategory, fromId, consequenceId, (int)progress, activityIdOutFood, foodElem, supportElem));
	}


	public override string	GetStringParams()
	{
		string				strGetParams = activityIdOutFood.ToString();
		return(strGetParams);
	}

}

//-------------------------------------------------------------------------------------------------
//-------------------------------------------------------------------------------------------------
//-------------------------------------------------------------------------------------------------

public class	EatWayConsequenceModel	: ConsequenceModel
{
	private int					eatActivity				= -1;
	private uint				m_eatInFridge_activityId= 1;
	private uint				m_outFood_activityId	= 1;
	private uint				m_eatInScene_activityId	= 1;
	private	List<uint>			m_activityIDList		= null;
	private	string[]			m_activityNames			= null;
	private	Element				m_fridgeElement			= null;
	private	bool				m_isFridgeUsed			= false;
	private	bool				m_eatInFridge			= false;
	private	bool				m_takeOutFood 			= false;
	private	bool				m_eatOnScene			= false;
	private	FoodInfosActivityParam	m_foodInfosActivityParam	= null;
	private Character			m_perfectman			= null;
	
	private	bool				m_lookForItemWanted	= false;
	private ItemModel			m_itemWanted		= null;
	
	
	
	public EatWayConsequenceModel()
	: base(ConsequenceModel.CONSEQUENCE_TYPE.EAT_WAY, 3)
	{
		m_eatInFridge_activityId	= 1;
		m_outFood_activityId		= 1;
		m_eatInScene_activityId		= 1;
		
	}
	
	public override bool IsFriendConsequence()
	{
		return true;
	}

	public override string GetInfosForExportExcel()
	{
		return "Eat way";
	}

	protected override bool	SpecificInitParams(string[]	_strParamsList)
	{
		m_eatInFridge_activityId		= uint.Parse(_strParamsList[0]);
		m_outFood_activityId			= uint.Parse(_strParamsList[1]);
		m_eatInScene_activityId			= uint.Parse(_strParamsList[2]);
		return true;
	}
	
	public override string	GetStringParams()
	{
		string strGetParams = m_eatInFridge_activityId.ToString() +";" +m_outFood_activityId.ToString()+";" + m_eatInScene_activityId.ToString();
		return(strGetParams);
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceEatWay(m_consequenceCategory, fromId, consequenceId, (int)progress, (uint)eatActivity));
	}
	
	private void EditActivity(ref uint _activityID , string _strLabel)
	{
		
	}
	/// <summary>
	/// Clears the state left by a previous run, because this instance keeps its fields between
	/// applications.
	/// </summary>
	protected override bool SpecificApplyInitConsequence(Character perfectman)
	{
		m_fridgeElement 			= null ;
		m_isFridgeUsed				= false ;
		m_eatInFridge				= false ;
		m_takeOutFood				= false ;
		m_eatOnScene				= false ;
		m_foodInfosActivityParam	= null ;
		m_perfectman				= null ;
		perfectman.activityController.moveToInteractionElement = false;
		return false;
	}
	
	/// <summary>
	/// Order of choice: food lying in the scene first (only when the used element is not the
	/// fridge), then taking fridge food out onto a table, and eating at the fridge only when
	/// neither works.
	/// </summary>
	protected override bool	SpecificApplyConsequence(Character _perfectman , float percent = 1f)
	{
		m_perfectman = _perfectman ;

		if(ComputeActivityInfos() == false)
		{
			return true;
		}

        if (m_foodInfosActivityParam.m_foodElement == null)
        {
            if (m_isFridgeUsed == false)
			{
				LookForFoodOnSceneToEat();
			}

			if(m_eatOnScene == false)
			{
				LookForTakeOutFood();
				if(m_takeOutFood == false)
				{
					m_eatInFridge = true;
				}
			}
		}

		// Food found in the scene, or given directly as the used element, still needs a reachable
		// spot before it counts as eating in the scene.
		if(m_foodInfosActivityParam.m_foodElement != null && m_eatOnScene == false)
		{
			if(ComputeWayToReachFood(m_foodInfosActivityParam.m_foodElement.ElemModel , ref m_foodInfosActivityParam.m_pathToEat , ref m_foodInfosActivityParam.m_chairUsedToEat))
			{
				m_eatOnScene	= true;
			}
		}
		StartChoosenEatActivity();
		return true;
	}
	
	/// <summary>
	/// Resets all choice flags and then takes the first non-null FOOD_INFOS param. A new param is
	/// created when none exists, so later code never sees null. Returns false only when there is no
	/// activity.
	/// </summary>
	private bool	ComputeActivityInfos()
	{
		m_isFridgeUsed 						= false ;
        m_fridgeElement 					= null ;
		m_eatInFridge						= false ;
		m_takeOutFood						= false ;
		m_eatOnScene						= false ;
		m_foodInfosActivityParam			= null ;
		List<ActivityConsequenceParam>	foodInfosParamList					= (activity!=null)?activity.GetParamTypeList(ActivityConsequenceParam.TYPE.FOOD_INFOS):null;
		if(foodInfosParamList!=null && foodInfosParamList!=null && foodInfosParamList.Count != 0)
		{
			foreach(ActivityConsequenceParam param in foodInfosParamList)
			{
				if(param != null)
				{
					m_foodInfosActivityParam= (FoodInfosActivityParam)param;
					if(m_foodInfosActivityParam != null)
					{
						break;
					}
				}
			}
		}
		if(m_foodInfosActivityParam == null)
		{
			m_foodInfosActivityParam	= new FoodInfosActivityParam();
		}
		if(activity == null)
		{
			return false;
		}
		Element						usedElem							= activity.elemUsed;
		// A used element whose container label is "Frigo" marks the fridge as the source. Only
		// otherwise can the used element itself be taken as the food.
		if(usedElem != null && usedElem.itemModel.isContainer)
		{
			string		sContainerLabel									= ItemModel.optionsContainer[usedElem.itemModel.indexContainer];
			if(sContainerLabel == "Frigo")
			{
				m_fridgeElement			= usedElem ;
				m_isFridgeUsed			= true;
			}
		}
		else if(usedElem != null && usedElem.itemModel != null && usedElem.itemModel.itemTypeId == (uint)ItemModel.ItemType.FOOD)
		{
			m_foodInfosActivityParam.m_foodElement 	= usedElem ;
		}
		return true;
	}
	
	private void	StartChoosenEatActivity()
	{
		int				actTmp							= -1;
		Element			elemToUse						= null ;
		if(m_eatInFridge == true)
		{
			// The fridge activity starts only when a food model is already chosen or no item is
			// wanted. Otherwise nothing is started and eatActivity keeps its earlier value.
			if(m_foodInfosActivityParam.m_foodElemModel!=null || m_foodInfosActivityParam.m_itemWanted==null)
			{
				elemToUse	 							= GetFridge();
				actTmp									= (int)m_eatInFridge_activityId;
			}
		}
		else if(m_takeOutFood == true)
		{
			elemToUse 									= GetFridge();
			actTmp										= (int)m_outFood_activityId;
		}
		else if(m_eatOnScene == true)
		{
			if(m_foodInfosActivityParam.m_chairUsedToEat == null)
			{
				elemToUse 								= m_foodInfosActivityParam.m_foodElement ;
			}
			else
			{
				elemToUse 								= m_foodInfosActivityParam.m_chairUsedToEat ;
			}
			actTmp										= (int)m_eatInScene_activityId;
		}
		// An activity id of 0 from the params means no activity is started for that way.
		if(actTmp > 0)
		{
			Activity		eatActivity					= new Activity((uint)actTmp);
			eatActivity.isMission						= m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION ;
			eatActivity.elemUsed						= elemToUse;
			eatActivity.AddParam(m_foodInfosActivityParam);
			m_perfectman.aiController.SetNextBehavior(m_perfectman.aiController.currentBehavior.behaviorID , eatActivity);
			// Kept for the report. If no activity was ever started, the value stays -1, which the
			// cast to uint in SendConsequenceToWS turns into 4294967295.
			this.eatActivity = actTmp ;
		}
	}
	
	
	private void	LookForFoodOnSceneToEat()
	{
		List<Element>	foodElementList 								= Main.Instance.grid.GetElementTypeList(31u);
		if(foodElementList != null)
		{
			m_foodInfosActivityParam.m_foodElement 						= null ;
			if(m_foodInfosActivityParam.m_itemWanted != null)
			{
				foreach(Element food in foodElementList)
				{
					if(food != null && food.itemId == m_foodInfosActivityParam.m_itemWanted.id && ComputeWayToReachFood(food.ElemModel , ref m_foodInfosActivityParam.m_pathToEat , ref m_foodInfosActivityParam.m_chairUsedToEat))
					{
						m_foodInfosActivityParam.m_foodElement		= food ;
						m_eatOnScene								= true;
						break;
					}
				}
			}
			else
			{
				// Picks candidates at random without repeats by removing each one as it is tried,
				// so the loop ends after at most Count tries.
				int foodIndex	= 0;
				List<Element>	candidateList						= new List<Element>(foodElementList);
				while(candidateList.Count != 0)
				{
					foodIndex										= UnityEngine.Random.Range(0, candidateList.Count);
					Element food								= candidateList[foodIndex];
					candidateList.RemoveAt(foodIndex);
					if(food != null && ComputeWayToReachFood(food.ElemModel , ref m_foodInfosActivityParam.m_pathToEat , ref m_foodInfosActivityParam.m_chairUsedToEat))
					{
						m_foodInfosActivityParam.m_foodElement	= food ;
						m_eatOnScene							= true;
						break;
					}
				}
			}
		}
	}
	
	
	private void	LookForTakeOutFood()
	{
		if(m_foodInfosActivityParam.m_foodElemModel == null)
		{
			List<ElementModel>	foodElemList					= m_perfectman.PlayerInfo.FridgeElemModelList ;
			if(foodElemList.Count != 0)
			{
				if(m_foodInfosActivityParam.m_itemWanted != null)
				{
					m_foodInfosActivityParam.m_foodElemModel	= m_perfectman.PlayerInfo.FindElemModelInFridgeByItemId(m_foodInfosActivityParam.m_itemWanted.id);
				}
				else
				{
					m_foodInfosActivityParam.m_foodElemModel	= foodElemList[UnityEngine.Random.Range(0 , foodElemList.Count)];
				}
			}
		}
		if(m_foodInfosActivityParam.m_foodElemModel != null)
		{
			List<Element>	tableList							= Main.Instance.grid.GetElementTypeList(11u);
			// Tables are sorted nearest first, so the closest table that accepts the food is the
			// one used.
			Utils.SortElementListByDistance(ref tableList , m_perfectman.position , (int)m_perfectman.roomId);
			foreach(Element table in tableList)
			{
				LookForTakeOutFoodOnTable(table , m_foodInfosActivityParam.m_foodElemModel);
				if(m_takeOutFood == true)
				{
					return;
				}
			}
		}
	}
	
	
	private void	LookForTakeOutFoodOnTable(Element _tableElem , ElementModel _foodElem)
	{
			if(_tableElem == null || _foodElem == null)
			{
				return ;
			}
			StandardObject			tableReceiver			= (_tableElem as StandardObject);
			List<Vector2>			orientationFoodList		= tableReceiver.GetEmptyReceiverPosList();
			if(orientationFoodList!=null && orientationFoodList.Count != 0)
			{
				// Sets a starting position, orientation and room so the model is placed on this
				// table before CanAcceptObj and the path search read it.
				_foodElem.position							= orientationFoodList[0];
				_foodElem.SetOrientation("front1");
				_foodElem.roomId							= tableReceiver.roomId;
				// Free receiver spots are tried in random order, and every orientation is tried at
				// each spot, until one is both accepted by the table and reachable. _foodElem is
				// changed on every try, so after a failed search it keeps the last position and
				// orientation tried.
				while(orientationFoodList.Count != 0 && m_takeOutFood == false)
				{
					int index 							= UnityEngine.Random.Range(0 , orientationFoodList.Count);
					_foodElem.position 					= orientationFoodList[index];
					orientationFoodList.RemoveAt(index);
					List<string>	orientationList		= new List<string>();
					orientationList.AddRange(Const.ORIENTATION_STATES);
					
					while(orientationList.Count != 0 && m_takeOutFood == false)
					{
						int		orientationIndex		= UnityEngine.Random.Range(0 , orientationList.Count);
						string	orientation				= orientationList[orientationIndex];
						_foodElem.SetOrientation(orientation);
						orientationList.RemoveAt(orientationIndex);
						if(tableReceiver.CanAcceptObj(_foodElem.position , _foodElem.width , _foodElem.height , _foodElem.itemModel) && ComputeWayToReachFood(_foodElem , ref m_foodInfosActivityParam.m_pathToEat , ref m_foodInfosActivityParam.m_chairUsedToEat))
						{
							m_takeOutFood 										= true;
							m_foodInfosActivityParam.m_foodElemModel			= _foodElem;
							m_foodInfosActivityParam.m_tableElement				= _tableElem;
							m_foodInfosActivityParam.m_foodPosition				= _foodElem.position ;
							m_foodInfosActivityParam.m_foodOrientation			= _foodElem.GetOrientation();
						}
					}
				}
			}
	}
	
	
	
	/// <summary>
	/// Looks at the four orthogonal neighbours of the food that are in the food's room. For
	/// example, food at (4,7) checks (5,7), (3,7), (4,8) and (4,6). A reachable chair on one of
	/// them is preferred. Failing that, a path to any neighbour quarter is accepted. The return
	/// value is true whenever a path was set.
	/// </summary>
	private bool	ComputeWayToReachFood(ElementModel _foodElement , ref List<GroundElement> _path , ref Element _chairAvailable)
	{
		_path										= null ;
		_chairAvailable								= null ;
		List<Quarter>	listQuarterAround			= new List<Quarter>();
		List<Element>	listChairAround				= new List<Element>();
		List<Vector2>	checkList					= new List<Vector2>(4);
		Vector2			foodPos						= _foodElement.position;
		uint			foodRoomId					= _foodElement.roomId;
		checkList.Add(new Vector2(foodPos.x+1 , foodPos.y));
		checkList.Add(new Vector2(foodPos.x-1 , foodPos.y));
		checkList.Add(new Vector2(foodPos.x , foodPos.y+1));
		checkList.Add(new Vector2(foodPos.x , foodPos.y-1));
		foreach(Vector2 elemPos in checkList)
		{
			Quarter		quarterAround				= Main.Instance.grid.GetQuarterAt(elemPos);
			if(quarterAround != null && quarterAround.roomId == foodRoomId)
			{
				listQuarterAround.Add(quarterAround);
			}
		}
		foreach(Quarter quarter in listQuarterAround)
		{
			List<Element>	elemOnQuarter				= quarter.ListElementOnQuarter;
			List<Element>	chairList					= Utils.GetElementTypeList(elemOnQuarter , 9u);
			// Only the first chair on each quarter is considered, and only if it is not broken.
			if(chairList != null && chairList.Count != 0 && chairList[0].isBroken == false)
			{
				listChairAround.Add(chairList[0]);
			}
		}
		while(listChairAround.Count != 0 && _chairAvailable == null)
		{
			int		chairIndex 							= UnityEngine.Random.Range(0 , listChairAround.Count);
			Element	chairAround							= listChairAround[chairIndex];
			listChairAround.RemoveAt(chairIndex);
			_path 										= PathFinder.GetPath(m_perfectman.position , chairAround , true);
			if(_path != null && _path.Count >= 1)
			{
				_chairAvailable							= chairAround ;
				// Turning the chair toward the food happens here, during the search, not when the
				// meal starts.
				_chairAvailable.LookAt(_foodElement.position);
			}
		}
		// Without a chair, quarters are tried in the order of checkList and the first non-empty
		// path wins.
		if(_chairAvailable == null)
		{
			Quarter				currentMperfQuarter									= Main.Instance.grid.GetQuarterAt(m_perfectman.position);
			foreach(Quarter quarter in listQuarterAround)
			{
				_path															= PathFinder.ScanPath(currentMperfQuarter , quarter , true);
				if(_path != null && _path.Count >= 1)
				{
					break;
				}
			}
		}
		return (_path != null);
	}
	
	/// <summary>
	/// The fridge is cached after the first lookup. The search takes the first element whose
	/// container label is "Frigo".
	/// </summary>
	private Element	GetFridge()
	{
		if(m_fridgeElement == null)
		{
			List<Element> listFridge = Main.Instance.grid.GetElementTypeList(14u);
			foreach(Element fridgeTemp in  listFridge)
			{
				if(fridgeTemp != null)
				{
					string			sContainerLabel	= ItemModel.optionsContainer[fridgeTemp.itemModel.indexContainer];
					if(sContainerLabel == "Frigo") 
					{
						m_fridgeElement			= fridgeTemp ;
						break;
					}
				}
			}
		}
		return m_fridgeElement;
	}
}

public class CleanWasteConsequenceModel : ConsequenceModel
{
    private List<uint> idWastes = new List<uint>();
    private List<ElementModel> elemModelWasteList = new List<ElementModel>();


	public CleanWasteConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.CLEAN_WASTE, 0)
	{}

	public override string GetInfosForExportExcel()
	{
		return "clean waste";
	}

	protected override bool	SpecificInitParams(string[]	_strParamsList)
	{
		return true;
	}

	protected override bool	SpecificApplyConsequence(Character perfectman , float percent = 1f)
	{        
		// Waste is not cleaned in a friend's place.
		if(Main.Instance.IsFriendPlace)
			return true ;

        idWastes.Clear();
        elemModelWasteList.Clear();
        Room room = Main.Instance.GetRoom(perfectman.roomId);
        List<Element> listElementToClean = room.GetElementTypeList<ItemModel.ItemTypeWastes>();
        Utils.SortElementListByDistance(ref listElementToClean, perfectman.position, (int)perfectman.roomId);
        int count = listElementToClean.Count;
        List<Element> otherRoomList = new List<Element>(count);
        for (int i = 0; i < count; ++i)
        {
            if (listElementToClean[i] != null)
            {
                // Collects waste closer than 3 to the character, and the element this activity
                // uses even when it is farther away.
                if (perfectman.GetMinDistanceToElem(listElementToClean[i]) < 3 || listElementToClean[i] == activity.elemUsed)
                {
                    elemModelWasteList.Add(listElementToClean[i].ElemModel);
                }
                else
                {
                    otherRoomList.Add(listElementToClean[i]);
                }
            }
        }
        if (elemModelWasteList != null)
        {
            foreach (ElementModel wasteElement in elemModelWasteList)
            {
                // Models whose scene element is already gone are skipped.
                if (wasteElement != null && wasteElement.element != null)
                {
                    idWastes.Add(wasteElement.id);
                    // Releases the element from the activity before destroying it, so the
                    // controller holds no destroyed model.
                    perfectman.activityController.ReleaseElemUsed(wasteElement);
                    wasteElement.DestroyElemModel(true);
                }
            }
        }
        return true;
    }

    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        ConsequenceCleanWaste cleanWaste = new ConsequenceCleanWaste(m_consequenceCategory, fromId, consequenceId, (int)progress, idWastes);
        // Each cleaned model reports three objective events: object clean, clean trash and object
        // use.
        if (elemModelWasteList != null)
        {
            foreach (ElementModel element in elemModelWasteList)
            {
                cleanWaste.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_CLEAN, element));
                cleanWaste.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CLEAN_TRASH, element));
                cleanWaste.AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, element));
            }
        }
        ActionLoggerManager.instance.AddAction(cleanWaste);
    }

	public override string	GetStringParams()
	{
		string				strGetParams = String.Empty;
		return(strGetParams);
	}
}

public class	NewMissionConsequenceModel	: MissionConsequenceModel
{
	private double					timeToWait = 0.0f ;

	public NewMissionConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.NEW_MISSION, 2)
	{
		
	}



	public override string GetInfosForExportExcel()
	{
		return " launch mission " + getMissionid();
	}

	protected override bool	SpecificInitParams(string[]	_strParamsList)
	{
		// Both the mission id and the wait time must parse, or initialisation fails.
		return(int.TryParse(_strParamsList[0], out missionId) && double.TryParse(_strParamsList[1] , NumberStyles.Float, CultureInfo.InvariantCulture, out timeToWait));
	}

	public override bool CheckValidity(ref string _sInvalidDataStr)
	{
		bool missionValid = true;
		// Ids of 0 or below, or ids with no mission model, make the consequence invalid.
		if (missionId <= 0 || MissionModel.GetMissionById((uint)missionId) == null)
		{
			_sInvalidDataStr += "Consequence nouvelle mission invalide, mission inexistante, ID " + missionId + "\n";
			missionValid = false;
		}
		return missionValid;
	}

	public override string	GetStringParams()
	{
		return missionId.ToString() + ";" + timeToWait.ToString(CultureInfo.InvariantCulture);
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceNewMission(m_consequenceCategory, missionId, fromId, consequenceId, (int)progress));
	}
	
	protected override bool	SpecificApplyConsequence(Character perfectman , float percent = 1f)
	{
		// The manager returns the id that is stored back, so the report sends the value it gives.
		missionId = MissionsManager.Instance.AddMissionTempo(perfectman.PlayerInfo , missionId , timeToWait);

		return true;
	}
}

public class StopActivityConsequenceModel : ConsequenceModel
{
	public StopActivityConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.STOP_ACTIVITY, 0)
	{}

	public override string GetInfosForExportExcel()
	{
		return "stop activity";
	}

	public override bool IsFriendConsequence()
	{
		return true;
	}

	/// <summary>
	/// The activity is stopped at init time with the consequence-stop break type.
	/// </summary>
	protected override bool	SpecificApplyInitConsequence(Character perfectman)
	{
		perfectman.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CONSEQUENCE_STOP);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceStopActivity(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
}
