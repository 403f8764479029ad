using System;
using UnityEngine;

/// <summary>
/// Classe de comm avec le js
/// tout les methodes commencant à 'JS' sont appelé par jaccess et implemente également par essentialLibjs
/// sauf KERPOINT ce sont des setter avec callBack comme parametre appeler depuis la webpage
/// </summary>
public partial class JSCommunication : MonoBehaviour
{

    public const string JS_FACEBOOKAPI_RETURN = "JSFacebookFacebookApiReturn";
    
    bool m_mustRender;
    bool m_mustAskPause;
	bool m_oldFullscreenState = false;
	bool m_isRestoreFullScreen =false;
	public static bool m_isWindowGainFocus = false;
	public static bool m_disableHoneyTrack = false;

    private PackCreditsDescriptions m_waitingPack;

    /// <summary>
    /// The focus flag is static, so constructing any instance clears it for all of them.
    /// </summary>
    public JSCommunication()
    {
        m_mustRender = false;
        m_mustAskPause = false;
        m_oldFullscreenState = false;
        m_isWindowGainFocus = false;
        m_isRestoreFullScreen = false;
    }

    // Use this for initialization
    void Start()
    {
        
    }

    public void AskAuthenticate()
    {
        Log.Print("AskAuthenticate",Log.Layer.Web);
        // An empty string has no ';', so no account fields are set and only the authentication
        // request is posted.
        this.AuthenticateInformation(string.Empty);
    }

    public void Ready()
    {

    }

    public void onAuthenticationReady(string playerId,string language)
    {
        JSONOutStream json = new JSONOutStream();
        json.Content("id",playerId);
        json.Content("language",language);
        Application.ExternalCall("MPM.GameBridge.onAuthenticationReady",json.Serialize());
        
    }

    // ask web page to buy the current product
    public void BuyProduct(PackCreditsDescriptions desc)
    {
        Debug.Log("Product buy : " + desc.ToString());
        // on enregistre le pack a valider plus tard
        m_waitingPack = desc;


        // A pack counts as a love pack when nbLove is nonzero; otherwise nbCoins is used. Both are
        // parsed with int.Parse, which throws on non-numeric text.
        bool isLovePack = (int.Parse(m_waitingPack.nbLove) != 0);
        

        if (isLovePack)
        {
            int addLove = int.Parse(m_waitingPack.nbLove);
            // on envoie l'information au serveur pour forcer le love
            ActionLoggerManager.instance.AddAction(new GDForceLoveLog(Main.Instance.Player.LovePoints + addLove));

            // track hony tracks on diminuer si besoin
            HoneyTracksUtil.VirtualCurrencyPurchase(CharacterConstants.TYPE_GAINS.LOVE_POINTS, addLove
                                                    , m_waitingPack.code, (float)m_waitingPack.price, m_waitingPack.currency);

            // popup de fin de credit achat
            
            Main.Instance.openPopup_EARN_CURRENCY(addLove,
                                MelviFen.Unity.UTextManager.GetText("txt_buy_finish_title"),
                                Const.TYPE_CURRENCY.SO_IN_LOVE, false, false, null, null, null);

        }
        else
        {
            int addMoney = int.Parse(m_waitingPack.nbCoins);
            // on envoie l'information au serveur pour forcer le credit
            ActionLoggerManager.instance.AddAction(new GDForceCreditsLog(Main.Instance.Player.Money + addMoney));

            // track hony tracks on diminuer si besoin
            HoneyTracksUtil.VirtualCurrencyPurchase(CharacterConstants.TYPE_GAINS.MONEY, addMoney
     , m_waitingPack.code, (float)m_waitingPack.price, m_waitingPack.currency);

            // popup de fin de credit achat
            Main.Instance.openPopup_EARN_CURRENCY(addMoney,
                            MelviFen.Unity.UTextManager.GetText("txt_buy_finish_title"),
                            Const.TYPE_CURRENCY.COINS, false, false, null, null, null);

        }

        // Closes the purchase as a fake transaction with order id "0": the pending pack is cleared
        // without opening the wait popup.
        _JSFacebookBuyProductComplete("0", false, true);
    }

    // function call when requestCandy is finish
    void JSFacebookBuyProductComplete(string orderId)
    {
        Log.Print("JSFacebookBuyProductComplete", Log.Layer.Web);
        _JSFacebookBuyProductComplete(orderId, false, false);
    }

    void JSFacebookBuyProductPending(string orderId)
    {
        Log.Print("JSFacebookBuyProductPending", Log.Layer.Web);
        _JSFacebookBuyProductComplete(orderId, true, false);
    }

    /// <summary>
    /// Only one pack can be pending. Completion and pending both clear it, so a second callback for
    /// the same purchase is logged as an error.
    /// </summary>
    void _JSFacebookBuyProductComplete(string orderId, bool bPending, bool fakeTransaction)
    {
        if (m_waitingPack != null)
        {
            Log.Print("Order id buy : " + orderId, Log.Layer.Web);

            if (!fakeTransaction)
            {
                PopupManager.instance.OpenPopup("popup_wait_transaction", m_waitingPack, orderId);
            }

            // on vide mon pack
            m_waitingPack = null;
        }
        else
        {
            Log.Error("m_waiting pack is null for order id " + orderId, Log.Layer.Web);
        }
    }

    void JSFacebookBuyProductError(string jsonError)
    {
        Log.Error("JSFacebookBuyProductError", Log.Layer.Web);
    }

    void JSInviteFriend()
    {
        Log.Print("JSInviteFriend", Log.Layer.Web);

        FacebookUtilSDK.InviteAllFriends();
    }

    void JSSendGift()
    {
        Log.Print("JSSendGift", Log.Layer.Web);
    }

    void JSPromoCode()
    {
        Log.Print("JSPromoCode", Log.Layer.Web);
    }

    void JSFacebookPostOnWallComplete(int postId)
    {
        Log.Print("JSFacebookPostOnWallComplete", Log.Layer.Web);
        // param post id
    }

    void JSFacebookPostOnWallError()
    {
        Log.Error("JSFacebookPostOnWallError", Log.Layer.Web);
    }

    public void JSTrialpayTransactionDone()
    {
        WSRequestTransactionToConsume wsrequesttransactiontoconsume = new WSRequestTransactionToConsume(Main.Instance.ConsumeTransactions);
        wsrequesttransactiontoconsume.PostRequest();
    }

    public void JSOnGiveItem(string parameter)
    {
        if (parameter == null || parameter == string.Empty)
        {
            return;
        }
        // Expected format is "facebookId;itemId". Fewer than two fields are ignored, and a
        // non-numeric item id throws.
        string[] results = parameter.Split(';');
        if (results.Length <= 1)
        {
            return;
        }

        string facebookId = results[0];
        uint itemId = uint.Parse(results[1]);
        ElementModel elem = Main.Instance.Player.FindElemModelByItemId(itemId);
        if (elem != null)
        {
            // recherche la personne dans la liste d'amis
            int index = Main.Instance.Player.listFriend.FindIndex(obj => obj.plateformType == PlayerModel.PlateformFromType.FACEBOOK && obj.idPlateform == facebookId);
            // A friend not found among the Facebook friends means no gift is sent.
            if (index != -1)
            {
                PlayerModel receiver = Main.Instance.Player.listFriend[index];

                // envoie le cadeau au receveur
                // revoi le cadeau + un rejoindre l'application
                WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_FACEBOOK_OPENGRAPH, false, false, elem, null, receiver);
            }
        }
        else // liens vers une page web (freeGift)
        {
            // on ouvre la page ouvre une pop up d'achat
            Main.Instance.GoToShopItem(ItemModel.GetItemModel(itemId));
        }
    }

    public void JSConfigInformation(string parameter)
    {
        Log.Print("JSConfigInformation " + parameter, Log.Layer.Web);
        WSRequestConfiguration.SetServerConfig(parameter);
    }

    /// <summary>
    /// Fields are positional after ';': 0 player uri, 1 token, 2 language, 3 locale, 4 referral
    /// tracking. Missing trailing fields keep their previous values. Without any ';' nothing is
    /// set, even for a non-empty single field, but authentication is still requested.
    /// </summary>
    void AuthenticateInformation(string param)
    {
        Log.Print("AuthenticateInformation " + param, Log.Layer.Web);

        // split
        if (param.Contains(";"))
        {
            string[] datas = param.Split(';');

            // recup server key (0)
            if (datas.Length > 0)
            {
                AccountConfig.GAS_PLAYERURI = datas[0];
            }
            // recup gas token (1)
            if (datas.Length > 1)
            {
                AccountConfig.GAS_TOKEN = datas[1];
            }
            // recup langue (2)
            if (datas.Length > 2)
            {
                Debug.Log("***** AuthenticateInformation : " + datas[2]);
                Main.Instance.OnRetrieveWebCurLanguage(datas[2]);
            }
            // recup localization  (3)
            if (datas.Length > 3)
            {
                LocaleHelper.SetLocale(datas[3]);
            }

			// recup  CURRENT_FB_REFERRAL_TRACKING (4)
			if (datas.Length > 4)
			{
				Const.CURRENT_FB_REFERRAL_TRACKING = datas[4];
				Log.Print("CURRENT_FB_REFERRAL_TRACKING = '" + Const.CURRENT_FB_REFERRAL_TRACKING + "'");
			}
        }

        // demande la connexion au serveur
        WSRequestAuthentification wsrequestauthentification = new WSRequestAuthentification(WSRequestAuthentification.Method.FacebookCanvas);
        wsrequestauthentification.PostRequest();
    }

    void TimezoneInformation(string result)
    {
        Log.Print("Timezone receive : " + result, Log.Layer.Web);
        WSConst.TIMEZONE = result;
    }
}
