/*
 * Picks the app language from the device language: its index in Const.languagesSystem becomes the
 * language value. A missing entry (IndexOf gives -1) or an unsupported one falls back to EN before
 * the text manager is switched.
 */
using UnityEngine;
using System;
using MelviFen.Unity;

public class MobileLanguage
{
	public static void Init()
	{
		SystemLanguage nLanguage = Application.systemLanguage;

		Const.LANGUAGE nSupportedLanguage = (Const.LANGUAGE)Array.IndexOf(Const.languagesSystem, nLanguage);
		if ((nSupportedLanguage < 0) || !Const.languagesSupported[(int)nSupportedLanguage])
		{
			nSupportedLanguage = Const.LANGUAGE.EN;
		}

		Const.CURRENT_LANG = nSupportedLanguage;

		Log.Print("Mobile Language: " + Const.CURRENT_LANG, 8);
		UTextManager.SetLanguage(Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
	}
}
