/*
 * Drives tournament UI pieces: a loading overlay with a looping radial fill, a post-match points
 * panel that plays an intro animation and then calls back, and a reward slot that shows currency,
 * a docked player card, a mystery card or a copy-count badge for one reward index.
 * TournamentLoadingMask does not derive from MonoBehaviour, so it runs its coroutine on a host
 * given through SetOwner, and that call must come before the first SetActive(true).
 * TournamentPostMatchSimple is driven as Setup, then AnimateIn, then optionally AnimateOut and
 * Cleanup. TournamentRewardSpot.Set reads all four reward kinds for the index and passes the card
 * dictionaries on to its two nested helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using dalnevex.soccer;

using dortelor.tech;

using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;

using ZendaTro;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serialized inline on its host so the inspector can fill the UI references; the container, fill
/// image and button may be left unassigned, since each use is null-checked.
/// </summary>
[Serializable]
public class TournamentLoadingMask
{
    public TextMeshProUGUI text;
    public Image loadingImg;
    public GameObject container;
    public Button button;

    /// <summary>
    /// Seconds for one sweep of the fill from 0 to 1 before it wraps.
    /// </summary>
    private const float TOTAL_FILL_TIME = 1.0f;

    /// <summary>
    /// Non-null only while the fill animation runs; Start uses it to refuse a second coroutine, and
    /// Stop uses it to know what to halt.
    /// </summary>
    private Coroutine _coroutine;
    private MonoBehaviour _owner;

    /// <summary>
    /// Binds the host that runs the coroutine; it is meant to be set once, and a second call trips
    /// the assertion but still overwrites the owner.
    /// </summary>
    public void SetOwner(MonoBehaviour owner)
    {
        Debug.Assert(_owner == null, "Owner already exits: " + owner.name + "!");

        _owner = owner;
    }

    /// <summary>
    /// True shows the mask, locks the button and starts the fill; false undoes all three.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
            Start();
        else
            Stop();
    }

    private void Start()
    {
        if (container != null)
            container.SetActive(true);

        if (button != null)
            button.interactable = false;

        // If a loop is already running, the container and button are still updated but no second
        // coroutine starts, so two loops never fight over fillAmount.
        var success = _coroutine == null;
        Debug.Assert(success, "The loading mask coroutine is already running! Reusing ...");
        if (success)
            _coroutine = _owner.StartCoroutine(AnimateLoading());
    }

    private void Stop()
    {
        // Clearing the handle lets a later Start begin a fresh loop.
        if (_coroutine != null)
        {
            _owner.StopCoroutine(_coroutine);
            _coroutine = null;
        }

        if (container != null)
            container.SetActive(false);

        // Re-enables the button even if it was not interactable before Start, because the prior
        // state is not stored.
        if (button != null)
            button.interactable = true;
    }

    private void ResetLoadingImg()
    {
        if (loadingImg != null)
        {
            loadingImg.fillClockwise = true;
            loadingImg.fillAmount = 0;
        }
    }

    private void SetLoadingImgFillAmount(float amt)
    {
        if (loadingImg != null)
            loadingImg.fillAmount = amt;
    }

    /// <summary>
    /// Loops until Stop halts it: tmpTime counts down from 1.0 and the fill is the elapsed
    /// fraction, so after 0.25 s tmpTime is 0.75 and the fill is (1.0 − 0.75) / 1.0 = 0.25.
    /// </summary>
    private IEnumerator AnimateLoading()
    {
        float tmpTime = TOTAL_FILL_TIME;

        ResetLoadingImg();
        while (true)
        {
            SetLoadingImgFillAmount(Mathf.Lerp(0, 1, (TOTAL_FILL_TIME - tmpTime) / TOTAL_FILL_TIME));

            tmpTime -= Time.deltaTime;

            // Once tmpTime drops below zero it snaps back to the full time, so the next frame
            // shows a fill of 0 and the sweep restarts.
            if (tmpTime < 0)
                tmpTime = TOTAL_FILL_TIME;

            // One step per frame, so the sweep follows frame time.
            yield return null;
        }
    }
}

/// <summary>
/// Post-match tournament panel whose state is reset for each match by Setup; AnimateIn fills it
/// only once per Setup.
/// </summary>
public class TournamentPostMatchSimple : MonoBehaviour
{
    private const string IN_ANIM_NAME = "UI_PostMatch_TournamentSimple_In";
    private const string OUT_ANIM_NAME = "UI_PostMatch_TournamentSimple_Out";

    public TextMeshProUGUI PointsEarnedTitle;
    public TextMeshProUGUI PointsEarnedValue;
    public TextMeshProUGUI VictoryPointsEarnedTitle;
    public TextMeshProUGUI VictoryPointsEarnedValue;
    public TextMeshProUGUI TotalPointsTitle;
    public TextMeshProUGUI TotalPointsValue;

    [SerializeField]
    private Animation _anim;

    /// <summary>
    /// Guards AnimateIn against running twice and lets AnimateOut skip the out animation when no
    /// intro has played.
    /// </summary>
    private bool _playedIntroAnim = false;

    private int _resultPoints;
    private Action _introAnimCompleteCB;

    public bool GetHasPlayedIntroAnim()
    {
        return _playedIntroAnim;
    }

    /// <summary>
    /// Must run before AnimateIn: it clears the played flag and stores the result points and the
    /// callback to fire after the intro.
    /// </summary>
    public void Setup(int resultPoints, Action onIntroAnimComplete)
    {
        _playedIntroAnim = false;
        _resultPoints = resultPoints;
        _introAnimCompleteCB = onIntroAnimComplete;
    }

    /// <summary>
    /// Deactivating the GameObject also stops a running intro coroutine, so its callback then never
    /// fires.
    /// </summary>
    public void Cleanup()
    {
        SetActive(false);
    }

    /// <summary>
    /// Refreshes the selected tournament first so TotalPoints is current, then splits it: with a
    /// total of 120 and 20 result points, the earned line shows 100, the total line shows 120 and
    /// the result line shows +20.
    /// </summary>
    public void AnimateIn(ZendaTro.MatchResult result)
    {
        if (_playedIntroAnim == false)
        {
            SetActive(true);

            var tMgr = TournamentManager.Instance();
            Debug.Assert(tMgr != null, "Invalid Tournament Manager!");
            var tournament = tMgr.SelectedTournament;
            Debug.Assert(tournament != null, "No current tournament!");
            tournament.Refresh();

            PointsEarnedValue.text = (tournament.TotalPoints - _resultPoints).ToString();
            TotalPointsValue.text = tournament.TotalPoints.ToString();

            // Any other result value leaves the title text as it was.
            switch (result)
            {
                case MatchResult.Draw:
                    VictoryPointsEarnedTitle.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POSTGAME_RESULT_TIE");
                    break;
                case MatchResult.Loss:
                    VictoryPointsEarnedTitle.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POSTGAME_RESULT_LOSS");
                    break;
                case MatchResult.Win:
                    VictoryPointsEarnedTitle.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POSTGAME_RESULT_VICTORY");
                    break;
            }

            // Positive values get a leading plus; zero shows 0, and negative numbers keep their
            // own minus sign.
            var pointString = _resultPoints > 0 ? "+" : string.Empty;
            VictoryPointsEarnedValue.text = pointString + _resultPoints;

            // Set before the coroutine starts, so a repeated AnimateIn is ignored.
            _playedIntroAnim = true;
            StartCoroutine(PlayIntroAnimation());
        }
    }

    /// <summary>
    /// Waits while the in animation plays, then fires the completion callback; if Play fails, the
    /// loop is skipped and the callback fires at once.
    /// </summary>
    private IEnumerator PlayIntroAnimation()
    {
        bool success = _anim.Play(IN_ANIM_NAME);
        Debug.Assert(success, "Couldn't play: " + IN_ANIM_NAME);

        while (success && _anim.isPlaying)
        {
            yield return null;
        }

        if (_introAnimCompleteCB != null)
        {
            _introAnimCompleteCB();
        }
    }

    /// <summary>
    /// Plays the out animation only if an intro has played since the last Setup; it does not wait
    /// for the animation or hide the panel.
    /// </summary>
    public void AnimateOut()
    {
        if (_playedIntroAnim)
        {
            bool success = _anim.Play(OUT_ANIM_NAME);
            Debug.Assert(success, "Couldn't play: " + OUT_ANIM_NAME);
        }
    }

    private void SetActive(bool value)
    {
        this.gameObject.SetActive(value);
    }
}

/// <summary>
/// One entry of the tournament reward display, filled for a single reward index.
/// </summary>
public class TournamentRewardSpot : MonoBehaviour
{
    /// <summary>
    /// Mystery-card view for a random player reward, coloured by item rank.
    /// </summary>
    [Serializable]
    private class MysteryCardData
    {
        public GameObject Container;
        public TextMeshProUGUI RankText;
        public GradientImageVertexEffect FGGradient;
        public GradientImageVertexEffect BGGradient;
        public CardPackSprite[] BGSprites;
        public Image CardImage;

        /// <summary>
        /// A null dictionary hides the view; otherwise only the first entry's rank is shown, with
        /// its sprite and with foreground and background gradients taken from the per-rank card
        /// colours in the game state tuning.
        /// </summary>
        public void Set(hhDictionary<ItemRank, int> rankDict)
        {
            bool hasData = rankDict != null;
            this.Container.SetActive(hasData);
            this.RankText.gameObject.SetActive(hasData);

            if (hasData)
            {
                var rank = rankDict.First().Key;
                var amount = rankDict[rank];

                this.RankText.text = rank.ToLocString();

                // Picks the sprite entry whose rank matches, so BGSprites needs an entry for each
                // rank that can appear.
                var sprite = BGSprites.FirstOrDefault(x => x.rank == rank);
                CardImage.sprite = sprite.sprite;

                Debug.Assert(Manager<GameStateManager>.Initialized);
                var gsm = Manager<GameStateManager>.Instance;
                // One ColorData is reused for all four colours; each is converted to Color32 right
                // after being set, so the next setFromArray does not alter a colour already taken.
                var colorData = new ColorData();

                colorData.setFromArray(gsm.tuning.clientdisplay.Cards.Colors[rank].ForegroundStart);
                var colorFromUnity = (Color32)colorData.ToUnityColor();

                colorData.setFromArray(gsm.tuning.clientdisplay.Cards.Colors[rank].ForegroundEnd);
                var colorToUnity = (Color32)colorData.ToUnityColor();

                FGGradient.SetColours(colorFromUnity, colorToUnity);


                colorData.setFromArray(gsm.tuning.clientdisplay.Cards.Colors[rank].BackgroundStart);
                colorFromUnity = (Color32)colorData.ToUnityColor();

                colorData.setFromArray(gsm.tuning.clientdisplay.Cards.Colors[rank].BackgroundEnd);
                colorToUnity = (Color32)colorData.ToUnityColor();

                BGGradient.SetColours(colorFromUnity, colorToUnity);
            };
        }
    }

    /// <summary>
    /// Badge that shows how many copies a slot grants, either of a specific card or of a random
    /// rank.
    /// </summary>
    [Serializable]
    private class DuplicateCardData
    {
        public TextMeshProUGUI Text;
        public Image PackImage;
        public GameObject Container;

        /// <summary>
        /// Reads the first entry's count from each dictionary, with null counting as 0; the badge
        /// shows only when a count is above 1, so a count of 3 puts 3 in place of "[count]" in the
        /// localized term, while a single card hides the badge.
        /// </summary>
        public void Set(hhDictionary<string, int> templateIdDict, hhDictionary<ItemRank, int> rankDict)
        {
            var templateIdAmount = templateIdDict != null ? templateIdDict.First().Value : 0;
            var rankAmount = rankDict != null ? rankDict.First().Value : 0;

            var containsTemplateData = templateIdAmount > 1;
            var containsRand = rankAmount > 1;

            // A slot is expected to hold multiples of a specific card or of a random rank, not
            // both.
            Debug.Assert(!(containsTemplateData && containsRand), "A single tournament reward slot cannot contain both random and specific player data!");

            var validData = containsTemplateData || containsRand;

            this.Container.SetActive(validData);

            if (validData)
            {
                var text = LocalizationManager.GetTermTranslation("Rewards/REWARDS_MULTIPLE_COUNTER");

                // If both counts exceed 1, the template count is the one shown.
                if (containsTemplateData)
                    text = text.Replace("[count]", templateIdAmount.ToString());
                else if (containsRand)
                    text = text.Replace("[count]", rankAmount.ToString());

                Text.text = text;
            }
        }
    }

    public GameObject PremiumCurrencyReward;
    public TextMeshProUGUI PremiumCurrencyRewardText;
    public GameObject StandardCurrencyReward;
    public TextMeshProUGUI StandardCurrencyRewardText;

    public CardProxy Card;

    [SerializeField]
    private MysteryCardData MysteryCard;

    [SerializeField]
    private DuplicateCardData DuplicateCard;

    /// <summary>
    /// Shows the slot and fills it from the reward entry at index: each currency shows only when
    /// above zero, the card shows only when a template dictionary exists, and the out flag reports
    /// whether a card view was docked.
    /// </summary>
    public void Set(ITournamentRewards reward, int index, out bool dockedTemplateCard)
    {
        gameObject.SetActive(true);
        // Cleared first so that every path, including the one without a card, leaves a defined
        // value.
        dockedTemplateCard = false;

        var premiumCurrency = reward.GetPremiumCurrency(index);
        var standardCurrency = reward.GetStandardCurrency(index);
        var templateIdDict = reward.GetTemplateIdDict(index);
        var randomPlayerRankDict = reward.GetRandomPlayerRankDict(index);

        var hasPremiumCurrency = premiumCurrency > 0;
        var hasStandardCurrency = standardCurrency > 0;
        var hasTemplateIdList = templateIdDict != null;
        var hasRandomPlayerRankList = randomPlayerRankDict != null;

        Debug.Assert(hasPremiumCurrency ||
                     hasStandardCurrency ||
                     hasTemplateIdList ||
                     hasRandomPlayerRankList, "No valid reward data defined!");

        PremiumCurrencyReward.SetActive(hasPremiumCurrency);
        StandardCurrencyReward.SetActive(hasStandardCurrency);
        Card.gameObject.SetActive(hasTemplateIdList);

        if (hasPremiumCurrency)
            PremiumCurrencyRewardText.text = premiumCurrency.ToString();
        if (hasStandardCurrency)
            StandardCurrencyRewardText.text = standardCurrency.ToString();

        int multiCardAmount = 0;

        if (hasTemplateIdList)
        {
            // The init params are built for the large prefab and large size, then Size is
            // overridden to small before docking.
            var initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large);
            initParams.Size = CardTypes.CardSize.Small;

            // Only the first template id is docked, and its count is kept as the card amount.
            var tid = templateIdDict.First().Key;
            multiCardAmount = templateIdDict[tid];
            var view = Card.DockTemplateCard(tid, initParams);
            dockedTemplateCard = view != null;
        }

        // Both helpers always run, and each hides itself when its data is absent or there is only
        // a single copy.
        this.MysteryCard.Set(randomPlayerRankDict);
        this.DuplicateCard.Set(templateIdDict, randomPlayerRankDict);
    }
}
