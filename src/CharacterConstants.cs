/*
 * Holds the character's shared values: enums, rig hierarchy paths, asset, shader and animation
 * clip names, collider and camera settings, colour palettes, and two helpers that classify
 * TYPE_GAINS values. Several arrays line up by position with an enum's members, so the enum value
 * cast to int picks the matching entry. const members are copied into calling code at compile
 * time. The static readonly Vector3, Color and array members are built once when the class is
 * first used. readonly fixes only the array reference, so a write to an element is seen by every
 * reader.
 */
using UnityEngine;

public class CharacterConstants
{
	/// <summary>
	/// Members run 0 to 5 in the same order as the six-entry EYES_COLOR and EYES_COLOR_NAME arrays.
	/// For example, GREEN is 3, which selects EYES_COLOR[3] and the suffix "_green".
	/// </summary>
	public enum EYES_COLOR_NAME_INDEX
	{
		BLACK,
		BLUE,
		BROWN,
		GREEN,
		GREY,
		HAZEL
	}

	public enum HEAD_TYPE
	{
		FACE,
		NOSE,
		EARS
	}

	/// <summary>
	/// Each member name carries the MPM_MESH_ prefix that also ends HEAD_PATH, so the names read
	/// like mesh object names in the rig.
	/// </summary>
	public enum MESH_PART
	{
		MPM_MESH_body,
		MPM_MESH_calf,
		MPM_MESH_thighs,
		MPM_MESH_short,
		MPM_MESH_pant
	}

	/// <summary>
	/// The ordering differs from CLOTH_TYPE: pants is 5 here but PANTS is 2 there. Casting one enum
	/// to the other through int therefore gives a different member.
	/// </summary>
	public enum MATERIAL_TYPE
	{
		slip,
		top,
		hand,
		legs,
		shoes,
		pants,
		shorts
	}

	/// <summary>
	/// With the explicit value, slip is 0 and jambes is 3. These equal MATERIAL_TYPE.slip and
	/// MATERIAL_TYPE.legs.
	/// </summary>
	public enum UNDERWEAR_MATERIAL
	{
		slip,
		jambes = 3
	}

	public enum CLOTH_TYPE
	{
		TOP,
		SHOES,
		PANTS,
		SHORT,
		UNDERWEAR,
		HAND,
		HAT,
		GLASSES
	}

	public enum SHAPE_TYPE
	{
		SKINNY,
		FAT,
		STRONG
	}

	/// <summary>
	/// UNKNOWN is 0, so default(TYPE_GAINS) and unset fields read as UNKNOWN. The eight SKILL_
	/// members run 1 to 8 without gaps.
	/// </summary>
	public enum TYPE_GAINS
	{
		UNKNOWN,
		SKILL_INGENOUS,
		SKILL_FASHION,
		SKILL_COOK,
		SKILL_CLEAN,
		SKILL_NATURE,
		SKILL_ART,
		SKILL_SPORT,
		SKILL_REPAIR,
		MONEY,
		XP,
		ENERGY,
		LOVE_POINTS,
		MOOD_MORE,
		MOOD_LESS
	}

	public enum ANIMATION_STATES
	{
		STAND,
		MOVE,
		ACTIVITY,
		GRAB,
		PREVIEWANIM,
		PLAY_ANIM_TAG,
		ELEM_ANIM
	}

	public enum TypeInsideObject
	{
		OUTSIDE,
		FRONT,
		MIDDLE,
		BEHIND
	}

	public const string CHARACTER_BUNDLE = "perso_01_mpm_setup";

	public const string BELLY_TAG = "belly";

	public const string HAND_RIGHT_TAG = "handr";

	public const string HAND_LEFT_TAG = "handl";

	public const string GROUND_TAG = "sol";

	public const string CHARACTER_TAG = "MyPerfectMan";

	public const string PLANE_TEX = "Models/Character/charac";

	/// <summary>
	/// This and the other *_PATH strings are slash-separated chains from the MPM_BIP_ root. The
	/// hand paths split off at Neck into the R and L clavicle chains, and the belly dummy hangs
	/// from Spine.
	/// </summary>
	public const string DUMMY_HEAD_PATH = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head";

	public const string HAIR_DUMMY_NAME = "Dummy_head_obj_hat";

	public const string HEAD_PATH = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head";

	public const string BELLY_DUMMY_PATH = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/Dummy_belly";

	public const string HAND_RIGHT_DUMMY_PATH = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ R Clavicle/MPM_BIP_ R UpperArm/MPM_BIP_ R Forearm/MPM_BIP_ R Hand/Dummy_handR";

	public const string HAND_LEFT_DUMMY_PATH = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ L Clavicle/MPM_BIP_ L UpperArm/MPM_BIP_ L Forearm/MPM_BIP_ L Hand/Dummy_handL";

	public const string GROUND_DUMMY_PATH = "";

	public const string MESH_FAT_HEAD = "head_07";

	public const float CAPSULE_HEIGHT = 1.2f;

	public const float CAPSULE_RADIUS = 0.3f;

	public const int CAPSULE_DIRECTION = 1;

	public const float CAPSULE_GRAB_HEIGHT = 0f;

	public const float CAPSULE_GRAB_RADIUS = 0.25f;

	/// <summary>
	/// With CAPSULE_HEIGHT 1.2, a centre at y 0.6 spans y 0 to 1.2, half the height either side.
	/// The grab centre at 0.4 sits lower.
	/// </summary>
	public static readonly Vector3 CAPSULE_CENTER = new Vector3(0f, 0.6f, 0f);

	public static readonly Vector3 CAPSULE_GRAB_CENTER = new Vector3(0f, 0.4f, 0f);

	public const string CHARACTER_MODEL_SCENE = "CharacterModelsScene";

	public const string SHADER_BODY = "Custom/Character";

	public const string SHADER_PANTS = "Custom/CharacterPants";

	public const string SHADER_HAIR = "Custom/CharacterHair";

	public const string SHADER_ACCESSORY = "Custom/CharacterAcessory";

	public const string HAIR_NO_HAT = "_nohat";

	public const string H1_tag = "h1";

	public const string H2_tag = "h2";

	/// <summary>
	/// H1 and H2 each form a triple: a tag (H1_tag/H2_tag), a hair mesh name and a hair texture
	/// name. Keep the three entries of a triple in step when renaming assets.
	/// </summary>
	public const string H1_hair = "perso_01_mpm_hair_001";

	public const string H1_hair_tex = "texture_mpm_hair_001";

	public const string H2_hair = "perso_01_mpm_hair_002";

	public const string H2_hair_tex = "texture_mpm_hair_002";

	public const string DIRTY_HAIR = "perso_01_mpm_hair_dirty";

	public const string DIRTY_BEARD = "perso_01_mpm_beard_dirty";

	public const string DIRTY_HAIR_TEX = "texture_mpm_hair_006";

	public const string DIRTY_BEARD_TEX = "texture_mpm_beard_002";

	/// <summary>
	/// Three of the four dirty mesh paths include a parent object (Dummy_head_obj or
	/// Dummy_head_obj001). MESH_BEARD_MORPH_DIRTY is a bare name.
	/// </summary>
	public const string MESH_HAIR_MORPH_DIRTY = "Dummy_head_obj001/MPM_MESH_hair_morph_dirty";

	public const string MESH_HAIR_DIRTY = "Dummy_head_obj/MPM_MESH_hair_dirty";

	public const string MESH_BEARD_MORPH_DIRTY = "MPM_MESH_beard_morph_dirty";

	public const string MESH_BEARD_DIRTY = "Dummy_head_obj/MPM_MESH_beard_dirty";

	public const float CAMERA_POPUP_ORTHOGRAPHC_SIZE = 0.88f;

	public const float CAMERA_POPUP_NEAR_CLIP_PLANE = 0.3f;

	public const float CAMERA_POPUP_FAR_CLIP_PLANE = 3f;

	public const float CAMERA_POPUP_ORTHOGRAPHC_SIZE_PORTRAIT = 0.45f;

	public const float CAMERA_POPUP_NEAR_CLIP_PLANE_PORTRAIT = 0.3f;

	public const float CAMERA_POPUP_FAR_CLIP_PLANE_PORTRAIT = 3f;

	public static readonly Vector3 CAMERA_POPUP_POSITION = new Vector3(0f, 0.6f, 2f);

	public static readonly Vector3 CAMERA_POPUP_ROTATION = new Vector3(0f, 180f, 0f);

	public static readonly Vector3 CAMERA_GAME_POSITION = new Vector3(0f, 1.799805f, -2f);

	public static readonly Vector3 CAMERA_GAME_ROTATION = new Vector3(34.47f, 0f, 0f);

	public static readonly Vector3 CAMERA_POPUP_POSITION_PORTRAIT = new Vector3(0f, 0.8f, 2f);

	public static readonly Vector3 CAMERA_PORTRAIT_POSITION = new Vector3(0f, 0.8603516f, 1f);

	public static readonly Vector3 CAMERA_PORTRAIT_ROTATION = new Vector3(0f, 180f, 0f);

	public const float CHARACTER_SPEED = 100f;

	/// <summary>
	/// The bored speed is 60, which is 60% of CHARACTER_SPEED.
	/// </summary>
	public const float CHARACTER_BORED_SPEED = 60f;

	public const float CHARACTER_ANGLE_SPEED = 400f;

	public const float CHARACTER_AROUND = 5f;

	public const float CHARACTER_CAMERA_GAME_ORTHO_SIZE = 2f;

	/// <summary>
	/// The game plane size 336 is 8 times CHARACTER_SHADOW_PLANE_SIZE (42).
	/// CHARACTER_PLANE_OFFSET_Y (67.2) is 336 × 0.2.
	/// </summary>
	public const float CHARACTER_GAME_PLANE_SIZE = 336f;

	public const float CHARACTER_SHADOW_PLANE_SIZE = 42f;

	public const float CHARACTER_PLANE_OFFSET_Y = 67.2f;

	public const float CHARACTER_ANIMATION_FADE = 0.1f;

	public const int CHARACTER_IN_HURRY_TILE_DISTANCE = 6;

	public static readonly Color SICK_SKIN_COLOR = new Color(0.7058824f, 0.74509805f, 0.47058824f, 1f);

	/// <summary>
	/// Six skin tones. SICK_SKIN_COLOR above is kept outside this array, so an index into it never
	/// yields the sick tone.
	/// </summary>
	public static readonly Color[] SKIN_COLOR = new Color[6]
	{
		new Color(0.92156863f, 0.7294118f, 0.53333336f, 1f),
		new Color(0.95686275f, 0.76862746f, 0.41960785f, 1f),
		new Color(0.77254903f, 0.5882353f, 0.36862746f, 1f),
		new Color(0.6392157f, 0.45490196f, 0.22745098f, 1f),
		new Color(0.7058824f, 0.43137255f, 0.27450982f, 1f),
		new Color(0.39215687f, 0.23529412f, 0.15686275f, 1f)
	};

	public static readonly Color[] EYES_COLOR = new Color[6]
	{
		new Color(0.32941177f, 0.32941177f, 0.32941177f, 1f),
		new Color(0.2509804f, 0.58431375f, 0.84313726f, 1f),
		new Color(0.5568628f, 0.25490198f, 0.11764706f, 1f),
		new Color(0.5921569f, 0.64705884f, 0.34117648f, 1f),
		new Color(0.5372549f, 0.6431373f, 0.6431373f, 1f),
		new Color(0.8039216f, 0.49411765f, 0.26666668f, 1f)
	};

	public static readonly Color[] HAIR_COLOR = new Color[12]
	{
		new Color(0.15686275f, 0.15686275f, 0.15686275f, 1f),
		new Color(0.3137255f, 0.3137255f, 0.3137255f, 1f),
		new Color(1f, 1f, 1f, 1f),
		new Color(1f, 0.9411765f, 0.47058824f, 1f),
		new Color(1f, 0.7058824f, 0f, 1f),
		new Color(1f, 0.47058824f, 0f, 1f),
		new Color(0.78431374f, 0.27450982f, 0.11764706f, 1f),
		new Color(0.7058824f, 0.47058824f, 0.11764706f, 1f),
		new Color(0.4509804f, 0.23529412f, 0.039215688f, 1f),
		new Color(0.27450982f, 0.15686275f, 0.11764706f, 1f),
		new Color(0.19607843f, 0.3137255f, 0.7058824f, 1f),
		new Color(0.6666667f, 0f, 0f, 1f)
	};

	/// <summary>
	/// Every value lies in 0–11, so each can index the twelve-entry HAIR_COLOR. For example,
	/// position 3 holds 8, and the values skip 3, 6, 7 and 9–11.
	/// </summary>
	public static readonly int[] HAIR_COLOR_MOBILE = new int[6] { 0, 1, 2, 8, 4, 5 };

	/// <summary>
	/// The three-argument Unity Color constructor sets alpha to 1. The three components are stored
	/// exactly as written.
	/// </summary>
	public static readonly Color OUTLINE_COLOR = new Color(57f, 26f, 4f);

	public const float OUTLINE_THICKNESS = 0.011f;

	public const float SELF_ILLUM = 0.6f;

	public static readonly Vector3 SELECTED_TRANSLATE = new Vector3(0f, 160f, 0f);

	public const string CAMERA_GAME_NAME = "CameraGame";

	public const string CAMERA_POPUP_NAME = "CameraPopup";

	public const string CAMERA_PORTRAIT_NAME = "CameraPortrait";

	public const int RENDER_TEXTURE_GAME_SIZE = 512;

	public const int RENDER_TEXTURE_GAME_DEPTH = 16;

	public const int RENDER_TEXTURE_POPUP_SIZE = 512;

	public const int RENDER_TEXTURE_POPUP_DEPTH = 16;

	public const int RENDER_TEXTURE_PORTRAIT_SIZE = 128;

	public const int RENDER_TEXTURE_PORTRAIT_DEPTH = 16;

	/// <summary>
	/// Skin, pants cloth and hair all use the property name _MainTex. Only the body cloth texture
	/// uses _SecondTex, so the slot a texture goes to depends on which of these constants the
	/// caller picks.
	/// </summary>
	public const string SHADER_CHARAC_TEXTURE_SKIN = "_MainTex";

	public const string SHADER_CHARAC_TEXTURE_CLOTH_NAME = "_SecondTex";

	public const string SHADER_CHARAC_PANTS_TEXTURE_CLOTH_NAME = "_MainTex";

	public const string SHADER_CHARAC_TEXTURE_HAIR = "_MainTex";

	public const string TEXTURE_CLOTH_NO_TEXTURE_NAME = "texture_mpm_no_text";

	public const string TEXTURE_BISOUX_HEAD_MPM = "texture_mpm_kiss";

	public const string TEXTURE_SKIN_KEY_WORD = "Skin";

	public const string TEXTURE_NO_TEX_CLOTH_NAME = "NoTexCloth";

	/// <summary>
	/// Suffix strings in EYES_COLOR_NAME_INDEX order. A new eye colour needs an entry here, in
	/// EYES_COLOR and in the enum, all at the same position.
	/// </summary>
	public static readonly string[] EYES_COLOR_NAME = new string[6] { "_black", "_blue", "_brown", "_green", "_grey", "_hazel" };

	/// <summary>
	/// Three labels matching SHAPE_TYPE order (SKINNY, FAT, STRONG). The next array has two
	/// entries, indexed 0 and 1.
	/// </summary>
	public static readonly string[] descriptionSHAPE_TYPE = new string[3] { "Maigre", "Gros", "Muscle" };

	public static readonly string[] descriptionSHAPE_Direction = new string[2] { "Moins", "Plus" };

	public const float MORPH_TEMPO = 1f;

	public const float MORPH_DURATION = 1.5f;

	public const float GRAB_MIN_LEVEL_ENERGY = 0f;

	public const string ANIM_MOVE_WALK = "perso_walk";

	public const string ANIM_MOVE_RUN = "perso_run";

	public const string ANIM_MOVE_SAD = "perso_walk_sad";

	public const string ANIM_MOVE_SULK = "perso_walk_sulk";

	public const string ANIM_MOVE_PROUD = "perso_walk_proud";

	public const string ANIM_IDLE_1 = "perso_idle01";

	public const string ANIM_IDLE_2 = "perso_idle02";

	public const string ANIM_IDLE_3 = "perso_idle03";

	public const string ANIM_IDLE_4 = "perso_idle04";

	public const string ANIM_IDLE_5 = "perso_idle05";

	public const string ANIM_IDLE_6 = "perso_idle06";

	public const string ANIM_IDLE_7 = "perso_idle07";

	/// <summary>
	/// Holds the same strings as ANIM_IDLE_1–3, ANIM_IDLE_5–7 and ANIM_NOSE, in that order.
	/// ANIM_IDLE_4 is not included.
	/// </summary>
	public static readonly string[] ANIM_IDLE_TAB = new string[7] { "perso_idle01", "perso_idle02", "perso_idle03", "perso_idle05", "perso_idle06", "perso_idle07", "perso_nose" };

	/// <summary>
	/// This is static readonly rather than const, so it cannot appear as a switch case label or an
	/// attribute argument. It holds the same text as the const ANIM_SICK.
	/// </summary>
	public static readonly string ANIM_IDLE_LOVE = "perso_in_love";

	public static readonly string ANIM_IDLE_SICK = "perso_sick";

	public const string ANIM_NOSE = "perso_nose";

	/// <summary>
	/// Holds the same clip name as ANIM_IDLE_1.
	/// </summary>
	public const string ANIM_SCREENSHOT = "perso_idle01";

	public const string ANIM_GRAB = "perso_catch_by_hand";

	public const string ANIM_GRAB_END = "perso_catch_by_hand_end";

	public const string ANIM_SIT = "perso_sit";

	public const string ANIM_SLEEP_CHAIR = "perso_sleep_chair";

	public const string ANIM_FOOT_SUCCESS = "perso_hit01";

	public const string ANIM_FOOT_FAIL = "perso_hit02";

	public const string ANIM_APPLAUSE = "perso_applause";

	public const string ANIM_HAPPY = "perso_happy";

	public const string ANIM_SICK = "perso_sick";

	public const string ANIM_ARMPITS = "perso_armpits";

	public const string ANIM_ASS = "perso_ass";

	public const string ANIM_BURNED = "perso_burned";

	public const string ANIM_DIRTY = "perso_dirty";

	public const string ANIM_BICYCLE = "perso_bicycle";

	public const string ANIM_JUMP_BED = "perso_jump_bed";

	public const string ANIM_PIANO = "perso_piano";

	public const string ANIM_FRIDGE = "perso_refrigerator";

	public const string ANIM_SIT_WATER = "perso_sit_water";

	public const string ANIM_STAND_WATER = "perso_stand_water";

	public const string ANIM_WASH_HANDS = "perso_wash_hands";

	public const string ANIM_TV = "perso_tv";

	public const string ANIM_LIGHT = "perso_light";

	public const string ANIM_CLEAN_BIG = "perso_cloth";

	public const string ANIM_BROOM = "perso_broom";

	public const string ANIM_BRUSH = "perso_brush";

	public const string ANIM_DRINK = "perso_drink";

	public const string ANIM_DUMBELL = "perso_dumbbell";

	public const string ANIM_FEATHER_DUSTER = "perso_feather_duster";

	public const string ANIM_MOP_HEADS = "perso_mop_heads";

	public const string ANIM_ANIM_REPAIR_HAMMER = "perso_repair_hammer";

	public const string ANIM_THROW_OBJECT = "perso_throw_object";

	/// <summary>
	/// Each of these four vectors has ±38.9 in x and ±19.5 in y. LEFT is RIGHT negated, and UP is
	/// DOWN negated.
	/// </summary>
	public static readonly Vector3 ROTATION_RIGHT = new Vector3(38.9f, 19.5f, 0f);

	public static readonly Vector3 ROTATION_DOWN = new Vector3(38.9f, -19.5f, 0f);

	public static readonly Vector3 ROTATION_LEFT = new Vector3(-38.9f, -19.5f, 0f);

	public static readonly Vector3 ROTATION_UP = new Vector3(-38.9f, 19.5f, 0f);

	/// <summary>
	/// Returns true only for the eight SKILL_ members. UNKNOWN, MONEY, XP, ENERGY, LOVE_POINTS,
	/// both MOOD_ members, and any int cast to TYPE_GAINS outside the enum all fall through and
	/// return false.
	/// </summary>
	public static bool IsSkillGain(TYPE_GAINS _type)
	{
		bool result = false;
		switch (_type)
		{
		case TYPE_GAINS.SKILL_INGENOUS:
		case TYPE_GAINS.SKILL_FASHION:
		case TYPE_GAINS.SKILL_COOK:
		case TYPE_GAINS.SKILL_CLEAN:
		case TYPE_GAINS.SKILL_NATURE:
		case TYPE_GAINS.SKILL_ART:
		case TYPE_GAINS.SKILL_SPORT:
		case TYPE_GAINS.SKILL_REPAIR:
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Maps MONEY, ENERGY and LOVE_POINTS to COINS, ENERGY and SO_IN_LOVE and returns true. Every
	/// other value, including XP, skills and moods, still assigns COINS, because C# requires an out
	/// parameter to be set on each path, and returns false. Callers must check the return value
	/// before using currencyType. For example, XP gives false with COINS, which must not be treated
	/// as a coin gain.
	/// </summary>
	public static bool ConvertTypeGain(TYPE_GAINS type, out Const.TYPE_CURRENCY currencyType)
	{
		switch (type)
		{
		case TYPE_GAINS.MONEY:
			currencyType = Const.TYPE_CURRENCY.COINS;
			return true;
		case TYPE_GAINS.ENERGY:
			currencyType = Const.TYPE_CURRENCY.ENERGY;
			return true;
		case TYPE_GAINS.LOVE_POINTS:
			currencyType = Const.TYPE_CURRENCY.SO_IN_LOVE;
			return true;
		default:
			currencyType = Const.TYPE_CURRENCY.COINS;
			return false;
		}
	}
}
