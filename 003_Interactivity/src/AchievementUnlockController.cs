using I2.Loc;
using ZendaTro;
using dortelor.tech;

/// <summary>
/// Unlocks tied to achievements: an id is unlocked once the user's achievement state holds it.
/// Achievements are granted by the game state transforms, so the client only reads them.
/// </summary>
public class AchievementUnlockController : IUnlockController
{
    protected dalnevex.soccer.GameStateManager gsm;

    protected ITuningData tuning
    {
        get { return gsm.tuning; }
    }

    public AchievementUnlockController(dalnevex.soccer.GameStateManager gsm)
    {
        this.gsm = gsm;
    }

    public bool IsUnlocked(string id)
    {
        AchievementState state = gsm.GetGameStateProxy(TeamType.User).GetDocument<AchievementState>();
        return state != null && state.HasAchieved(id);
    }

    public bool AttemptUnlock(string id)
    {
        return IsUnlocked(id);
    }

    /// <summary>
    /// The achievement's description term, translated; the term itself when it has no translation.
    /// </summary>
    public virtual string GetDescription(string id)
    {
        AchievementReward reward = tuning.achievements.Achievements.get(id);
        if (reward == null)
        {
            return string.Empty;
        }

        string text = LocalizationManager.GetTermTranslation(reward.Description, false);
        return string.IsNullOrEmpty(text) ? reward.Description : text;
    }

    public void DebugUnlock(string id)
    {
    }
}
