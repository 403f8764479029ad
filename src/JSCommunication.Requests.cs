/*
 * Handles Facebook app requests without reaching Facebook: SendFacebookRequest and
 * SendFacebookRequestTo turn the request's ExtraData into a response-shaped JSON string through
 * GenerateFakeJSON. They feed that string to the same callbacks a page answer would use.
 * JSFacebookSendRequestToCallback parses it, splits extraData on '|', and hands the raw response
 * and fields to FacebookUtilBase.OnAppRequestReturn. The language request is likewise answered
 * locally from Const.CURRENT_LANG.
 */
using System;
using UnityEngine;

public partial class JSCommunication : MonoBehaviour
{
    void JSFacebookSendRequestCallback(string response)
    {
        // An empty string, which GenerateFakeJSON returns for unhandled types, stops here before
        // any parsing.
        if (response == null || response == string.Empty)
        {
            return;
        }

        JSFacebookSendRequestToCallback(response);
    }

    public void SendFacebookRequest(FacebookRequest request)
    {
        Log.Print("Facebook request : " + request.RequestParam, Log.Layer.Web);
        string extraData = request.ExtraData;
        string json = GenerateFakeJSON(extraData);
        JSFacebookSendRequestCallback(json);
    }

    public void SendFacebookRequestTo(FacebookRequest request)
    {
        Log.Print("Facebook request to : " + request.RequestParamTo, Log.Layer.Web);
        string extraData = request.ExtraData;
        string json = GenerateFakeJSON(extraData);
        JSFacebookSendRequestToCallback(json);
    }

    public string GenerateFakeJSON(string extraData)
    {
        if (extraData == null)
        {
            Log.Warn("JSFacebookSendRequestCallback:no 'extraData' field in json");
            return string.Empty;
        }

        // extraData contient en premiere position l'id unique grâce au premier param %event_id
        string[] extraDatas = extraData.Split('|');

        if (extraDatas.Length == 0)
        {
            Log.Warn("JSFacebookSendRequestCallback: invalid 'extraData' type in json");
            return string.Empty;
        }

        // The first pipe-separated field picks the response template; it must be an integer or
        // int.Parse throws, and types other than InviteFriend and SendGift leave the result empty.
        Const.FacebookSendRequestType type = (Const.FacebookSendRequestType)int.Parse(extraDatas[0]);
        // simulation d'un appel facebook
        string fakeJson = string.Empty;
        switch (type)
        {
            case Const.FacebookSendRequestType.InviteFriend:
                {
                    fakeJson = "{\"requests\":[{\"id\":\"FACEBOOK_APP_ID_1439715669\",\"to\":\"100000000000001\"}],\"providerId\":\"facebook\",\"type\":\"apprequests\",\"extraData\":\"" + extraData + "\"}";
                    break;
                }
            case Const.FacebookSendRequestType.SendGift:
                {
                    // The recipient id is read from FacebookUtilBase.m_fakeGiftReceiverFriendfbId,
                    // and the full extraData is embedded unchanged so the callback can split it
                    // again.
                    fakeJson = "{\"requests\":[{\"id\":\"FACEBOOK_APP_ID_100000000000002\",\"to\":\"" + FacebookUtilBase.m_fakeGiftReceiverFriendfbId + "\"}],\"providerId\":\"facebook\",\"type\":\"app_install\",\"extraData\":\"" + extraData + "\"}";
                    break;
                }

        }

        return fakeJson;
    }

    void JSFacebookSendRequestToCallback(string response)
    {
        // Only the first character is checked, so any text starting with '{' goes on to the
        // parser; SendFacebookRequestTo reaches this warning when GenerateFakeJSON returns empty.
        if (response == null || response == string.Empty || response[0] != '{')
        {
            Log.Warn("JSFacebookSendRequestCallback: Invalid json");
            return;
        }

        // job direct
        Log.Print("JSFacebookSendRequestCallback: '" + response + "'", Log.Layer.Web);

        JSONInStream json = null;
        try
        {
            json = new JSONInStream(response);
        }
        catch (Exception) {
            return;
        }
        
        if (json == null)
        {
            return;
        }
        string extraData;
        json.Content("extraData", out extraData);
        if (extraData == null)
        {
            Log.Warn("JSFacebookSendRequestCallback:no 'extraData' field in json:" + response);
            return;
        }

        // extraData contient en premiere position l'id unique grâce au premier param %event_id
        string[] extraDatas = extraData.Split('|');

        if (extraDatas.Length == 0)
        {
            Log.Warn("JSFacebookSendRequestCallback: invalid 'extraData' type in json:" + response);
            return;
        }

        FacebookUtilBase.OnAppRequestReturn(response, extraDatas);
    }

    // ask web page to get the current language
    public void JSAskLanguage()
    {
        Log.Print("JSAskLanguage...", Log.Layer.Web);
        // CURRENT_LANG is cast to an index into languagesDiminutif, so the two must keep the same
        // order; the result goes straight to JSLanguage as if the page had answered.
        JSLanguage(Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
        
    }

    public void JSLanguage(string parameter)
    {
        Log.Print("...JSLanguage: " +parameter, Log.Layer.Web);
        Main.Instance.OnRetrieveWebCurLanguage(parameter);
    }
}
