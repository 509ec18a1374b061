/*
 * Drives the card upgrade result screen by chaining clips on one shared Animation with the
 * per-card animations run by PresentationCardView. A caller first builds the card views with
 * UpdateTrainPresentationView or UpdateCombinePresentationViews, or lets PlayPresentation_Train
 * build its own, and then runs a Play coroutine. PlayPresentation_Combine reads
 * _presentationCard1, so it needs one of those set-up calls first. Each step waits for the
 * previous clip through _PlayAnimation, so the scene plays strictly in sequence, while the
 * level-up fireworks run alongside it.
 */
using UnityEngine;
using ZendaTro;
using System.Collections;
using dalnevex.soccer;

public class CardUpgradePresentationBehaviour : MonoBehaviour 
{
	[SerializeField] private Animation SceneAnimation;

	[SerializeField] private PlayerCardView PlayerCard1;
	[SerializeField] private PlayerCardView PlayerCard2;

    private PresentationCardView _presentationCard1;
    private PresentationCardView _presentationCard2;

    [SerializeField]
    private ParticleSystem FireWorksFX1;

    [SerializeField]
    private ParticleSystem FireWorksFX2;

    /// <summary>
    /// Shared large-card settings passed only to the second card in a combine. They are reset
    /// before each combine setup so team colours from an earlier call don't carry over.
    /// </summary>
    private CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams(
        CardTypes.CardPrefabType.Large,
        CardTypes.CardSize.Large
    );

    /// <summary>
    /// Train presntation view
    /// </summary>
	public IEnumerator PlayPresentation_Train(PlayerCardStatComparer statComparer, int fodderCardCount)
	{
        _presentationCard1 = new PresentationCardView(PlayerCard1, statComparer, SceneAnimation);
        
        yield return StartCoroutine(_PlayAnimation("UI_PlayerResults_Presentation"));

        // number of times to play anim is equal to card fodder count (cards used for training)
        for (int i = 0; i < fodderCardCount; i++)
        {
            string cardAnimName = "UI_PlayerResults_Card";
            // Alternates sides per fodder card: index 0 plays the Right clip, 1 the Left, and 2
            // the Right again.
            cardAnimName += i % 2 == 0 ? "Right" : "Left";
            yield return StartCoroutine(_PlayAnimation(cardAnimName));

            // Only the last card's bar pass snaps the bar to the player's real XP, which covers
            // the remainder lost when the gain is split evenly.
            bool isFinalCard = (i == (fodderCardCount - 1));
            yield return StartCoroutine(
                _presentationCard1.PlayLevelBarPresentation(fodderCardCount, isFinalCard)
            );
        }

        // check for level up at this point!
        if (_presentationCard1.DidLevelUp())
        {
            AudioController.Play("CardBarRiseBurst");
            yield return StartCoroutine(_PlayAnimation("UI_PlayerResults_LevelUpPresentation"));

            // Started without yield, so the fireworks wait their 2.5 seconds and fire while the
            // idle clip and the stat upgrades carry on.
            StartCoroutine(this.PlayLevelUpParticles());
        }

        yield return StartCoroutine(_PlayAnimation("UI_PlayerResults_Idle"));

        // upgrade the stats one at a time
        yield return StartCoroutine(_presentationCard1.PlayStatUpgradePresentation());
        
        yield return StartCoroutine(_PlayAnimation("UI_PlayerResults_PresentationEnd"));
	}


    private IEnumerator PlayLevelUpParticles()
    {
        yield return new WaitForSeconds(2.5f);
        
        AudioController.Play("LevelUpFireworks");

        if (FireWorksFX1 != null)
        {
            FireWorksFX1.Play();
        }
        if (FireWorksFX2 != null)
        {
            FireWorksFX2.Play();
        }
    }

    /// <summary>
    /// Train presntation view
    /// </summary>
    public void UpdateTrainPresentationView(PlayerCardStatComparer statComparer1)
    {
        _presentationCard1 = new PresentationCardView(PlayerCard1, statComparer1, SceneAnimation);
    }

    /// <summary>
    /// Train combine presentation view
    /// </summary>
    public void UpdateCombinePresentationViews(PlayerCardStatComparer statComparer1, PlayerCardStatComparer statComparer2)
    {
        // The team comes from the first comparer whose player data names one, falling back to the
        // second. If neither does, the init params stay at their reset defaults.
        string teamId = null;
        if (statComparer1.PData != null && statComparer1.PData.teamid != null)
        {
            teamId = statComparer1.PData.teamid;
        }
        else if (statComparer2.PData != null && statComparer2.PData.teamid != null)
        {
            teamId = statComparer2.PData.teamid;
        }

        _initParams.Reset();

        if (teamId != null)
        {
            var team = Manager<GameStateManager>.Instance.GetTeam(teamId);
            if (team != null)
            {
                _initParams.TeamTextureId = team.textureId;
                _initParams.TeamPaletteId = team.paletteId;
            }
        }

        _presentationCard1 = new PresentationCardView(PlayerCard1, statComparer1, SceneAnimation);
        _presentationCard2 = new PresentationCardView(PlayerCard2, statComparer2, SceneAnimation, _initParams);

        PlayerCard1.UpdateAceVisuals(true);
    }

    /// <summary>
    /// Present combine card xp and levelup's
    /// </summary>
    public IEnumerator PlayPresentation_Combine()
    {
       _presentationCard1.PostCombine_UpdateView();

       yield return StartCoroutine(_presentationCard1.PlayStatUpgradePresentation());

        yield return StartCoroutine(_PlayAnimation("UI_PlayerCombine_Out"));
	}


    /// <summary>
    /// Starts the named clip and yields each frame until the Animation no longer reports it as
    /// playing, so callers can yield on this to wait for the clip to end.
    /// </summary>
    private IEnumerator _PlayAnimation(string clipName)
    {
        SceneAnimation.Play(clipName);

        while (SceneAnimation.IsPlaying(clipName))
        {
            yield return null;
        }
    }
}
