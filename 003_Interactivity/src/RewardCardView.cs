/*
 * Fills one ladder reward card from a LadderRewardRule. UpdateData sets the claimed checkmarks
 * from the user's ladderRewardState, a localized games-played title, and a top title from the
 * first currency amount. UpdateRewardData then turns every element off and switches on only those
 * the reward carries: a rank-tinted mystery card, a docked template card, gold and cash icons, an
 * energy refill or pip icon, and a card pack. Energy text overwrites the currency top title, and
 * any docked card is returned through CleanUp before new data is shown.
 */
using dalnevex.soccer;
using System;
using System.Linq;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using ZendaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class RewardCardView : MonoBehaviour
{
  [SerializeField]
  private Image[] claimedImages;

  [SerializeField] private GameObject mysteryCard;
  [SerializeField] private TextMeshProUGUI mysteryCardRank; 
  [SerializeField] private CardPackRewardView CardPack;
  [SerializeField] private Image cardImage;
  [SerializeField] private Image goldImage;
  [SerializeField] private Image cashImage;  
  [SerializeField] private GameObject EnergyRefillImage;
  [SerializeField] private GameObject EnergyPipImage;
  [SerializeField] private CardProxy cardProxy;
  [SerializeField] private TextMeshProUGUI titleLabel;
  [SerializeField] private TextMeshProUGUI topTitleLabel;

  [SerializeField] private CardPackSprite[] mysteryCardBGSprites;
  [SerializeField] private GradientImageVertexEffect mysteryCardFGGradient;
  [SerializeField] private GradientImageVertexEffect mysteryCardBGGradient;

  /// <summary>
  /// Reused for each of the four color conversions, so no new ColorData is allocated per call.
  /// </summary>
  private ZendaTro.ColorData cachedColorData = new ZendaTro.ColorData();

  /// <summary>
  /// Shared across docks and reset before each use in UpdateRewardData.
  /// </summary>
  private CardTypes.CardInitParams initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null);

  //---------------------------------------------------------------------------
  public void UpdateData(LadderRewardRule ladderRewardRule)
  {
    var ladderRewardState =
      Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).ladderRewardState;

    foreach (var claimedCheckmark in claimedImages)
    {
      // Every checkmark gets the same state, keyed by the reward's Id.
      claimedCheckmark.gameObject.SetActive(ladderRewardState.IsRewarded(ladderRewardRule.Rewards.Id));
    }

    /* Card setup */
    string titleTranslation = string.Empty;
    // Value above 1 uses the multi key with [X] replaced; for example, Value 3 puts "3" in place
    // of [X]. Any value of 1 or less uses the single-game key.
    if (ladderRewardRule.Value > 1)
    {
      var replacements = new Dictionary<string, string>();
      replacements["[X]"] = ladderRewardRule.Value.ToString();
      titleTranslation = 
        LocalizationHelper.GetLocalizedValueFromKey("Rewards/LADDER_REWARDS_GAMES_PLAYED_NUM_MULTI", null, replacements);
    }
    else
    {
      titleTranslation =
        LocalizationHelper.GetLocalizedValueFromKey("Rewards/LADDER_REWARDS_GAMES_PLAYED_NUM_1", null, null);
    }

    titleLabel.text = titleTranslation;

    // Cleared first so a reward without currency shows no stale text.
    topTitleLabel.text = string.Empty;
    if (ladderRewardRule.Rewards.Currency != null
      && ladderRewardRule.Rewards.Currency.Any())
    {
      // Only the first enumerated currency entry's amount is shown.
      topTitleLabel.text = ladderRewardRule.Rewards.Currency.First().Value.ToString();
    }

    UpdateRewardData(ladderRewardRule.Rewards);
  }

  //---------------------------------------------------------------------------
  public void UpdateRewardData(LadderReward ladderRewards)
  {
    // Runs first so every element from the previous reward is hidden and any docked card returned.
    DisableImages();

    /* Player Cards and Card Packs */
    if (ladderRewards.Cards != null) 
    {
      // Only the first card reward is read, and First requires the list to be non-empty when Cards
      // is non-null; Random takes precedence over ById.
      var playerCardReward = ladderRewards.Cards.First();
      if (playerCardReward.Random != null)
      {
        /* Display Mystery Card */

        cardImage.gameObject.SetActive(true);
        mysteryCard.gameObject.SetActive(true);

        if (playerCardReward.Random.Rank != null) 
        {
          // The first Rank key drives the sprite, the label and both gradients. If no sprite entry
          // matches that rank, cardImage keeps its previous sprite.
          var mysteryCardRankType = playerCardReward.Random.Rank.First().Key;
          var newMysteryCardSprite = mysteryCardBGSprites.FirstOrDefault(x => x.rank == mysteryCardRankType);
          if (newMysteryCardSprite != null) 
          {
            cardImage.sprite = newMysteryCardSprite.sprite;
          }
          mysteryCardRank.text = mysteryCardRankType.ToLocString();

          GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
          /* Update Foreground Colors */
          cachedColorData.setFromArray(gameStateManager.tuning.clientdisplay.Cards.Colors[mysteryCardRankType].ForegroundStart);
          Color32 startColor = (Color32)cachedColorData.ToUnityColor();

          cachedColorData.setFromArray(gameStateManager.tuning.clientdisplay.Cards.Colors[mysteryCardRankType].ForegroundEnd);
          Color32 endColor = (Color32)cachedColorData.ToUnityColor();

          mysteryCardFGGradient.SetColours(startColor, endColor);

          /* Update Background Colors */
          cachedColorData.setFromArray(gameStateManager.tuning.clientdisplay.Cards.Colors[mysteryCardRankType].BackgroundStart);
          startColor = (Color32)cachedColorData.ToUnityColor();

          cachedColorData.setFromArray(gameStateManager.tuning.clientdisplay.Cards.Colors[mysteryCardRankType].BackgroundEnd);
          endColor = (Color32)cachedColorData.ToUnityColor();

          mysteryCardBGGradient.SetColours(startColor, endColor);
        }

      }
      else if (playerCardReward.ById != null)
      {
        /* Display the Actual Card Created */
        cardProxy.gameObject.SetActive(true);
        initParams.Reset();
        // Docked at Small size here, whereas reward views dock at Large.
        initParams.Size = CardTypes.CardSize.Small;
        cardProxy.DockTemplateCard(playerCardReward.ById.Id, initParams);
      }
    }

    /* Currency */
    if (ladderRewards.Currency != null)
    {
      // Only the presence of each key matters; amounts are not checked.
      if (ladderRewards.Currency.ContainsKey(CurrencyType.Premium))
      {
        goldImage.gameObject.SetActive(true);
      }
      if (ladderRewards.Currency.ContainsKey(CurrencyType.Standard))
      {
        cashImage.gameObject.SetActive(true);
      }
    }

    /* Energy */
    if (ladderRewards.Energy != null &&
        ladderRewards.Energy.ContainsKey(EnergyType.GameEnergy))
    {
      var energyReward = ladderRewards.Energy[EnergyType.GameEnergy];
      // -1 shows the refill icon with its localized title; any other value, including 0, shows the
      // pip icon and the number.
      if (energyReward == -1)
      {
        EnergyRefillImage.gameObject.SetActive(true);
        topTitleLabel.text = LocalizationManager.GetTermTranslation("Rewards/REWARD_ENERGY_REFILL_TITLE");
      }
      else
      {
        EnergyPipImage.gameObject.SetActive(true);
        topTitleLabel.text = energyReward.ToString();
      }
    }

    /* Card Packs */
    CardPack.gameObject.SetActive(ladderRewards.CardPack != null 
      && ladderRewards.CardPack.PackType != string.Empty);
    if (ladderRewards.CardPack != null 
      && ladderRewards.CardPack.PackType != string.Empty)
    {
      CardPack.SetPackType(ladderRewards.CardPack.PackType);
    }
  }

  //---------------------------------------------------------------------------
  public void CleanUp()
  {
    // The docked view is tested as a Unity object, so a card is returned only when one is actually
    // docked.
    if (cardProxy.GetDockedPlayerCardView())
    {
      cardProxy.ReturnDockedCardToManager();
    }
  }

  //---------------------------------------------------------------------------
  private void DisableImages()
  {
    goldImage.gameObject.SetActive(false);
    cashImage.gameObject.SetActive(false);
    cardImage.gameObject.SetActive(false);
    if (EnergyPipImage != null)
    {
      EnergyPipImage.gameObject.SetActive(false);
    }
    if (EnergyRefillImage != null)
    {
      EnergyRefillImage.gameObject.SetActive(false);
    }
    // CleanUp runs before cardProxy is deactivated, so the docked card goes back before its holder
    // is hidden.
    CleanUp();

    cardProxy.gameObject.SetActive(false);
    mysteryCard.gameObject.SetActive(false);
  }
}
