/*
 * Sends JSON calls to the game server and the shop over one shared HttpClient, each request
 * starting only after the previous one ends, so they go out in the order the game makes them. A
 * coroutine on NetworkWrapper polls each reply once per frame and calls the handler on the game
 * loop. When the request itself fails, a popup can resend the same call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;

namespace HttpServiceJSONCall
{
    // Appels JSON au serveur de jeu et au shop ; la réponse est rendue au handler dans la boucle de jeu
    public class JSONService
    {
        private static readonly HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };

        // Pas de session_id / device_uid ajoutés (connexion, création...)
        public bool DisableSessionDevice = false;

        /// <summary>
        /// Starts already complete so the first request does not wait; each later Fetch waits on
        /// the one before it.
        /// </summary>
        private Task<string> m_lastCall = Task.FromResult(string.Empty);

        public void Call(string method, Action<ConnectionState, JSONNode> handler, params KeyValuePair<string, object>[] parameters)
        {
            // Game server calls are always POSTs with a JSON body.
            Send(NetworkWrapper.ServerAddress + method, false, !DisableSessionDevice, handler, parameters);
        }

        public void CallShop(string method, Action<ConnectionState, JSONNode> handler)
        {
            // Shop calls made here are GETs with no parameters beyond the session fields.
            CallShopAdress(method, true, !DisableSessionDevice, handler);
        }

        public void CallShopAdress(string method, bool get, bool sessionDevice, Action<ConnectionState, JSONNode> handler, params KeyValuePair<string, object>[] parameters)
        {
            Send(NetworkWrapper.ServerAddressShop + method, get, sessionDevice, handler, parameters);
        }

        private void Send(string url, bool get, bool sessionDevice, Action<ConnectionState, JSONNode> handler, KeyValuePair<string, object>[] parameters)
        {
            JSONClass fields = ToJSON(parameters);
            if (sessionDevice)
            {
                fields.Add("session_id", new JSONData(NetworkWrapper.Instance.SessionID));
                fields.Add("device_uid", new JSONData(SystemInfo.deviceUniqueIdentifier));
            }

            string body = null;
            // For a GET, each field goes into the query string, with "?" before the first and "&"
            // before the rest, and each value escaped; for example a=1 and b="x y" give
            // url?a=1&b=x%20y.
            if (get)
            {
                foreach (KeyValuePair<string, JSONNode> field in fields.ChildrenDict)
                {
                    url += (url.Contains("?") ? "&" : "?") + field.Key + "=" + Uri.EscapeDataString(field.Value.Value);
                }
            }
            else
            {
                body = fields.ToString();
            }

            Start(url, body, handler);
        }

        private void Start(string url, string body, Action<ConnectionState, JSONNode> handler)
        {
            HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            m_lastCall = Fetch(request, m_lastCall);
            // The retry closure calls Start again with the same url, body and handler, so it
            // builds a new request message; the old one is disposed once sent.
            NetworkWrapper.Instance.StartCoroutine(WaitAnswer(m_lastCall, handler, () => Start(url, body, handler)));
        }

        // Les appels partent l'un après l'autre, dans l'ordre où le jeu les fait
        private static async Task<string> Fetch(HttpRequestMessage request, Task previous)
        {
            // The empty continuation completes whether the previous call succeeded, failed or was
            // cancelled, so one failure does not fault the calls queued after it.
            await previous.ContinueWith(done => { });
            using (request)
            using (HttpResponseMessage response = await s_client.SendAsync(request))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }

        // Attend la réponse image par image, puis appelle le handler dans la boucle de jeu
        private IEnumerator WaitAnswer(Task<string> answer, Action<ConnectionState, JSONNode> handler, Action retry)
        {
            while (!answer.IsCompleted)
            {
                yield return null;
            }

            ConnectionState state = new ConnectionState();
            JSONNode node = null;
            // False when the task faulted or was cancelled, for instance after the 20-second
            // timeout.
            bool answered = answer.Status == TaskStatus.RanToCompletion;
            try
            {
                node = answered ? JSON.Parse(answer.Result) : null;
            }
            catch (FormatException)
            {
            }

            // An error is either a reply that does not parse or a JSON object whose "status" is
            // not 0; the handler is still called, with a null node when nothing parsed.
            if (node == null || (node is JSONClass && node["status"] != null && node["status"].AsInt != 0))
            {
                Logger.LogError("JSONService : " + (answered ? answer.Result : (answer.Exception != null ? answer.Exception.GetBaseException().Message : answer.Status.ToString())), LogLevel.Error, "NONE");
                state.Status = ConnectionStateStatus.Error;
            }

            if (handler != null)
            {
                handler(state, node);
            }

            // Only a failed request offers the retry popup, never a reply with an error status,
            // and the handler can turn it off by setting CancelRetry.
            if (!answered && !state.CancelRetry && NetworkWrapper.Instance.ConnectionTroublesPopupEnabled)
            {
                ConnectionTroubles.Show(retry);
            }
        }

        private static JSONClass ToJSON(KeyValuePair<string, object>[] parameters)
        {
            JSONClass fields = new JSONClass();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                fields.Add(parameter.Key, ToJSON(parameter.Value));
            }
            return fields;
        }

        /// <summary>
        /// A nested parameter array becomes a nested JSON object; any type not listed, such as long
        /// or double, is sent as its ToString text, and null as an empty string.
        /// </summary>
        private static JSONNode ToJSON(object value)
        {
            if (value is JSONNode)
                return (JSONNode)value;
            if (value is KeyValuePair<string, object>[])
                return ToJSON((KeyValuePair<string, object>[])value);
            if (value is int)
                return new JSONData((int)value);
            if (value is bool)
                return new JSONData((bool)value);
            if (value is float)
                return new JSONData((float)value);
            return new JSONData(value == null ? string.Empty : value.ToString());
        }
    }
}
