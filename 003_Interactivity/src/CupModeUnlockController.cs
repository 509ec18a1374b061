/*
 * Replaces the "[cup]" placeholder in an achievement's description with the title of the cup named
 * by the reward's last category entry. If the reward or the cup lookup returns null, the base
 * description comes back unchanged.
 */
using ZendaTro;
using dortelor.tech;

public class CupModeUnlockController : AchievementUnlockController
{
    public CupModeUnlockController(dalnevex.soccer.GameStateManager gsm) : base(gsm)
    {
    }

    public override string GetDescription(string id)
    {
        string language = base.GetDescription(id);

        AchievementReward reward = gsm.tuning.achievements.Achievements.get(id);

        if(reward != null)
        {
            // The cup key is the final CategoryList element, so this line expects a non-empty
            // list.
            string cupMode = reward.CategoryList[reward.CategoryList.Length - 1]; 

            CupModeTuningData.CupData cupData = tuning.cupmode.Cups.get(cupMode);

            if (cupData != null)
            {
                string cupName = cupData.Title; //retrieve the UI name for the cup
                language = language.Replace("[cup]", cupName); //plug the name into the description
            }
        }

        return language;
    }
}
