/*
 * Builds the set of reward views for one GeneralReward and lays them out on the Cards slots.
 * CreateRewardViews starts a fresh _Views list, and the Create* helpers append views in a fixed
 * order: currency, energy, player cards, bonus player cards, energy extensions, template cards,
 * then trophy. The final count then picks which Cards indices receive DuckToTarget.
 * PlayGroundHitParticles reuses that count to play the GroundHitParticles entries that match the
 * chosen slots, then animates every view. ClearViews disables the pack and trophy views, calls
 * UnDuck on each view, empties the list and destroys any trophy model.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using ZendaTro;
using dalnevex.soccer;

public class GeneralRewardViewManager : MonoBehaviour
{	
	/// <summary>
	/// Caps the player cards taken from a single list and is the count the layout table is built
	/// for; it also appears in the over-limit assert message.
	/// </summary>
	private const int MAX_SUPPORTED_REWARDS = 5;
	/// <summary>
	/// Slot targets for DuckToTarget, read only by index. CreateRewardViews needs at least 9
	/// entries because the layouts use indices 0 to 8: odd counts use 0 to 4 (1 view at 2; 3 views
	/// at 1 to 3; 5 views at 0 to 4), and even counts use 5 to 8 (2 views at 6 and 7; 4 views at 5
	/// to 8).
	/// </summary>
	public GameObject[] Cards; 
  public GameObject[] RankLabels; 
  /// <summary>
  /// Indexed in parallel with Cards through the same layout, so entry i plays under Cards[i]; null
  /// entries are skipped by PlayParticle.
  /// </summary>
  public ParticleSystem[] GroundHitParticles; 
  public ParticleSystem[] BronzePlayerEffects; 
  public ParticleSystem[] SilverPlayerEffects; 
  public ParticleSystem[] GoldPlayerEffects; 
  public ParticleSystem[] PlatinumPlayerEffects; 
  public ParticleSystem[] ChampionPlayerEffects; 
  public ParticleSystem[] LegendPlayerEffects; 
  public ParticleSystem[] AllStarPlayerEffects; 
  public ParticleSystem[] SuperStarPlayerEffects; 
  public ParticleSystem[] CardPackHitGroundEffects; 
  public ParticleSystem[] CardPackOpennedEffects; 
  public ParticleSystem[] SilverTrophyEffects; 
  public ParticleSystem[] GoldTrophyEffects; 
  public ParticleSystem[] BonusRewardEffects; 
  public ParticleSystem[] CupTrophyEffects; 
	public CurrencyRewardView PremiumRewardView;
	public CurrencyRewardView StandardRewardView;
	public EnergyRewardView EnergyRewardView;
	public EnergyExtensionRewardView EnergyExtensionView;
  public EnergyRewardView EnergyEventRewardView;
  public EnergyExtensionRewardView EnergyEventExtensionView;
  public TrophyRewardView TrophyRewardView;
  /// <summary>
  /// These six trophy views are never assigned in this class; ClearViews null-checks each one
  /// before disabling it.
  /// </summary>
  [DynamicAsset("dortelor/ui/Prefab_TrophyFirst")] private TrophyRewardView GoldTrophyRewardView;
  [DynamicAsset("dortelor/ui/Prefab_TrophySecond")] private TrophyRewardView SilverTrophyRewardView;
  [DynamicAsset("dortelor/ui/Prefab_TrophyThird")] private TrophyRewardView BronzeTrophyRewardView;

  [DynamicAsset("dortelor/ui/Prefab_RookieTrophyFirst")] private TrophyRewardView GoldRookieRewardView;
  [DynamicAsset("dortelor/ui/Prefab_RookieTrophySecond")] private TrophyRewardView SilverRookieRewardView;
  [DynamicAsset("dortelor/ui/Prefab_RookieTrophyThird")] private TrophyRewardView BronzeRookieRewardView;
  public CardPackRewardView CardPackView;

  /// <summary>
  /// Order of insertion decides slot placement; null until the first CreateRewardViews, and both
  /// NumOfViews and PlayGroundHitParticles read it without a null check.
  /// </summary>
  private List<GeneralRewardView> _Views;
	/// <summary>
	/// Instance created for Cup or Tournament trophies and parented under TrophyRewardView;
	/// ClearViews destroys it.
	/// </summary>
	private GameObject _TrophyModel;
	/// <summary>
	/// Holds the last reward passed to CreateRewardViews, and is set even when the Cards check
	/// makes that method return early.
	/// </summary>
	public GeneralReward Reward = null;

	/// <summary>
	/// Plays each system in the array; a null array does nothing.
	/// </summary>
	private void PlayParticles(ParticleSystem[] effects)
	{
		if (effects != null)
		{
			foreach (ParticleSystem fx in effects)
			{
				fx.Play();
			}
		}
	}

  /// <summary>
  /// Null-tolerant, so a missing entry in GroundHitParticles is just skipped.
  /// </summary>
  private void PlayParticle(ParticleSystem ps)
  {
    if (ps != null)
    {
      ps.Play();
    }
  }

	public void PlayGroundHitParticles()
	{
		if (GroundHitParticles != null)
		{
			// Mirrors the layout switch in CreateRewardViews; for example, 4 views play entries 5,
			// 6, 7 and 8. A count of 0, or more than 5, plays no ground-hit effect, but the loop
			// below still runs for every view.
			switch (NumOfViews)
			{
				case 1:
					PlayParticle(GroundHitParticles[2]);
					break;
				case 2:
					PlayParticle(GroundHitParticles[6]);
					PlayParticle(GroundHitParticles[7]);
					break;
				case 3:
					PlayParticle(GroundHitParticles[1]);
					PlayParticle(GroundHitParticles[2]);
					PlayParticle(GroundHitParticles[3]);
					break;
				case 4:
					PlayParticle(GroundHitParticles[5]);
					PlayParticle(GroundHitParticles[6]);
					PlayParticle(GroundHitParticles[7]);
					PlayParticle(GroundHitParticles[8]);
					break;
				case 5:
					PlayParticle(GroundHitParticles[0]);
					PlayParticle(GroundHitParticles[1]);
					PlayParticle(GroundHitParticles[2]);
					PlayParticle(GroundHitParticles[3]);
					PlayParticle(GroundHitParticles[4]);
					break;
				default:
					break;
			}
		}

		foreach (GeneralRewardView view in _Views)
		{
			view.PlayAnimations();
			view.PlayParticles();
		}
	}

	public int NumOfViews
	{
		get
		{
			return _Views.Count;
		}
	}

	public void ClearViews()
	{
    // The pack and trophy views are disabled before the _Views null check, so this part runs even
    // if CreateRewardViews was never called.
    CardPackView.Enabled = false;

    if (GoldTrophyRewardView != null)
    {
      GoldTrophyRewardView.Enabled = false;
    }
    if (SilverTrophyRewardView != null)
    {
      SilverTrophyRewardView.Enabled = false;
    }
    if (BronzeTrophyRewardView != null)
    {
      BronzeTrophyRewardView.Enabled = false;
    }
    if (GoldRookieRewardView != null)
    {
      GoldRookieRewardView.Enabled = false;
    }
    if (SilverRookieRewardView != null)
    {
      SilverRookieRewardView.Enabled = false;
    }
    if (BronzeRookieRewardView != null)
    {
      BronzeRookieRewardView.Enabled = false;
    }

		if (_Views == null)
			return; 

		foreach (GeneralRewardView view in _Views)
		{
			// For card views, UnDuck returns the docked card and destroys the GameObject created
			// for the view. CreateRewardViews replaces the list without doing this, so views from
			// an earlier call are released only here.
			view.UnDuck();
		}

		// The list is emptied rather than nulled, so NumOfViews reads 0 afterwards.
		_Views.Clear(); 

		if (_TrophyModel != null)
			GameObject.Destroy(_TrophyModel);
	}

	/// <summary>
	/// Turns off the SkewedImage and text components of each label but leaves the label GameObjects
	/// active.
	/// </summary>
	public void HideRankLabels()
	{
		if (RankLabels == null)
			return;

		foreach (GameObject label in RankLabels)
		{
			label.GetComponent<SkewedImage>().enabled = false;
			label.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
		}
	}

	/// <summary>
	/// Game energy is added before event energy. Unlike currency and extensions, amounts are not
	/// checked, so a 0 entry still adds a view. A null EnergyRewardView skips both kinds.
	/// </summary>
	private void CreateEnergyViews(Dictionary<ZendaTro.EnergyType, int> energies)
	{
		if (energies == null || EnergyRewardView == null)
			return;

    if(energies.ContainsKey(EnergyType.GameEnergy))
    {
      int amount = energies[EnergyType.GameEnergy];
      this.EnergyRewardView.SetAmount(amount);
      _Views.Add(this.EnergyRewardView);
    }

    if(energies.ContainsKey(EnergyType.EventEnergy))
    {
      int amount = energies[EnergyType.EventEnergy];
      EnergyEventRewardView.SetAmount(amount);
      _Views.Add(EnergyEventRewardView);
    }
  }

  /// <summary>
  /// Premium is added before Standard, and only when its amount is above 0.
  /// </summary>
  private void CreateCurrencyViews(Dictionary<ZendaTro.CurrencyType, int> currencies, Dictionary<ZendaTro.CurrencyType, int> bonusCurrency)
	{
    if (currencies != null 
      && PremiumRewardView != null
      && currencies.ContainsKey(ZendaTro.CurrencyType.Premium))
		{
			int amount = currencies[ZendaTro.CurrencyType.Premium];

			if (amount > 0)
			{
				PremiumRewardView.SetAmount(amount);
				_Views.Add(PremiumRewardView);
			}
		}

    if (currencies != null 
      && StandardRewardView != null 
      && currencies.ContainsKey(ZendaTro.CurrencyType.Standard))
    {
      int amount = currencies[ZendaTro.CurrencyType.Standard];

      if (amount > 0)
      {
        StandardRewardView.SetAmount(amount);
        _Views.Add(StandardRewardView);
      }
    }
  }

	/// <summary>
	/// Same pattern as the energy views, but only amounts above 0 add a view. A null
	/// EnergyExtensionView skips both kinds.
	/// </summary>
	private void CreateEnergyExtension(Dictionary<EnergyType, int> extensions)
	{
		if (extensions == null || EnergyExtensionView == null)
			return; 

    if(extensions.ContainsKey(EnergyType.GameEnergy))
    {
      int amount = extensions[EnergyType.GameEnergy];

      if(amount > 0)
      {
        EnergyExtensionView.SetAmount(amount);
        _Views.Add(EnergyExtensionView);
      }
    }
    if(extensions.ContainsKey(EnergyType.EventEnergy))
    {
      int amount = extensions[EnergyType.EventEnergy];

      if(amount > 0)
      {
        EnergyEventExtensionView.SetAmount(amount);
        _Views.Add(EnergyEventExtensionView);
      }
    }
  }

	private void CreatePlayerCardViews(List<PlayerData> players)
	{
		if (players != null)
		{
			// Example: 7 players clamp to 5 views and players 5 and 6 are dropped. The cap applies
			// per call, so PlayerCards plus BonusPlayerCards can together exceed five.
			int numOfCards = Mathf.Clamp(players.Count, 0, MAX_SUPPORTED_REWARDS);

			for (int i = 0; i < numOfCards; i++)
			{
				PlayerData playerData = players[i];
				// A new GameObject with a RectTransform hosts each card view;
				// PlayerCardRewardView.UnDuck destroys it.
				GameObject obj = new GameObject("PlayerCardView");

				obj.AddComponent<RectTransform>();
				obj.AddComponent<PlayerCardRewardView>().SetPlayerData(playerData);
        _Views.Add(obj.GetComponent<PlayerCardRewardView>());
      }
		}
	}
  //---------------------------------------------------------------------------
	private void CreateTrophyRewardView(ZendaTro.GeneralReward reward)
	{
		// Runs for every reward; a type outside the listed cases adds no view and only logs a
		// warning.
		switch(reward.TrophyType)
		{
			case TrophyRewardType.Gold:
				_Views.Add(GoldTrophyRewardView);
				break;
			case TrophyRewardType.Silver:
				_Views.Add(SilverTrophyRewardView);
				break;
			case TrophyRewardType.Bronze:
				_Views.Add(BronzeTrophyRewardView);
				break;
			case TrophyRewardType.RookieBronze:
				_Views.Add(BronzeRookieRewardView);
				break;
			case TrophyRewardType.RookieSilver:
				_Views.Add(SilverRookieRewardView);
				break;
			case TrophyRewardType.RookieGold:
				_Views.Add(GoldRookieRewardView);
				break;
			case TrophyRewardType.Cup:
				CreateCupTrophyRewardView(reward.TrophyModelName);
				break;
			case TrophyRewardType.Tournament:
				CreateTournamentTrophyRewardView(reward);
				break;
			default:
				Debug.LogWarning("Unsupported Trophy Type: " + reward.TrophyType.ToString());
				break;
		}
	}

  /// <summary>
  /// Loads the prefab from Resources at "Dortelor/cups/" plus the given name.
  /// </summary>
  private void CreateCupTrophyRewardView(string cupModelName)
  {
    string path = "Dortelor/cups/" + cupModelName;
    UnityEngine.Object obj = Resources.Load(path);
    if (obj == null)
    {
      Debug.LogError("No Prefab for " + path);
    }
    // Instantiated at world (0, -100, 0). SetParent with worldPositionStays false below then keeps
    // that as the local position under TrophyRewardView, with a local scale of 30.
    _TrophyModel = (GameObject)GameObject.Instantiate(obj, new Vector3(0, -100, 0), Quaternion.identity);
    _TrophyModel.animation.enabled = true;
    _TrophyModel.transform.localScale = new Vector3(30f, 30f, 30f);
    _TrophyModel.transform.SetParent(this.TrophyRewardView.transform, false);
    _Views.Add(this.TrophyRewardView);
  }

	private void CreateTournamentTrophyRewardView(ZendaTro.GeneralReward reward)
	{
		// TournamentUtil builds the colored model under TrophyRewardView; the same shared
		// TrophyRewardView goes into the list as for cups.
		_TrophyModel = TournamentUtil.CreateTrophy(reward.TrophyModelName, true, reward.TrophyModelPrimaryColor, reward.TrophyModelSecondaryColor, this.TrophyRewardView.transform, TournamentUtil.TROPHY_SCALE, TournamentUtil.TROPHY_POSITION);
		_Views.Add(this.TrophyRewardView);
	}

	/// <summary>
	/// One view per template ID, with no cap, each on its own new GameObject.
	/// </summary>
	private void CreatePlayerCardTemplateViews(List<string> players)
	{
		if (players != null)
		{
			foreach (string id in players)
			{
				GameObject obj = new GameObject("PlayerCardView");

				obj.AddComponent<RectTransform>();
				obj.AddComponent<TemplateCardRewardView>().SetTemplateID(id);
				_Views.Add(obj.GetComponent<TemplateCardRewardView>());
			}
		}
	}

	private void CreatePlayerPackViews(GeneralRewardCardPackType type, List<PlayerData> players)
	{
		CreatePlayerCardViews(players);
	}
		
	/// <summary>
	/// Sits outside _Views, so it takes no slot and does not affect the layout; ClearViews disables
	/// it again.
	/// </summary>
	public void CreateBundleView(ZendaTro.RewardBundleTypes bundleType)
	{
		CardPackView.SetPackType(bundleType);
		CardPackView.Enabled = true;
	}

	public void CreateRewardViews(GeneralReward reward)
	{
		Reward = reward;
		_Views = new List<GeneralRewardView>();

		// Both early returns leave _Views empty, skip HideRankLabels and add no views.
		if (Cards == null)
			return;

		if (Cards.Length < 9)
			return;

    HideRankLabels();
		// The call order fixes list order and therefore slot order. Example: premium currency plus
		// 2 player cards gives 3 views, placed on Cards 1, 2 and 3 with the currency at 1.
		CreateCurrencyViews(reward.Currency, reward.BonusCurrency);
		CreateEnergyViews(reward.Energy);
		CreatePlayerCardViews(reward.PlayerCards);
    CreatePlayerCardViews(reward.BonusPlayerCards);
		CreateEnergyExtension(reward.EnergyExtension);
		CreatePlayerCardTemplateViews(reward.TemplateCardIDs);
		CreateTrophyRewardView(reward);

		switch (_Views.Count)
		{
			case 1:
				_Views[0].DuckToTarget(Cards[2]);
				break;
			case 2:
				_Views[0].DuckToTarget(Cards[6]);
				_Views[1].DuckToTarget(Cards[7]);
				break;
			case 3:
				_Views[0].DuckToTarget(Cards[1]);
				_Views[1].DuckToTarget(Cards[2]);
				_Views[2].DuckToTarget(Cards[3]);
				break;
			case 4:
				_Views[0].DuckToTarget(Cards[5]);
				_Views[1].DuckToTarget(Cards[6]);
				_Views[2].DuckToTarget(Cards[7]);
				_Views[3].DuckToTarget(Cards[8]);
				break;
			case 5:
				_Views[0].DuckToTarget(Cards[0]);
				_Views[1].DuckToTarget(Cards[1]);
				_Views[2].DuckToTarget(Cards[2]);
				_Views[3].DuckToTarget(Cards[3]);
				_Views[4].DuckToTarget(Cards[4]);
				break;
			case 0:
				break;
			default:
				// With more than five views, only the first five are docked and the rest stay
				// undocked.
				Debug.Assert(false, string.Format("'{0}' rewards in a GeneralReward object unsupported (Max '{1}').\nReward:{2}", _Views.Count, MAX_SUPPORTED_REWARDS, reward.ToString()));
				_Views[0].DuckToTarget(Cards[0]);
				_Views[1].DuckToTarget(Cards[1]);
				_Views[2].DuckToTarget(Cards[2]);
				_Views[3].DuckToTarget(Cards[3]);
				_Views[4].DuckToTarget(Cards[4]);
				break;
		}
	}
}
