using ZendaTro;

/// <summary>
/// The texts and picture of a tournament's infographic dialog: localization terms from the
/// tournament tuning's infographic entry, or all empty for a tournament without one.
/// </summary>
public class TournamentInfographic
{
    public string Title;
    public string TopMessage;
    public string BottomMessage;
    public string ButtonText;
    public string Image;

    public TournamentInfographic()
    {
    }

    public TournamentInfographic(TutorialDialogData data)
    {
        Title = data.Title;
        TopMessage = data.TopMessage;
        BottomMessage = data.BottomMessage;
        ButtonText = data.ButtonText;
        Image = data.Image;
    }
}
