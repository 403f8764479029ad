/// <summary>
/// What the player chose to do with an item shown by an item popup (created, received, earned);
/// passed to CallBackItemUseMethod and CallBackItemUseResultMethod.
/// </summary>
public enum USEITEM
{
	OK,
	CANCEL,
	PUT_IN_SCENE,
	EAT,
	GIFT,
	SELL,
	TRASH,
	STORE_CAVE,
	STORE_FRIDGE,
	STORE_WARDROBE
}
