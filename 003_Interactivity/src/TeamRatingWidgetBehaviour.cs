/*
 * Shows a labelled number: the team rating, a score or a leaderboard rank. The last value is kept
 * in PlayerPrefs under TEAM_RATING_KEY. An animated update counts from that stored value to the
 * new one, plays rise or fall sounds and improvement particles, and then stores the new value. The
 * team rating is computed from the proxy's team and its lineup players.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class TeamRatingWidgetBehaviour : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI labelRatingValue;
    [SerializeField] private TextMeshProUGUI labelRating;
    [SerializeField] private ParticleSystem[] ImproveParticles;
    [SerializeField] private string TEAM_RATING_KEY;

    public float PresentationTime = 1f;

    public void SetRatingLabelValue(ZendaTro.GameStateProxy proxy, bool animate = false)
    {
        string newLabel = I2.Loc.LocalizationManager.GetTermTranslation("ZendaTro/FE_TEAM_RATING", false);
        int newValue = CalculateTeamRating(proxy);

        // The animation starts from the stored value. The plain branch shows the value without
        // storing it, so a later animated call still counts from the older stored value.
        if (animate)
        {
            StartCoroutine(ShowTeamRatingAnimation(OldTeamRating, newValue, newLabel, true, false));
        }
        else
        {
            labelRating.text = newLabel;
            labelRatingValue.text = newValue.ToString();
        }
    }

    public void SetScore(int toValue, string label, bool userTeam, bool animate = false)
    {
        if (animate)
        {
            PresentationTime = 0.5f;
            // The value is animated and stored unscaled, as in the non-animated branch.
            // PresentationTime also stays 0.5 for later calls.
            StartCoroutine(ShowTeamRatingAnimation(OldTeamRating, toValue, label, userTeam, true));
        }
        else
        {
            OldTeamRating = toValue;
            labelRatingValue.text = OldTeamRating.ToString();
            labelRating.text = label;
        }
    }

    static int CalculateTeamRating(ZendaTro.GameStateProxy proxy)
    {
        return (int)TeamDataExtensions.CalculateTeamRating(proxy.userTeam, proxy.players[proxy.userTeam.lineup.players]);
    }

    IEnumerator ShowTeamRatingAnimation(int fromValue, int toValue, string label, bool userTeam, bool force_animate)
    {
        labelRating.text = label;
        
        // A stored value of 0 skips the count-up for ratings; SetScore forces it.
        if (force_animate || fromValue > 0)
        {
            int value = 0;
            bool improve = (toValue - fromValue) > 0;
            bool worse   = (toValue - fromValue) < 0;

            // For a non-user team both flags invert, so an opponent's rise counts as worse. With
            // equal values both become true, and the rise sounds play.
            improve = userTeam ? improve : !improve;
            worse  = userTeam  ? worse   : !worse;

            if (improve)
            {
                AudioController.Play("TeamRatingUpSting");
                AudioController.Play("TeamRatingUpCheer");
            }
            else if (worse)
            {
                AudioController.Play("TeamRatingDownSting");
                AudioController.Play("TeamRatingDownCheer");
            }

            float timeStep = 0.033333335f;
            // Steps of about 1/30 s. The elapsed time is used directly as the interpolation
            // factor, so with PresentationTime 0.5 the count reaches about halfway before the
            // final value is set.
            for (float i = 0; i <= PresentationTime; i += timeStep)
            {
                yield return new WaitForSeconds(timeStep);
                float t = i;
                // Both branches interpolate from fromValue toward toValue, truncated to int.
                // Example: 60 to 80 at t 0.5 gives 70.
                value = fromValue < toValue ?
                    (int)Mathf.Lerp(fromValue, toValue, t) :
                    (int)Mathf.Lerp(toValue, fromValue, 1f - t);
                labelRatingValue.text = value.ToString();
            }

            if (improve)
            {
                // Particles play only for an improvement as judged after the team inversion.
                foreach (var ps in ImproveParticles)
                {
                    ps.Play();
                }
            }
        }

        OldTeamRating = toValue;
        labelRatingValue.text = toValue.ToString();
    }

    int OldTeamRating
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 when the key has never been set.
            return PlayerPrefs.GetInt(TEAM_RATING_KEY);
        }
        set
        {
            PlayerPrefs.SetInt(TEAM_RATING_KEY, value);
        }
    }

    public void SetRank(int rank)
    {
        // Shows a rank with its own localized label and does not touch the stored rating.
        labelRating.text = I2.Loc.LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_LEADERBOARD_RANK", false);
        labelRatingValue.text = rank.ToString();
    }
}
