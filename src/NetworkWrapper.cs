/*
 * Wraps every call the client makes to the game server and the shop server behind one lazily
 * created Unity object that survives scene loads. Most player and game requests go through the
 * private Service property, sending the current pseudo and hash, and many profile changes are
 * funnelled into UpdatePlayer as a "fields" list. Shop requests go out as GET queries carrying the
 * API key, and a purchase is built by CreateOrder, which remembers its item array so that
 * MobileValidateOrder can rebuild the order if the currency changes. The same object also tracks
 * the time of the last touch and opens an inactivity popup after SecondsBeforeDisconnection
 * seconds. Results come back through handler callbacks that take a connection state and a JSON
 * node.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class NetworkWrapper : MonoBehaviour
{
    /// <summary>
    /// Idle threshold in seconds (270 s, four and a half minutes) that LateUpdate and
    /// OnApplicationPause compare against the time since the last touch.
    /// </summary>
    public const int SecondsBeforeDisconnection = 270;
    /// <summary>
    /// Sent as "shop_key" by GetShopApiKey when it requests the shop API key.
    /// </summary>
    public const string Shop_Key = "TACTILEWARS_INGAME";
    /// <summary>
    /// Payment mode codes for each platform; GetShopApiKey sends the Android one.
    /// </summary>
    public const string IOS_PaymentMode = "Z4";
    public const string Android_PaymentMode = "Z1";
    // Adresse du serveur de jeu
    public static string ServerAddress { get { return ServerHost("https://game-api.example") + "/json/TactileWars/v1/"; } }
    // Adresse du serveur du shop et de l'api
    public static string ServerAddressShop { get { return ServerHost("https://game-api.example") + "/json/Store/v2/"; } }
    // Adresse d'interrogation de l'état de disponibilité du serveur
    public static string ServerMaintenanceCheckAddress { get { return ServerHost("http://status.example") + "/status/tactilewars.json"; } }
    // TACTILEWARS_SERVER (ex. http://127.0.0.1:5080) remplace l'hôte par défaut
    static string ServerHost(string defaultHost) { return Environment.GetEnvironmentVariable("TACTILEWARS_SERVER") ?? defaultHost; }
    public const string CurrentServerVersion = "";

    /// <summary>
    /// Singleton backing field, filled on first use of Instance and read by InstanceExists without
    /// creating anything.
    /// </summary>
    private static NetworkWrapper s_instance = null;
    /// <summary>
    /// Shop API key exposed through ApiKey; it stays empty until something assigns ApiKey, and
    /// GetApiKeyField puts it into every shop query.
    /// </summary>
    private string m_apiKey = string.Empty;
    /// <summary>
    /// Written by ConnectReceived from the server's "session_id" value after a successful connect.
    /// </summary>
    public int SessionID;
    public bool ConnectionTroublesPopupEnabled = true;
    /// <summary>
    /// Set to true by ConnectReceived on a successful connect; no code in this file sets it back to
    /// false.
    /// </summary>
    public bool Connected = false;

    /// <summary>
    /// Real time of the last touch, used for the inactivity timeout; Instance seeds it at creation
    /// so a new wrapper does not count as idle at once.
    /// </summary>
    private float m_timeLastInput = 0.0f;

    /// <summary>
    /// Created lazily by the Service property; LateUpdate does nothing while it is still null, so
    /// inactivity checks start only after the first server call.
    /// </summary>
    private HttpServiceJSONCall.JSONService m_service = null;
    /// <summary>
    /// Item array of the last CreateOrder, kept so MobileValidateOrder can rebuild the same order
    /// under another currency.
    /// </summary>
    private SimpleJSON.JSONArray m_nodeLastBuy = null;
    /// <summary>
    /// Caller's handler and receipt saved by MobileValidateOrder while an order is rebuilt, then
    /// used by OrderRetryHandler to validate the new order.
    /// </summary>
    private System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> m_mobileBuyHandler;
    private string m_lastReceipt;

    /// <summary>
    /// Lets callers test for the singleton without the side effect of Instance creating it.
    /// </summary>
    public static bool InstanceExists
    {
        get
        {
            return s_instance != null;
        }
    }

    /// <summary>
    /// Creates the singleton on first access, so any caller may use it without setting it up first;
    /// later accesses return the same component.
    /// </summary>
    public static NetworkWrapper Instance
    {
        get
        {
            // Auto instantiation (c'est vrai que c'est le top... :-))
            if (s_instance == null)
            {
                // A new GameObject is made to host the component because the wrapper is a
                // MonoBehaviour and needs one to exist.
                GameObject wrapperObject = new GameObject("NetworkWrapper");

                // Est-ce que l'on est en mode offline ?
                if (OfflineVersion.IsOffline)
                {
                    // In offline mode the offline component is added instead; since s_instance is
                    // typed as NetworkWrapper, that component must derive from it.
                    s_instance = wrapperObject.AddComponent<NetworkWrapperOffline>();
                }
                else
                {
                    s_instance = wrapperObject.AddComponent<NetworkWrapper>();
                }

                // Starting the idle clock now means the 270-second countdown begins at creation,
                // not at time zero.
                s_instance.m_timeLastInput = Time.realtimeSinceStartup;
                // Keeps the wrapper, its service and its idle timer alive across scene loads.
                DontDestroyOnLoad(wrapperObject);
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool TestDataBases
    {
        get
        {
            return false;
        }
    }

    // Pre-création d'un joueur côté serveur. Lui assigne un ID, en a besoin pour démarrer une partie
    public virtual void PreCreatePlayer()
    {
        Service.Call("Player/Create", PlayerPreCreated, new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()));
    }

    /// <summary>
    /// Callback for PreCreatePlayer; it acts only on an OK status and ignores any other result.
    /// </summary>
    private void PlayerPreCreated(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
        {
            // Stores the server-assigned id and security hash before connecting, since
            // ConnectPlayer reads the id back through GameTools.
            GameTools.SetPlayerID(node["id"].AsInt);
            PlayerPrefs.SetString("Hash", node["security_hash"]);
            // An empty name selects the ConnectPlayer branch that sends the stored player id
            // alongside the hash.
            ConnectPlayer(string.Empty, GameTools.GetPlayerHash());

            // On s'occupe des boost de couleurs
            SimpleJSON.JSONArray colorArray = node["color_to_rise"] as SimpleJSON.JSONArray;
            // Passes the "color_to_rise" array on as-is; the "as" cast yields null when that node
            // is not an array.
            GameTools.SetBoostForColors(colorArray);
        }
    }

    // Parachever la création du compte en choissisant un nom
    public virtual void FinalizeAccount(string username, int colorID, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Negative colour ids are clamped to 0, so -1 is sent as colour 0.
        if (colorID < 0)
        {
            colorID = 0;
        }

        string os, device;
        GetDeviceInformations(out device, out os);

        // Clearing the current player also pauses the inactivity checks, which require
        // GameTools.Player to be non-null.
        GameTools.Player = null;
        // DisableSessionDevice is raised only around this Call and lowered right after it, so
        // later calls go back to the default.
        Service.DisableSessionDevice = true;
        Service.Call("Player/FinalizeAccount", handler,
                           new KeyValuePair<string, object>("id", GameTools.GetPlayerID()),
                           new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                           new KeyValuePair<string, object>("final_name", username),
                           new KeyValuePair<string, object>("final_color", colorID));
        Service.DisableSessionDevice = false;

        // Stores the level setting for the rating popup under "ratePopupLevel" in PlayerPrefs.
        PlayerPrefs.SetString("ratePopupLevel", "6");

        // Tracks an analytics event each time account finalization is requested, before the server
        // has answered.
        com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN");
        com.adjust.sdk.Adjust.trackEvent(adjustEvent);
    }

    // Créer un joueur sur le serveur avec son pseudo et sa couleur de cercle
    internal virtual void OldCreateAccount(string username, int colorID, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Same clamp as FinalizeAccount: negative colour ids become 0.
        if (colorID < 0)
        {
            colorID = 0;
        }

        string os, device;
        GetDeviceInformations(out device, out os);

        // As in FinalizeAccount, the current player is cleared and the session-device flag is
        // raised only around the Player/Create call.
        GameTools.Player = null;
        Service.DisableSessionDevice = true;
        Service.Call("Player/Create", handler,
                           new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                           new KeyValuePair<string, object>("name", username),
                           new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()),
                           new KeyValuePair<string, object>("color", colorID));
        Service.DisableSessionDevice = false;
    }

    /// <summary>
    /// Returns Unity's device unique identifier.
    /// </summary>
    private string GetSystemID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    // Connecter un joueur sur le serveur de jeu, ou le synchroniser s'il c'est déjà fait
    // Cela vérifie aussi le changement de version du shop
    public virtual void ConnectPlayer(string playerName, string hash)
    {
        string os, device;
        // Taken from the push module when it has a token, otherwise from the stored copy; see
        // GetPushToken.
        String pushToken = GetPushToken();

        GetDeviceInformations(out os, out device);

        // The flag stays raised across whichever of the two Player/Connect calls runs, then is
        // lowered again.
        Service.DisableSessionDevice = true;
        // With an empty or null name the request also carries the stored player id, the path
        // PlayerPreCreated takes; with a name it identifies the player by name and hash only.
        if (string.IsNullOrEmpty(playerName))
            Service.Call("Player/Connect", ConnectReceived,
                         new KeyValuePair<string, object>("name", playerName),
                         new KeyValuePair<string, object>("id", GameTools.GetPlayerID()),
                         new KeyValuePair<string, object>("hash", hash),
                         new KeyValuePair<string, object>("device", device),
                         new KeyValuePair<string, object>("os", os),
                         new KeyValuePair<string, object>("push_token", pushToken),
                         new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));
        else
            Service.Call("Player/Connect", ConnectReceived,
             new KeyValuePair<string, object>("name", playerName),
             new KeyValuePair<string, object>("hash", hash),
             new KeyValuePair<string, object>("device", device),
             new KeyValuePair<string, object>("os", os),
             new KeyValuePair<string, object>("push_token", pushToken),
             new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));
        Service.DisableSessionDevice = false;
    }

    /// <summary>
    /// Does nothing until both a pseudo and a hash are stored, so a token received before the
    /// account exists is not sent here.
    /// </summary>
    public virtual void SendPushToken(string pushToken)
    {
        string name = GameTools.GetPlayerPseudo();
        string hash = GameTools.GetPlayerHash();

        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(hash))
        {
            return;
        }

        string os, device;
        GetDeviceInformations(out os, out device);
        Service.DisableSessionDevice = true;
        // The reply goes to ConnectReceived, so a successful answer also updates the session id,
        // news, paid flag and Connected.
        Service.Call("Player/SetPushToken", ConnectReceived,
                         new KeyValuePair<string, object>("name", name),
                         new KeyValuePair<string, object>("hash", hash),
                         new KeyValuePair<string, object>("device", device),
                         new KeyValuePair<string, object>("os", os),
                         new KeyValuePair<string, object>("push_token", pushToken),
                         new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));
        Service.DisableSessionDevice = false;
    }

    /// <summary>
    /// Handles the reply to Player/Connect and Player/SetPushToken, applying it only when the
    /// status is OK.
    /// </summary>
    private void ConnectReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
        {
            // The server's "shop_version" is stored on the image cache as its server version.
            ImageCache.ServerVersion = jsonNode["shop_version"].AsInt;

            // Written through Instance, which returns this same singleton component.
            Instance.SessionID = jsonNode["session_id"].AsInt;

            SimpleJSON.JSONNode tempNode = jsonNode["last_news"];
            // Each child of "last_news" becomes one news entry built from its "content" and
            // "title" values.
            if (tempNode != null)
            {
                foreach (SimpleJSON.JSONNode news in tempNode.Childs)
                {
                    NewsPopup.SetNews(new Newsinformations() { Content = news["content"], Title = news["title"] });
                }
            }

            SimpleJSON.JSONNode lastOrder = jsonNode["last_order"];

            // Any "last_order" node marks the player as having paid; nothing here ever sets
            // HasPaid back to false.
            if (lastOrder != null)
            {
                GameTools.HasPaid = true;
            }

            Connected = true;
        }
    }

    public virtual void Ping(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
       
    }

    /// <summary>
    /// Prefers the token held by PushCommonFile; when that is empty, falls back to the "push_token"
    /// PlayerPrefs entry, which Unity returns as an empty string if it was never saved.
    /// </summary>
    private string GetPushToken()
    {
        string pushToken = string.Empty;

        if (string.IsNullOrEmpty(PushCommonFile.PushToken))
        {
            pushToken = PlayerPrefs.GetString("push_token");
        }
        else
        {
            pushToken = PushCommonFile.PushToken;
        }

        return pushToken;
    }

    /// <summary>
    /// Classes the device by the physical height of the screen, and always reports the OS as
    /// ANDROID.
    /// </summary>
    private void GetDeviceInformations(out string os, out string device)
    {
        // Pixels divided by dots per inch gives inches: 1080 px at 440 dpi is about 2.45 in, so
        // MOBILE; 2048 px at 264 dpi is about 7.8 in, so TABLET.
        float smallestHeight = Screen.height / Screen.dpi;

        // When Unity reports a dpi of 0, the float division gives infinity and the device is
        // classed as TABLET.
        if (smallestHeight < 3.1f)
        {
            device = "MOBILE";
        }
        else
        {
            device = "TABLET";
        }

        os = "ANDROID";

        os = "ANDROID";
    }

    public virtual void UpdateDailyQuest(string id, int variableCount, int state, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Sent with the current player's pseudo and hash; the quest id, counter and state go as
        // given.
        Service.Call("Player/UpdateDailyQuest", handler,
                              new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
                              new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                              new KeyValuePair<string, object>("id", id),
                              new KeyValuePair<string, object>("variable_count", variableCount),
                              new KeyValuePair<string, object>("state", state));
    }

    // Demander une confirmation de compte liée Facebook
    public virtual void GetFacebookLinkedAccount(string accessToken, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/GetFacebookLinkedAccount", handler,
                              new KeyValuePair<string, object>("access_token", accessToken));
    }

    // Demander une confirmation de compte liée Google Play Games
    public virtual void GetGPGLinkedAccount(string idToken, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/GetGPGLinkedAccount", handler,
                              new KeyValuePair<string, object>("id_token", idToken));
    }

    // Synchro d'un compte depuis un client secondaire
    public virtual void PullPlayer(string playerName, string hash, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/Pull", handler,
                             new KeyValuePair<string, object>("name", playerName),
                             new KeyValuePair<string, object>("hash", hash));
    }

    // Tentative d'obtention d'une clé (offerte toutes les X victoires)
    public virtual void TryToWinKey(string playerName, string hash, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/TryToWinKey", handler,
                             new KeyValuePair<string, object>("name", playerName),
                             new KeyValuePair<string, object>("hash", hash));
    }

    public virtual void GetGiftCode(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, string playerName, string hash)
    {
        Service.Call("Player/GetGiftCode", handler,
                             new KeyValuePair<string, object>("name", playerName),
                             new KeyValuePair<string, object>("hash", hash));
    }

    // Récupérer les détails d'un joueur pour affichage
    public virtual void GetPlayer(string playerName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // The player to look up is sent as "player_to_get" with an empty "name", so the lookup
        // does not use the current player's identity.
        Service.DisableSessionDevice = true;
        Service.Call("Player/Get", handler, new KeyValuePair<string, object>("name", string.Empty), new KeyValuePair<string, object>("player_to_get", playerName));
        Service.DisableSessionDevice = false;
    }

    // Récupérer le hash d'un joueur pour affichage
    public virtual void GetHash(string playerName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.DisableSessionDevice = true;
        Service.Call("Debug/GetHash", handler, new KeyValuePair<string, object>("name", playerName));
        Service.DisableSessionDevice = false;
    }

    // Mettre à jour les extensions de la zone de jeu (map) possédées par le joueur
    public virtual void UpdatePlayerMap(string extensions, SimpleJSON.JSONNode levelDescription, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        // Sends the unlocked extensions and the level description together in one Player/Update
        // request.
        UpdatePlayer(handler, new KeyValuePair<string, object>("map_unlocked", extensions), new KeyValuePair<string, object>("map_informations", levelDescription));
    }

    public virtual void UpdatePlayerMapUnlocked(string extensions, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        UpdatePlayer(handler, new KeyValuePair<string, object>("map_unlocked", extensions));
    }

    public virtual void UpdatePlayerXP(int level, int xp, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        UpdatePlayer(handler, new KeyValuePair<string, object>("level", level), new KeyValuePair<string, object>("xp", xp));
    }

    public virtual void GetMyPieces(int territoryID, int circleIndex)
    {
        // A null handler means the server's reply is not used by any caller; the same holds for
        // every Service.Call in this file passed null.
        Service.Call("Player/GetPieces", null,
                new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                new KeyValuePair<string, object>("territory_id", territoryID), new KeyValuePair<string, object>("circle_index", circleIndex));
    }

    public virtual void PillagePieces(int defenderID, int territoryID, int circleIndex)
    {
        Service.Call("Player/PillagePieces", null,
                new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                new KeyValuePair<string, object>("defender", defenderID), new KeyValuePair<string, object>("territory_id", territoryID), new KeyValuePair<string, object>("circle_index", circleIndex));
    }

    internal virtual void GetCard(int tileIndex)
    {
        Service.Call("Player/GetCard", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("slot", tileIndex));
    }

    internal virtual void GetColorWarState(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Game/GetColorWarState", handler, new KeyValuePair<string, object>("player_id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    internal virtual void GetColorWarAward(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Game/TakeAward", handler, new KeyValuePair<string, object>("player_id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    /// <summary>
    /// The "upgrade" parameter is added to the request only when it differs from the default "0".
    /// </summary>
    public void UnlockItem(string str, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, string upgrade = "0")
    {
        if (upgrade == "0")
        {
            Service.Call("Player/UnlockItem", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", str));
        }
        else
        {
            Service.Call("Player/UnlockItem", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", str), new KeyValuePair<string, object>("upgrade", upgrade));
        }
    }

    internal virtual void GetCardBoss(int index)
    {
        Service.Call("Player/GetCardBoss", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("slot", index));
    }

    public virtual void ActivateBoss()
    {
        Service.Call("Player/ActivateBoss", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    public virtual void TryBoss()
    {
        Service.Call("Player/TryBossOfTheDay", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    /// <summary>
    /// Same endpoint as TryBoss, with "victory" set to 1 and a handler for the reply.
    /// </summary>
    public virtual void BossVictory(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/TryBossOfTheDay", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("victory", 1));
    }


    public virtual void BossFightVictory(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int defenderId)
    {
        Service.Call("Player/BeatBoss", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("defender", defenderId));
    }

    internal virtual void CollectCard(string itemId, int cardId)
    {
        Service.Call("Player/CollectCard", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", itemId),   new KeyValuePair<string, object>("card_id", cardId));
    }

    // Mettre à jour le nombre de pièces de monnaie du joueur
    public virtual void UpdatePlayerMoney(int money, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        UpdatePlayer(handler, new KeyValuePair<string, object>("money", money));
    }

    public virtual void UpdateBoss(SimpleJSON.JSONNode bossdefinition, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        Service.Call("Player/UpdateBoss", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("definition", bossdefinition));
    }

    public virtual void UpdatePlayerColor(string playerName, int colorId, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Clamps negative colour ids to 0; playerName is not sent, since UpdatePlayer always uses
        // the current pseudo and hash.
        if (colorId < 0)
        {
            colorId = 0;
        }

        UpdatePlayer(handler, new KeyValuePair<string, object>("color", colorId));
    }

    public virtual void UpdatePlayerInventory(SimpleJSON.JSONNode inventory, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        UpdatePlayer(handler, new KeyValuePair<string, object>("items", inventory));
    }

    // Send several event to server
    public virtual void SendEvent(List<KeyValuePair<string, object>> parameters)
    {
        // Appends id and hash to the caller's own list, so passing the same list twice sends these
        // keys twice.
        parameters.Add(new KeyValuePair<string, object>("id", GameTools.GetPlayerID()));
        parameters.Add(new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));

        Service.Call("Player/SendEvent", null, parameters.ToArray());
    }

    public virtual void SendEvents(List<KeyValuePair<string, object>> parameters)
    {
        // Same as SendEvent, including adding to the caller's list, but sent to Player/SendEvents.
        parameters.Add(new KeyValuePair<string, object>("id", GameTools.GetPlayerID()));
        parameters.Add(new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));

        Service.Call("Player/SendEvents", null, parameters.ToArray());
    }

    // Mettre à jour le fichier décrivant les compétences acquises par le joueur
    public virtual void UpdatePlayerTechtree(SimpleJSON.JSONNode techtree, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        UpdatePlayer(handler, new KeyValuePair<string, object>("techtree", techtree));
    }

    // Mettre à jour la table des succès d'un joueur
    public virtual void ModifySuccess(SimpleJSON.JSONArray succesArray, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        Service.Call("Player/ModifyAchievement", handler, new KeyValuePair<string, object>("success", succesArray), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    public virtual void SetUnlockedTerritories(string territories)
    {
        UpdatePlayer(null, new KeyValuePair<string, object>("map_unlocked", territories));
    }

    // Mettre à jour un objet balisé pour un joueur (exemple : joueur.table[table] = data)
    public virtual void SetPlayerData(string playerName, string hash, string key, object datas, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        Service.Call("Player/SetData", handler, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash), new KeyValuePair<string, object>("key", key), new KeyValuePair<string, object>("value", datas));
    }

    // Utilisation d'une clé pour ouvrir une extension
    public virtual void UseKey(string playerName, string hash, int score, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        Service.Call("Player/UseKey", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("score", score));
    }
    
    public void SetSkin(int skinID)
    {
        // Uses the name of the current GameTools.Player object rather than the stored pseudo, so
        // it needs a player to be loaded.
        Service.Call("Player/SetSkin", null, new KeyValuePair<string, object>("name", GameTools.Player.Name), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("skin_id", skinID));
    }
    
    // Sauvegarde les décorations du joueur
    public virtual void UpdatePlayerCollection(SimpleJSON.JSONNode collection)
    {
        UpdatePlayer(null, new KeyValuePair<string, object>("collection", collection));
    }

    public virtual void UpdatePlayerHiddenCollection(SimpleJSON.JSONNode hiddenCollection)
    {
        UpdatePlayer(null, new KeyValuePair<string, object>("hidden_collection", hiddenCollection));
    }

    // Mettre à jour un objet balisé pour un joueur (exemple : joueur.table[table] = data)
    public virtual void UpdatePlayer(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, params KeyValuePair<string, object>[] keyValues)
    {
        // Central update path: every key/value pair given is nested under "fields", next to the
        // current player's pseudo and hash, in one Player/Update call.
        Service.Call("Player/Update", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("fields", keyValues));
    }

    // Mettre à jour l'étape du tutorial pour l'utilisateur
    public virtual void SetTutorialStep(string playerName, string hash, int key)
    {
        // Sent through UpdatePlayer, so the current pseudo and hash are used and the playerName
        // and hash arguments are not.
        UpdatePlayer(null, new KeyValuePair<string, object>("tutorial_step", key));
    }

    //  About random players near player level
    public virtual void GetRandomPlayers(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int colorId)
    {
        Service.Call("Player/GetRandoms", handler, new KeyValuePair<string, object>("color", colorId), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    // Demander beaucoup de stats sur un joueur (utilisé pour les statistiques en jeu)
    public virtual void GetStats(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Game/GetStats", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
    }

    public virtual void GetTopsByLeague(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int leagueID, int limit)
    {
        Service.Call("Ladder/GetTopsByLeague", handler, new KeyValuePair<string, object>("league", leagueID), new KeyValuePair<string, object>("limit", limit));
    }

    public virtual void GetRanks(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int league, int pointCount = 10)
    {
        // The pointCount argument goes to the server under the "division" key.
        Service.Call("Ladder/GetRanks", handler, new KeyValuePair<string, object>("league", league), new KeyValuePair<string, object>("division", pointCount));
    }

    public virtual void GetFriendsRanking(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, List<SocialFriend> friendList)
    {
        // Returns at once for a null list, and the handler is never called.
        if (friendList == null)
        {
            return;
        }

        // Every friend becomes an object with "type" and "id"; an empty list still sends an empty
        // "external_ids" array.
        SimpleJSON.JSONArray jsonFriendList = new SimpleJSON.JSONArray();
        jsonFriendList.Name = "external_ids";

        for (int i = 0; i < friendList.Count; ++i)
        {
            SimpleJSON.JSONClass jsonCompte = new SimpleJSON.JSONClass();

            jsonCompte.Add("type", friendList[i].ExternalType);
            jsonCompte.Add("id", friendList[i].ExternalID);

            jsonFriendList.Add(jsonCompte);
        }

        Service.Call("Ladder/GetFriendsRanking", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
            new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
            new KeyValuePair<string, object>("external_ids", jsonFriendList));
    }

    public void InviteFriends(int count, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/InviteFriends", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("count", count));
    }

    // Ajouter un type d'id externe pour un joueur (lie un compte facebook à un compte de jeu)
    public virtual void SetFacebookID(string facebookID)
    {
        SetExternalID("FACEBOOK", facebookID);
    }

    public virtual void SetGameCenterID(string gameCenterID)
    {
        SetExternalID("GAMECENTER", gameCenterID);
    }

    public virtual void SetGooglePlayGamesID(string gpgID)
    {
        SetExternalID("GOOGLEPLAY", gpgID);
    }

    /// <summary>
    /// Shared by the three SetXxxID methods; the type string selects the external account kind on
    /// the server.
    /// </summary>
    private void SetExternalID(string type, string ID)
    {
        // Skips the call when no pseudo is stored yet or the external id is empty, so linking
        // waits until an account exists.
        if (string.IsNullOrEmpty(GameTools.GetPlayerPseudo()) || string.IsNullOrEmpty(ID))
        {
            return;
        }

        Service.Call("Player/RegisterExternal", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("external_type", type), new KeyValuePair<string, object>("external_id", ID));
    }

    // Supprimer un compte joueur : utile pour les comptes bugés
    public virtual void DeletePlayer(string playerName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Debug/Delete", handler, new KeyValuePair<string, object>("name", playerName));
    }

    public virtual void GetNewsGift(int newsID)
    {

    }

    // Démarrer le combat, avec les pions du joueur
    public virtual void StartAttack(int defender, int eloLostIfLeave, int areaID, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/StartAttack", handler, new KeyValuePair<string, object>("defender", defender),
                                                    new KeyValuePair<string, object>("elo_lost_if_leave", eloLostIfLeave),
                                                    new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
                                                    new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                                                    new KeyValuePair<string, object>("mercenary", MercenariesManager.MercenarySelected),
                                                    new KeyValuePair<string, object>("area_id", areaID));
    }

    // Sauvegarder les résultats d'une partie. Attention, met à jour l'elo ! Juste utile pour les stats
    public virtual void StoreGame(GameStoreDatas gameDatas, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        // Unpacks a GameStoreDatas into the detailed overload below.
        StoreGame(gameDatas.Win, gameDatas.AttackerID, gameDatas.DefenderID, gameDatas.Infos, gameDatas.Datas, gameDatas.Destructions, gameDatas.OffsetEloAttaquer, gameDatas.OffsetEloDefender, handler);
    }

    public virtual void StoreGame(bool win, int attackerID, int defenderID, SimpleJSON.JSONNode infos, SimpleJSON.JSONNode stats, string destructions, int offsetEloAttaquer, int offsetEloDefender, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        // The win flag is sent as 1 or 0, and "money_won" and "xp_won" are always sent as 0.
        Service.Call("Game/Store", handler,
                                 new KeyValuePair<string, object>("attacker", attackerID),
                                 new KeyValuePair<string, object>("defender", defenderID),
                                 new KeyValuePair<string, object>("informations", infos),
                                 new KeyValuePair<string, object>("stats", stats),
                                 new KeyValuePair<string, object>("destructions", destructions),
                                 new KeyValuePair<string, object>("victory_attacker", win ? 1 : 0),
                                 new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                                 new KeyValuePair<string, object>("elo_offset_attacker", offsetEloAttaquer),
                                 new KeyValuePair<string, object>("elo_offset_defender", offsetEloDefender),
                                 new KeyValuePair<string, object>("money_won", 0),
                                 new KeyValuePair<string, object>("xp_won", 0));
    }

    internal virtual void ActivateBoost(string boostID, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
    {
        Service.Call("Player/Activateboost", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
                                                    new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                                                    new KeyValuePair<string, object>("sItemId", boostID));
    }

    // Get user key
    public virtual void GetShopApiKey(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.DisableSessionDevice = true;
        // The payment mode is set to the Android code before the call is built.
        string payMode = "-none-";
        payMode = Android_PaymentMode;

        Service.Call("Player/CreateApiKey", handler,
                              new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
                              new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                              new KeyValuePair<string, object>("shop_key", Shop_Key),
                              new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()),
                              new KeyValuePair<string, object>("currency", UniBillManager.GetCurrency()),
                              new KeyValuePair<string, object>("payment_mode", payMode),
                              new KeyValuePair<string, object>("country", GameTools.GetCountry().ToUpper()),
                              new KeyValuePair<string, object>("partner_id", "YOUR_PARTNER_ID"));
        Service.DisableSessionDevice = false;
    }

    public virtual void GetShopCategoriesList(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        CallGetMethod("Shop/CategoriesList", handler);
    }

    public virtual void GetBoosterInCategory(int categoryName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Asks for page 1 with up to 150 articles; the category id and the API key are put
        // straight into the query string.
        string method = "Shop/ArticlesListByCategory?" + GetApiKeyField() + "&category_id=" + categoryName + "&page=" + 1 + "&size=" + 150;
        CallGetMethod(method, handler);
    }

    public virtual void GetArticleID(List<int> iList, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Each id adds its own "&ids=" pair: [3, 7] gives "&ids=3&ids=7", and an empty list gives
        // no ids at all.
        string idsQuery = string.Empty;
        foreach (int i in iList)
        {
            idsQuery += "&ids=" + i;
        }

        string method = "Shop/ArticlesListByIds?" + GetApiKeyField() + idsQuery;

        CallGetMethod(method, handler);
    }

    public virtual void GetBoosterInCategoryKey(string categoryName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Same pattern as GetBoosterInCategory, but selects by category key with a page size of
        // 350.
        string method = "Shop/ArticlesListByCategoryKey?" + GetApiKeyField() + "&key=" + categoryName + "&page=" + 1 + "&size=" + 350;
        CallGetMethod(method, handler);
    }

    /// <summary>
    /// Every shop GET request goes through here, so it goes to the shop service instead of the game
    /// service.
    /// </summary>
    private void CallGetMethod(string methodeName, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.CallShop(methodeName, handler);
    }

    /// <summary>
    /// Validates a store receipt. If the store reports a currency other than the stored one, the
    /// order is rebuilt in that currency first.
    /// </summary>
    public virtual void MobileValidateOrder(string receipt, int orderID, string currency, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Example: stored currency EUR and receipt currency USD gives true, and the order is
        // created again in USD before validation.
        bool changeCurrency = currency != UniBillManager.GetCurrency();

        if (changeCurrency)
        {
            // Receipt and handler are kept in fields because OrderRetryHandler has no other way to
            // receive them.
            m_lastReceipt = receipt;
            m_mobileBuyHandler = handler;

            // The currency is forced before the rebuild, so OrderRetryHandler later reads the new
            // one from UniBillManager.
            UniBillManager.ForceCurrency(currency);
            // Rebuilds from m_nodeLastBuy, so CreateOrder must have run earlier for the order
            // being validated.
            InternalBuy(m_nodeLastBuy, currency, OrderRetryHandler);
        }
        else
        {
            // Currency already matches, so the receipt is validated against the given order id
            // directly.
            InternalMobileValidateOrder(receipt, orderID, currency, handler);
        }
    }

    void InternalMobileValidateOrder(string receipt, int orderID, string currency, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Posts receipt, order id and currency to the shop validation endpoint, and the caller's
        // handler gets the result.
        Service.CallShopAdress("Shop/MobileValidateOrder", false, false, handler, new KeyValuePair<string, object>("receipt", receipt), new KeyValuePair<string, object>("order_id", orderID), new KeyValuePair<string, object>("currency", currency));
    }

    /// <summary>
    /// Receives the order rebuilt by MobileValidateOrder and validates the saved receipt against
    /// the new order id.
    /// </summary>
    void OrderRetryHandler(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        // On an error status it returns, and the saved handler is not called.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            return;
        }

        // The id of the newly created order replaces the one the caller passed to
        // MobileValidateOrder.
        int orderID = jsonNode["order_id"].AsInt;

        InternalMobileValidateOrder(m_lastReceipt, orderID, UniBillManager.GetCurrency(), m_mobileBuyHandler);
    }

    // Créer une commande pour acheter un article de la boutique
    public virtual void CreateOrder(SimpleJSON.JSONArray datas, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // Saved before the request so that a later currency change in MobileValidateOrder can
        // replay this same order.
        m_nodeLastBuy = datas;

        string currency = string.Empty;

        // No currency is added when UniBillManager has none, which leaves the choice to the
        // server.
        if (UniBillManager.HasCurrency())
        {
            currency = UniBillManager.GetCurrency();
        }

        InternalBuy(datas, currency, handler);
    }

    void InternalBuy(SimpleJSON.JSONArray datas, string currency, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // The JSON array is turned into text and placed directly in the "data" query parameter.
        string method = "Shop/Buy?data=" + datas.ToString();

        // The currency parameter is added only when non-empty; CreateOrder passes empty when no
        // currency is known.
        if (!string.IsNullOrEmpty(currency))
        {
            method += "&currency=" + currency;
        }

        CallGetMethod(method, handler);
    }

    /// <summary>
    /// Each id becomes its own entry with quantity 1, so an id listed twice gives two entries, not
    /// one of quantity 2.
    /// </summary>
    public virtual void Buy(List<int> items, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        SimpleJSON.JSONArray data = new SimpleJSON.JSONArray();

        foreach (int i in items)
        {
            SimpleJSON.JSONClass jsonItem = new SimpleJSON.JSONClass();

            jsonItem.Add("id", new SimpleJSON.JSONData(i));
            jsonItem.Add("quantity", new SimpleJSON.JSONData(1));

            // Each entry is added under the key "item" on the array.
            data.Add("item", jsonItem);
        }

        CreateOrder(data, handler);
    }

    public virtual void GetOrderRewards(int orderID, System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        Service.Call("Player/GetOrderRewards", handler,
                              new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()),
                              new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
                              new KeyValuePair<string, object>("order_id", orderID));
    }

    /// <summary>
    /// Gives "APIKEY=" followed by the current key, the prefix every shop query here starts with.
    /// </summary>
    private string GetApiKeyField()
    {
        return "APIKEY=" + ApiKey;
    }

    /// <summary>
    /// Runs every frame once the service exists: a touch resets the idle clock, and going past the
    /// threshold opens the inactivity popup.
    /// </summary>
    private void LateUpdate()
    {
        if (m_service == null)
        {
            return;
        }

        // Any real touch counts as activity; the InputsManager null check lets this run before
        // that manager exists.
        if (InputsManager.Instance != null && InputsManager.Instance.GetRealTouchCount() > 0)
        {
            m_timeLastInput = Time.realtimeSinceStartup;
        }

        // Needs a loaded player and touch input enabled; with 300 s since the last touch the check
        // passes because 300 > 270.
        if (GameTools.Player != null && Time.realtimeSinceStartup - m_timeLastInput > SecondsBeforeDisconnection && !UICamera.DisableTouch)
        {
            ShowInactivity();
        }
    }

    /// <summary>
    /// On resume (pause is false) it runs the same idle check as LateUpdate.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause && GameTools.Player != null && Time.realtimeSinceStartup - m_timeLastInput > SecondsBeforeDisconnection && !UICamera.DisableTouch)
        {
            ShowInactivity();
        }
    }

    /// <summary>
    /// Does nothing in offline mode, and opens at most one popup, not while the connection-troubles
    /// popup is up.
    /// </summary>
    void ShowInactivity()
    {
        if (OfflineVersion.IsOffline)
        {
            return;
        }

        if (DisconnectionInactivity.Instance == null && ConnectionTroubles.Instance == null)
        {
            AudioController.Play("Gui_Warning_Opening");
            // The popup is instantiated at a fixed off-centre position.
            GameObject inactivityPopup = GameObjectExtension.Instantiate("DisconnectionInactivity", new Vector3(-5000, 5000, 0), Quaternion.identity);
            // Takes the seconds already past the threshold off the popup's countdown: at 300 s
            // idle the countdown is shortened by 300 - 270 = 30 seconds.
            inactivityPopup.GetComponent<DisconnectionInactivity>().TimeBeforeSplash -= (int)(Time.realtimeSinceStartup - m_timeLastInput - SecondsBeforeDisconnection);
        }
    }

    /// <summary>
    /// Runs as a coroutine on this component, so the wrapper object must be active for it to start.
    /// </summary>
    public void CheckServerStatus(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        StartCoroutine(CheckServerStatusCoroutine(handler));
    }

    /// <summary>
    /// Downloads the status JSON and calls the handler once, whether the request fails or succeeds.
    /// </summary>
    public IEnumerator CheckServerStatusCoroutine(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        // The using block disposes the request once the handler has returned.
        using (WWW www = new WWW(ServerMaintenanceCheckAddress))
        {
            yield return www;

            HttpServiceJSONCall.ConnectionState state = new HttpServiceJSONCall.ConnectionState();
            SimpleJSON.JSONNode result = null;
            // On a request error the error is logged and the handler gets an Error state with a
            // null node.
            if (www.error != null)
            {
                Logger.LogError(www.error, LogLevel.Error, "NONE");
                state.Status = HttpServiceJSONCall.ConnectionStateStatus.Error;
            }
            else
            {
                state.Status = HttpServiceJSONCall.ConnectionStateStatus.OK;
                result = SimpleJSON.JSON.Parse(www.text);
            }
            // On success the node is the parsed response text with an OK state.
            handler(state, result);
        }
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public static bool GetEncryption()
    {
        bool needEncryption = true;

        return needEncryption;
    }

    /// <summary>
    /// Pads values below 10 with one leading zero: 7 becomes "07", 12 stays "12".
    /// </summary>
    public static string GetstringFromNumber(int number)
    {
        if (number < 10)
            return "0" + number;
        else
            return number.ToString();
    }

    /// <summary>
    /// Plain accessor for m_apiKey, which GetApiKeyField reads for every shop query.
    /// </summary>
    public string ApiKey
    {
        set
        {
            m_apiKey = value;
        }

        get
        {
            return m_apiKey;
        }
    }

    /// <summary>
    /// Turns one character into a number: decimal digits give their value, and any other character
    /// is counted from 'a' as 10.
    /// </summary>
    public static int GetNumberFromChar(char c)
    {
        int digitValue;

        if (!int.TryParse(c.ToString(), out digitValue))
        {
            // For a non-digit the offset from 'a' is used: 'a' gives 10 and 'f' gives 15.
            digitValue = c - 'a' + 10;
        }

        return digitValue;
    }

    /// <summary>
    /// Appends the number followed by a space, so calls with 3 then 5 make "3 5 ".
    /// </summary>
    public static void AddNumberToString(ref string str, int number)
    {
        // Numbers of 10 or more are logged as an error but still appended in full.
        if (number >= 10)
        {
            Logger.LogError("error can't store number > 9", LogLevel.Error, "NONE");
        }

        str += number.ToString();
        str += " ";
    }

    /// <summary>
    /// Creates the JSON service on first use and reuses it afterwards; creating it also switches on
    /// the inactivity checks in LateUpdate.
    /// </summary>
    private HttpServiceJSONCall.JSONService Service
    {
        get
        {
            if (m_service == null)
            {
                m_service = new HttpServiceJSONCall.JSONService();
            }

            return m_service;
        }
    }
}
