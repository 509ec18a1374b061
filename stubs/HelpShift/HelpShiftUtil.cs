// Stand-in for HelpShiftUtil, the wrapper over the Helpshift support SDK: no network, so no FAQ screen
// opens.
public static class HelpShiftUtil
{
    public static void ShowFAQsDialog()
    {
    }
}
