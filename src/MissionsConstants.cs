/*
 * Holds the shared vocabulary for missions: enums for mission type, status, objective, objective
 * parameter and intro, caps on objectives, and string tables giving a label for each enum value.
 * Each table is a plain array whose positions match its enum's ordinals, so indexing with an
 * enum's integer value yields its label. IsElemParam then splits parameter types into those
 * describing an item or element and all others.
 */
using System;
using UnityEngine;

public class MissionsConstants
{
	public enum MissionType
	{
		TUTORIAL,
		DAILY,
		RANDOM,
		EVENEMENT,
		CASCADE,
		ACHIEVEMENT
	}

	public enum MissionStatus
	{
		INTRO,
		IN_MOTION,
		SUCCESS,
		FAIL,
		FINISH,
		REFUSE,
		KILLED,
		// A mission waiting for the player's accept: the same step as INTRO.
		WAIT = INTRO
	}

	/// <summary>
	/// The order here must stay in step with descriptionObjective and descriptionObjectiveMission,
	/// which each hold 35 entries, one per value; inserting a value means inserting a label at the
	/// same position in both.
	/// </summary>
	public enum Objectif
	{
		UNKNOWN,
		OBJECT_CREATE,
		OBJECT_CLEAN,
		OBJECT_REPAIR,
		OBJECT_USE,
		OBJECT_NEW,
		OBJECT_BUY,
		OBJECT_POSSESS,
		USE_KIT,
		GRAB_PM,
		IMSOINLOVE,
		CLICK_CARDBOARD,
		MOVE_PM,
		FEED_PM,
		CLEAN_TRASH,
		STORE_ITEM,
		FINISH_OTHER_MISSION,
		END_DISASTER,
		CLICK_TRIGGER,
		CORPULENCE,
		GET_NEW_FRIENDS,
		CLEAN_FRIEND_TRASH,
		VISIT_FRIEND,
		WRITE_TO_FRIEND,
		SEND_ITEM_TO_FRIEND,
		RECEIVE_ITEM_FROM_FRIEND,
		GIVE_ITEM,
		PUT_ON_SCENE,
		MOVE_ELEMENT,
		TURN_ELEMENT,
		ACTIVITY,
		CLOSE_OPENED_POPUP,
		PLAY_ANIM_END,
		SELL,
		FB_CONNECT
	}

	/// <summary>
	/// The 22 values map one to one onto descriptionTypeParam, so a new value needs its label added
	/// at the same index.
	/// </summary>
	public enum Type_Param
	{
		UNKNOWN,
		ID_ITEM_MODEL,
		ID_ELEMENT,
		TYPE_ITEM,
		QUALITY,
		ID_MISSION,
		ALL,
		TYPE_FOOD,
		CORPULENCE_TYPE,
		CORPULENCE_VALUE,
		CORPULENCE_DIR,
		PREMIUM,
		ID_FRIEND,
		ID_DISASTER,
		USURY_MIN,
		USURY_MAX,
		DIRT_MIN,
		DIRT_MAX,
		ROOM_TO_BE_IN,
		ROOM_TO_BE_OUT,
		ID_ACTIVITY,
		POPUP_TYPE
	}

	public enum IntroType
	{
		PNJ_DOORS,
		MAIL_BOX,
		UNFONDENEZ,
		PM,
		SEXY_GIRL
	}

	public const int MAX_OBJECTIF = 3;

	public const int MAX_OBJECTIF_ACHIEVEMENT = 4;

	/// <summary>
	/// Static rather than const, so unlike the caps above it can be reassigned at run time.
	/// </summary>
	public static int MISSION_ID_RANGE = 200;

	public const int NOT_DAILY = -1;

	/// <summary>
	/// Five entries in IntroType order, one per value.
	/// </summary>
	public static string[] descriptionIntroType = new string[]
	{
		"PNJ Door",
		"Mail Box",
		"Mme Unfondenez",
		"Perfect Man",
		"Sexy Girl"
	};

	public static string[] descriptionMissionType = new string[]
	{
		"Tutoriel",
		"Mission journaliere",
		"Random",
		"Evenement",
		"Cascade",
		"Achievement"
	};

	public static string[] descriptionObjective = new string[]
	{
		"Unknown",
		"Create Object",
		"Clean Object",
		"Repair Object",
		"Use Object",
		"CreateorBuy Object",
		"Buy Object",
		"Possess Object",
		"Use Kit",
		"Grab PM",
		"Use So in Love",
		"Click sur carton",
		"Move PM",
		"Feed PM",
		"Enlever ",
		"Store item",
		"Finir mission",
		"Finir Desastre",
		"Click sur trigger",
		"Corpulence",
		"Inviter un ami",
		"Nettoyer x dechets chez un ami",
		"Visiter un ami",
		"Ecrire un mail a un ami",
		"Envoyer un objet a un ami",
		"Recevoir un objet d'un ami",
		"Give to a friend",
		"Put on scene",
		"Deplacer un objet",
		"Tourner un objet",
		"Faire une activity",
		"Fermer popup",
		"Fin d'animation du PM",
		"Vendre",
		"Facebook Connect"
	};

	/// <summary>
	/// Player-facing wording per Objectif; seven values (UNKNOWN, USE_KIT, IMSOINLOVE,
	/// CLICK_CARDBOARD, FEED_PM, WRITE_TO_FRIEND, GIVE_ITEM) map to an empty entry, whereas
	/// descriptionObjective labels every value.
	/// </summary>
	public static string[] descriptionObjectiveMission = new string[]
	{
		string.Empty,
		"Creer un objet",
		"Nettoyer un objet",
		"Reparer un objet",
		"Utiliser un objet",
		"Avoir un nouvel objet",
		"Acheter un objet",
		"Posseder un objet",
		string.Empty,
		"Attraper (grab) le PM",
		string.Empty,
		string.Empty,
		"Deplacer le PM",
		string.Empty,
		"Nettoyer les dechets",
		"Stocker un objet",
		"Finir une mission",
		"Finir un desastre",
		"Cliquer sur un trigger",
		"Modifier la corpulence du PM",
		"Inviter un ami",
		"Nettoyer x dechets chez un ami",
		"Visiter un ami",
		string.Empty,
		"Envoyer un objet a un ami",
		"Recevoir un objet d'un ami",
		string.Empty,
		"Deposer un objet sur la scene",
		"Deplacer un objet",
		"Tourner un objet",
		"Faire une activite",
		"Fermer une popup",
		"Finir une animation du PM",
		"Vendre un objet",
		"Etre connnecte a Facebook"
	};

	public static string[] descriptionTypeParam = new string[]
	{
		"Unknown",
		"Id Item",
		"Objet de mission",
		"Type Item",
		"Qualite",
		"idMission",
		"All",
		"Type Food",
		"Corpulence Type",
		"Corpulence Value",
		"Corpulence Direction",
		"Premium",
		"Id amie (Caro : 0)",
		"Id desastre",
		"Usure minimum",
		"Usure maximum",
		"Salete minimum",
		"Salete maximum",
		"Doit etre dans cette piece:",
		"Ne doit pas etre dans cette piece",
		"Id Activity",
		"Type Popup"
	};

	/// <summary>
	/// Returns true when the parameter type constrains the item or element itself, such as model,
	/// type, quality, food, premium, wear or dirt bounds, or a room it must be in or out of; for
	/// example QUALITY gives true and ID_FRIEND gives false.
	/// </summary>
	public static bool IsElemParam(MissionsConstants.Type_Param _paramType)
	{
		bool result = false;
		// The other ten types (UNKNOWN, ID_MISSION, ALL, the three corpulence ones, ID_FRIEND,
		// ID_DISASTER, ID_ACTIVITY, POPUP_TYPE) fall through and leave result false.
		if (_paramType == MissionsConstants.Type_Param.ID_ITEM_MODEL || _paramType == MissionsConstants.Type_Param.ID_ELEMENT || _paramType == MissionsConstants.Type_Param.TYPE_ITEM || _paramType == MissionsConstants.Type_Param.QUALITY || _paramType == MissionsConstants.Type_Param.TYPE_FOOD || _paramType == MissionsConstants.Type_Param.PREMIUM || _paramType == MissionsConstants.Type_Param.USURY_MIN || _paramType == MissionsConstants.Type_Param.USURY_MAX || _paramType == MissionsConstants.Type_Param.DIRT_MIN || _paramType == MissionsConstants.Type_Param.DIRT_MAX || _paramType == MissionsConstants.Type_Param.ROOM_TO_BE_IN || _paramType == MissionsConstants.Type_Param.ROOM_TO_BE_OUT)
		{
			result = true;
		}
		return result;
	}
}
