/*
 * Animates one player card from its pre-upgrade snapshot to the upgraded player data. The
 * constructor copies the original level, XP and skill values from a stat comparer, maps the card's
 * StatA to StatE children to skill types, and then draws the card with the original values. The
 * level bar coroutine advances a running displayed XP by one fodder card's share at a time, and
 * the stat coroutine stamps each changed skill. Level, bar fill and max level all come from the
 * game state manager's tuning data.
 */
using UnityEngine;
using ZendaTro;
using System;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;

public class PresentationCardView
{
    private PlayerCardView _playerCardView;
    private PlayerData _playerData;
    private Animation _sceneAnimation;

    // initial values prior upgrade
    private int _originalLevel;
    private int _originalMaxLevel;
    private double _originalXP;
    private List<SkillTypes> _orderedSkillTypes;
    private Dictionary<SkillTypes, int> _originalSkillValues;

    // player card stat behaviours
    private Dictionary<SkillTypes, PlayerCardStatBehaviour> _statBehaviourDict;

    private double _displayedXP;
    private int _displayedLevel;

    private const float STAT_UPGRADE_DELAY = 0.4f;

    /// <summary>
    /// Order matters here: UpdateView draws the new player data, and then ShowOriginalStatsOnCard
    /// overwrites the stats and level bar with the snapshot, so the presentation starts from
    /// pre-upgrade values.
    /// </summary>
    public PresentationCardView(PlayerCardView pCardView, PlayerCardStatComparer statComparer, Animation sceneAnimation, CardTypes.CardInitParams initParams = null)
    {
        _playerCardView = pCardView;
        _sceneAnimation = sceneAnimation;
        _playerData = statComparer.PData;

        _originalLevel = statComparer.OriginalLevel;
        _originalMaxLevel = statComparer.OriginalMaxLevel;
        _originalXP = statComparer.OriginalXP;
        _orderedSkillTypes = statComparer.OrderedSkillTypes;
        _originalSkillValues = statComparer.OriginalSkillValues;

        _displayedXP = _originalXP;
        _displayedLevel = _originalLevel;

        FindAndSetupPlayerCardStatBehaviours();

        pCardView.UpdateView(_playerData, initParams);
        ShowOriginalStatsOnCard();
    }

    /// <summary>
    /// Level bar portion of train presentation
    /// </summary>
    public IEnumerator PlayLevelBarPresentation(int fodderCardCount, bool isFinal)
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        var cardGenData = Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[_playerData.rank];

        // Each call moves the bar by an even, truncated share of the total gain. For example, a
        // gain of 100 over 3 cards gives 33 per card, and the final card's snap shows the rest.
        int totalXPGained = (int)(_playerData.xp - _originalXP);
        int xpToDistribute = (int)((float)totalXPGained / (float)fodderCardCount);

        double initialXP = _displayedXP;

        // The outer loop runs one pass per level crossed. Each pass sweeps toward the XP needed
        // for the next level, so a share that spans a level-up fills the bar to the top and then
        // starts a new sweep.
        while ((_displayedXP - initialXP) < xpToDistribute)
        {
            // Sweep time scales with the unfilled part of the bar: a bar with a fill of 0.4 takes
            // 0.5 × 0.6 = 0.3 seconds to fill.
            float duration = 0.5f * (1 - _playerData.GetStatBarFillPercentageForXP(playersLevelData, cardGenData, _displayedXP));

            float endXP = _playerData.GetTotalRequiredXpForNextLevel(playersLevelData, _displayedXP);

            float timer = 0;
            float startingXP = (float)_displayedXP;

            float t = 0;

            while (t != 1f)
			{
				t = Mathf.Clamp01(timer / duration);

                _displayedXP = Mathf.Lerp(startingXP, endXP, t);

				timer 	+= Time.deltaTime;

                // Stops once this card's share is passed, before drawing, so the bar never shows
                // XP beyond the share.
                if ((_displayedXP - initialXP) > xpToDistribute)
                {
                    t = 1f;
                    break;
                }

                _playerCardView.SetLevelBarVisuals(GetLevelForXP(_displayedXP), _originalMaxLevel, GetBarFillPercent(_displayedXP));
                
                yield return null;
            }
        }

        // Resets to the exact share boundary so overshoot from the last frame doesn't carry into
        // the next card's starting point.
        _displayedXP = initialXP + xpToDistribute;

        if (isFinal)
        {
            _playerCardView.SetLevelBarVisuals(GetLevelForXP(_playerData.xp), _originalMaxLevel, GetBarFillPercent(_playerData.xp));
        }

        yield break;
    }

    /// <summary>
    /// Playes stat upgrade each stat boost
    /// </summary>
    public IEnumerator PlayStatUpgradePresentation()
    {
        var alpha = new string[] { "A", "B", "C", "D", "E" };

        int count = 0;

        // Skills are walked in display order and only changed ones animate; a skill going from 50
        // to 53 gets a delta of 3. The stamp sound suffix counts changed skills rather than
        // positions, so the first change always plays the A sound.
        foreach (var skillType in _orderedSkillTypes)
        {
            int originalSkillVal = _originalSkillValues[skillType];
            int newSkillVal = (int)_playerData.ro_skills[skillType];

            if (originalSkillVal != newSkillVal)
            {
                int skillValDelta = (newSkillVal - originalSkillVal);

                PlayerCardStatBehaviour statBehaviour = _statBehaviourDict[skillType];
                statBehaviour.Setup(skillValDelta, newSkillVal);
                statBehaviour.PlayStatUpgradeAnimation(_sceneAnimation);

                AudioController.Play("CardStatStamp" + alpha[count]);
                count++;

                yield return new WaitForSeconds(STAT_UPGRADE_DELAY);
            }
        }
    }

    /// <summary>
    /// Updates view post combine, as combine only has single bar progression
    /// </summary>
    public void PostCombine_UpdateView()
    {
        // Combine shows a single bar pass, so it jumps straight to the final XP. It uses the
        // maximum potential level from card generation data rather than the stored original max.
        _playerCardView.SetLevelBarVisuals(GetLevelForXP(_playerData.xp), GetMaxPlayerLevel(), GetBarFillPercent(_playerData.xp));
    }


    private void FindAndSetupPlayerCardStatBehaviours()
    {
        Debug.Assert(_playerCardView != null, "No playerCardView set for stat comparer!");

        // have to get card stat behaviours and set up the mapping!
        _statBehaviourDict = new Dictionary<SkillTypes, PlayerCardStatBehaviour>();

        var alpha = new string[] { "A", "B", "C", "D", "E" };

        // Children StatA to StatE bind by index to the first five ordered skill types. The card
        // therefore needs all five children, and the list needs at least five entries.
        for (int i = 0; i < alpha.Length; i++)
        {
            var statObject = _playerCardView.transform.FindChild(string.Format("Stat{0}", alpha[i]));
            var statBehaviour = statObject.gameObject.GetComponent<PlayerCardStatBehaviour>();
            _statBehaviourDict.Add(_orderedSkillTypes[i], statBehaviour);
        }
    }

    /// <summary>
    /// XP bar, Progress bar, Player skill values
    /// </summary>
	public void ShowOriginalStatsOnCard()
	{
		_orderedSkillTypes.ForEach(delegate(SkillTypes skillType)
		{
			_playerCardView.SetSkillStatVal(skillType, _originalSkillValues[skillType]);
		});

        _playerCardView.SetLevelBarVisuals(_originalLevel, _originalMaxLevel, GetBarFillPercent(_originalXP));
	}


    private int GetCurrentPlayerLevel()
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        var cardGenData = Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[_playerData.rank];

        return _playerData.GetLevel(playersLevelData);
    }

    private int GetMaxPlayerLevel()
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        var cardGenData = Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[_playerData.rank];

        return _playerData.GetMaxPotentialLevel(cardGenData);
    }

    private float GetBarFillPercent(double xp)
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        var cardGenData = Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[_playerData.rank];

        return _playerData.GetStatBarFillPercentageForXP(playersLevelData, cardGenData, xp);
    }

    private int GetLevelForXP(double xp)
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        return _playerData.GetLevel(playersLevelData, xp);
    }

    /// <summary>
    /// Compares the snapshot level with the level from the player's current XP, so any XP gain that
    /// crosses a level boundary counts as a level-up.
    /// </summary>
    public bool DidLevelUp()
    {
        var playersLevelData = Manager<GameStateManager>.Instance.tuning.playerlevels;
        return _originalLevel != _playerData.GetLevel(playersLevelData);
    }
}
