/*
 * Holds the settings for one message box: its texts, which buttons show and their labels,
 * localization choices, display options, and the callback told which button was pressed. The
 * callback is skipped in JSON, so a config read from JSON has no callback until code sets one.
 * LocalizeText rewrites the texts in place through I2 Localization term lookups.
 */
using System;
using Newtonsoft.Json;

namespace dortelor.tech.ui
{
    /// <summary>
    /// What a message box shows and whom it tells which button was pressed. UI_Modal_Dialog builds
    /// the box from it; tutorial scripts read it from JSON.
    /// </summary>
    public class MessageBoxConfig : IModel
    {
        public enum Button
        {
            Accept,
            Yes,
            No,
            Close
        }

        public enum ButtonConfig
        {
            Accept,
            YesNo,
            Triple
        }

        public enum Size
        {
            Normal
        }

        /// <summary>
        /// Category tried last for a text that is not a term by itself.
        /// </summary>
        private const string DefaultLocCategory = "Message Boxes";

        /// <summary>
        /// Id is null after the parameterless constructor; the other constructor sets it to
        /// prefabName.
        /// </summary>
        public string Id { get; set; }

        public string title = string.Empty;
        public string message = string.Empty;
        public ButtonConfig buttonConfig = ButtonConfig.Accept;
        [JsonIgnore]
        public Action<Button> callback;
        public string acceptButtonText = string.Empty;
        public string yesButtonText = string.Empty;
        public string noButtonText = string.Empty;
        public string closeButtonText = string.Empty;
        public string titleLocCategory = string.Empty;
        public string messageLocCategory = string.Empty;
        public Size size = Size.Normal;
        public bool localizeTitle = true;
        public bool localizeMessage = true;
        public bool persistent = false;
        public string prefabName = string.Empty;
        public int priority = 0;
        public Button ListenForBackButton = Button.Close;

        public MessageBoxConfig()
        {
        }

        public MessageBoxConfig(string title, string message, ButtonConfig buttonConfig, Action<Button> callback,
            string acceptButtonText = "", string yesButtonText = "", string noButtonText = "", string closeButtonText = "",
            string titleLocCategory = "", string messageLocCategory = "", Size size = Size.Normal,
            bool localizeTitle = true, bool localizeMessage = true, bool persistent = false, string prefabName = "",
            int priority = 0, Button ListenForBackButton = Button.Close)
        {
            this.title = title;
            this.message = message;
            this.buttonConfig = buttonConfig;
            this.callback = callback;
            this.acceptButtonText = acceptButtonText;
            this.yesButtonText = yesButtonText;
            this.noButtonText = noButtonText;
            this.closeButtonText = closeButtonText;
            this.titleLocCategory = titleLocCategory;
            this.messageLocCategory = messageLocCategory;
            this.size = size;
            this.localizeTitle = localizeTitle;
            this.localizeMessage = localizeMessage;
            this.persistent = persistent;
            this.prefabName = prefabName;
            this.priority = priority;
            this.ListenForBackButton = ListenForBackButton;
            this.Id = prefabName;
        }

        /// <summary>
        /// Replaces each text that names a term (as it is, under its category, or under "Message
        /// Boxes") with the term's translation; texts that are no term stay as they are. Empty
        /// button texts get the standard button terms.
        /// </summary>
        public void LocalizeText()
        {
            // The texts are replaced in place, so a second call looks up the translations
            // themselves as terms; a translation that is not a term stays as it is.
            if (localizeTitle)
            {
                title = Localize(title, titleLocCategory);
            }
            if (localizeMessage)
            {
                message = Localize(message, messageLocCategory);
            }
            // Button texts are localized whatever localizeTitle and localizeMessage say, and with
            // no category, so only the text itself and "Message Boxes/" plus the text are tried.
            // Example: an empty yesButtonText becomes the translation of FE_YESBUTTON, or
            // "FE_YESBUTTON" itself when no such term exists.
            acceptButtonText = Localize(string.IsNullOrEmpty(acceptButtonText) ? "ACCEPT_BUTTON_TEXT" : acceptButtonText, null);
            yesButtonText = Localize(string.IsNullOrEmpty(yesButtonText) ? "FE_YESBUTTON" : yesButtonText, null);
            noButtonText = Localize(string.IsNullOrEmpty(noButtonText) ? "FE_NOBUTTON" : noButtonText, null);
        }

        private static string Localize(string text, string category)
        {
            // Null and empty texts come back unchanged, so an empty title stays empty.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            string translation;
            // Terms are tried in order: the text as a term, then category/text when a category is
            // given, then Message Boxes/text; the first hit wins. Example: message "QUIT" with
            // category "Popups" tries QUIT, Popups/QUIT, then Message Boxes/QUIT.
            if (I2.Loc.LocalizationManager.TryGetTermTranslation(text, out translation) ||
                (!string.IsNullOrEmpty(category) && I2.Loc.LocalizationManager.TryGetTermTranslation(category + "/" + text, out translation)) ||
                I2.Loc.LocalizationManager.TryGetTermTranslation(DefaultLocCategory + "/" + text, out translation))
            {
                return translation;
            }
            return text;
        }
    }
}
