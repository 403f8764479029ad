/*
 * Static account settings (an account number, tokens, a player URI and two Facebook IDs) held as
 * public mutable fields that any code can read or overwrite.
 */
using System;

public class AccountConfig
{
	public static Int32 ACCOUNT_ID = 40;
	public static string GAS_TOKEN = "YOUR_GAS_TOKEN";
	
	//From token Facebook.GetAuthResponse().AccessToken
	public static string FACEBOOK_TOKEN = "YOUR_FACEBOOK_ACCESS_TOKEN";
	public static string GAS_PLAYERURI = "YOUR_GAS_PLAYER_URI";
	//Curent player
	public static string FB_ID = "YOUR_FACEBOOK_ID";
	//Player_changeUUID
    public static string FB_ID_RECEIVER = "YOUR_RECEIVER_FACEBOOK_ID";
}
