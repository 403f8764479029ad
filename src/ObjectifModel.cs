/*
 * Holds one mission objective built from an XML node: its type, iteration and try counts, price,
 * preview name, localized text and text key, two parallel parameter lists and the triggers parsed
 * from the node. Passing null to the constructor leaves neutral defaults instead of parsing.
 * ToString and HasElemParam only read the parameter lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectifModel
{
	public MissionsConstants.Objectif type;
	public uint nb_iterations;
	public uint nb_try;
	private int paramToolBarIdx;
	public string texte = string.Empty;
	public string textKey = string.Empty;
	/// <summary>
	/// paramType and paramValue are parallel: the entry at index i of one pairs with index i of the
	/// other, and InitFromXml fills them together.
	/// </summary>
	public List<MissionsConstants.Type_Param> paramType = new List<MissionsConstants.Type_Param>();
	public List<int> paramValue= new List<int>();
	public int price;
	public string preview = string.Empty;
	/// <summary>
	/// Gets one null entry per parsed parameter, so it keeps the same length as paramType and
	/// paramValue.
	/// </summary>
	public List<Texture2D> previewItem = new List<Texture2D>();
	private int paramTriggerIdx;
	public List<TriggerModel> triggerModelList = new List<TriggerModel>();
	public static int TRIGGER_IDX_OFFSET = 10000;

	// XML from objectif.xml
	public ObjectifModel(XMLNode node = null)
	{
		// With no node the type is UNKNOWN, with one iteration and zero tries.
		if (node == null) {
			type = MissionsConstants.Objectif.UNKNOWN;
			texte = string.Empty;
			textKey = string.Empty;
			nb_iterations = 1;
			nb_try = 0;
			paramType = new List<MissionsConstants.Type_Param>();
			paramValue= new List<int>();
			price = 0;
			preview = string.Empty;
		}
		else {
			InitFromXml(node);
		}
	}

	public override string ToString()
	{
		string ret = string.Empty;

		// For a finish-other-mission objective the text names the value of the first ID_MISSION
		// parameter, e.g. a pair (ID_MISSION, 12) gives mission 12. If no such parameter exists,
		// ret stays empty and the generic form below is used.
		if(type ==  MissionsConstants.Objectif.FINISH_OTHER_MISSION) {
			for(int i=0; i<paramType.Count; ++i) {
				if (paramType[i] == MissionsConstants.Type_Param.ID_MISSION) {
					ret = "Objectif 'finir mission' "+paramValue[i];
					break;
				}
			}
		}

		if(ret== string.Empty)
			ret = "Objectif \'"+type.ToString()+"\' : "+texte;

		return ret;
	}

	public bool HasElemParam()
	{
		bool has = false;
		// A null list counts as having no element parameter.
		if(paramType != null) {
			foreach(MissionsConstants.Type_Param param in paramType) {
				if (MissionsConstants.IsElemParam(param)) {
					has = true;
					break;
				}
			}
		}
		return has;
	}

	// parse from objectif.xml
	public void InitFromXml(XMLNode node)
	{
		// attributes
		type = (MissionsConstants.Objectif)int.Parse(node.attributes["type"]);
		// These attributes are read with Parse, so a non-numeric value throws, unlike preview,
		// which falls back to an empty string.
		nb_iterations = uint.Parse( node.attributes["nb_iteration"] );
		nb_try = uint.Parse( node.attributes["nb_try"] );
		price = int.Parse(node.attributes["price"]);
		preview = Utils.GetXMLNodeAttribute(node, "preview", string.Empty);

		// texte takes the text for the current language's short code, while textKey takes the
		// entry whose lang attribute is the literal key.
		texte = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
		textKey = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", "key");

		XMLNode xmlParams = Utils.GetXMLNodeChild(node, "params");
		// The param lists are recreated on each parse, but previewItem and triggerModelList are
		// only appended to.
		paramType = new List<MissionsConstants.Type_Param>();
		paramValue = new List<int>();
		if (xmlParams != null) {
			List<XMLNode> xmltypeValueList = xmlParams.children;
			foreach (XMLNode xmlTypeValue in xmltypeValueList) {
				paramType.Add((MissionsConstants.Type_Param)int.Parse(xmlTypeValue.attributes["type"]));
				paramValue.Add(int.Parse(xmlTypeValue.attributes["value"]));
				previewItem.Add(null);
			}
		}

		XMLNode xmlTriggerList = Utils.GetXMLNodeChild(node, "trigger_list");
		if (xmlTriggerList != null)
		{
			foreach(var xmlChild in xmlTriggerList.children)
			{
				// Children that the trigger parser returns as null are skipped.
				var trigger = TriggerModel.ParseTriggerModel(xmlChild);
				if (trigger != null)
				{
					triggerModelList.Add(trigger);
				}
			}
		}
	}
}
