namespace dortelor.tech.ui
{
    /// <summary>
    /// Asks for a message box; ModalDialogManager queues it as a dialog.
    /// </summary>
    public class ShowMessageBoxEvent : EventManager.BaseEvent
    {
        public MessageBoxConfig config;

        public ShowMessageBoxEvent(MessageBoxConfig config)
        {
            this.config = config;
        }
    }
}
