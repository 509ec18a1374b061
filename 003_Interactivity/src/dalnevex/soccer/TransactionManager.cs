using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZendaTro;
using dortelor.tech.ui;

namespace dalnevex.soccer
{
    /// <summary>
    /// Sends the transforms that the TransformManager has recorded to the server, one transaction
    /// at a time, through SkyApiSports.SubmitTransaction, and shows the server errors. A send asked
    /// for while another transaction is on its way is made again once that one is answered.
    /// </summary>
    public class TransactionManager
    {
        private bool _sendDisabled = false;
        private bool _errorBoxShown = false;
        private readonly List<KeyValuePair<string, Action<int, bool, string>>> _waitingSends = new List<KeyValuePair<string, Action<int, bool, string>>>();
        private TransformManager _transformManager;

        /// <summary>
        /// Called once tuning is loaded, before the first transform; sending is allowed again.
        /// </summary>
        public void Init()
        {
            _sendDisabled = false;
        }

        /// <summary>
        /// Readies the manager for the next session: sending allowed, no error box counted as shown,
        /// no sends waiting.
        /// </summary>
        public void Reset()
        {
            _sendDisabled = false;
            _errorBoxShown = false;
            _waitingSends.Clear();
        }

        /// <summary>
        /// Stops all sends, e.g. when the player goes on without the server after a boot error.
        /// </summary>
        public void DisableSend()
        {
            _sendDisabled = true;
        }

        /// <summary>
        /// The callback gets the server's Error, Valid and TransactionID. With nothing to send it
        /// gets (0, true, "") at once; with sending disabled (1, false, "").
        /// </summary>
        public void SendToServer(TransformManager transformManager, string postReason, Action<int, bool, string> scriptCallback)
        {
            if (transformManager == null)
            {
                return;
            }
            _transformManager = transformManager;

            if (_sendDisabled)
            {
                Debug.Log("TransactionManager: sending is disabled, " + postReason + " not sent", "transaction");
                if (scriptCallback != null)
                {
                    scriptCallback(1, false, string.Empty);
                }
                return;
            }

            TransformManager.SendResult result = transformManager.SendTransaction((TransactionData data, Action<JObject> onResponse) =>
            {
                CoroutineManager.StartCoroutine(SkyApiSports.SubmitTransaction(postReason, data, (JObject response) =>
                {
                    onResponse(response);
                    if (scriptCallback != null)
                    {
                        scriptCallback((int)response.get("Error", 0L), response.get("Valid", false), response.get("TransactionID", string.Empty));
                    }
                    SendWaiting();
                }, 0));
            });

            switch (result)
            {
                case TransformManager.SendResult.Error_NoTransforms:
                    if (scriptCallback != null)
                    {
                        scriptCallback(0, true, string.Empty);
                    }
                    break;
                case TransformManager.SendResult.Error_InProgress:
                    _waitingSends.Add(new KeyValuePair<string, Action<int, bool, string>>(postReason, scriptCallback));
                    break;
            }
        }

        private void SendWaiting()
        {
            List<KeyValuePair<string, Action<int, bool, string>>> waiting = new List<KeyValuePair<string, Action<int, bool, string>>>(_waitingSends);
            _waitingSends.Clear();
            foreach (var send in waiting)
            {
                SendToServer(_transformManager, send.Key, send.Value);
            }
        }

        /// <summary>
        /// The game state no longer matches the server: the game reboots and loads it again.
        /// </summary>
        public void SyncErrorReboot()
        {
            EventManager.Raise(new RebootEvent());
        }

        /// <summary>
        /// Terms of the box's title and message for an error: "Error Messages/ERROR_NETWORK_TITLE"
        /// and so on, or the ERROR_DEFAULT terms when the localization has no term for the code.
        /// </summary>
        public static void GetServerErrorTitleAndMessage(SkyApiSports.ErrorCode code, JObject response, out string title, out string message)
        {
            string key = "Error Messages/ERROR_" + ErrorKey(code);
            string translation;
            if (I2.Loc.LocalizationManager.TryGetTermTranslation(key + "_TITLE", out translation))
            {
                title = key + "_TITLE";
                message = key + "_MESSAGE";
            }
            else
            {
                title = "Error Messages/ERROR_DEFAULT_TITLE";
                message = "Error Messages/ERROR_DEFAULT_MESSAGE";
            }
        }

        private static string ErrorKey(SkyApiSports.ErrorCode code)
        {
            switch (code)
            {
                case SkyApiSports.ErrorCode.ServerRestart: return "SERVER_RESTART";
                case SkyApiSports.ErrorCode.ServiceUnavailable: return "SERVICE_UNAVAILABLE";
                case SkyApiSports.ErrorCode.TuningOutOfSync: return "TUNING_OUT_OF_SYNC";
                default: return code.ToString().ToUpperInvariant();
            }
        }

        /// <summary>
        /// With a callback (boot), the box asks Yes (try again) or No (go on without the server) and
        /// passes the answer on. Without one, the box has one button that reboots the game. Only one
        /// error box is shown at a time; errors while it is up are only logged.
        /// </summary>
        public void ShowServerErrorMessageBox(SkyApiSports.ErrorCode code, JObject response, Action<MessageBoxConfig.Button> callback = null)
        {
            Debug.LogWarning("Server error " + code + (response != null ? ": " + response.ToString() : string.Empty), "transaction");
            if (_errorBoxShown)
            {
                return;
            }
            _errorBoxShown = true;

            string title;
            string message;
            GetServerErrorTitleAndMessage(code, response, out title, out message);

            MessageBoxConfig config = new MessageBoxConfig(title, message,
                callback != null ? MessageBoxConfig.ButtonConfig.YesNo : MessageBoxConfig.ButtonConfig.Accept,
                (MessageBoxConfig.Button button) =>
                {
                    _errorBoxShown = false;
                    if (callback != null)
                    {
                        callback(button);
                    }
                    else
                    {
                        Manager<GameStateManager>.Instance.Reboot();
                    }
                },
                prefabName: "DialogServerError" + code);
            config.LocalizeText();

            EventManager.Raise(new ShowMessageBoxEvent(config));
        }
    }
}
