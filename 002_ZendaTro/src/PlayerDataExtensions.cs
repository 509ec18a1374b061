using ZendaTro.Util;
using System;
using System.Collections.Generic;
using System.Linq;

public static class PlayerDataExtensions
{
    /// <summary>
    /// Throws KeyNotFoundException if the player's role has no entry in the mapping.
    /// </summary>
    public static bool IsValidSlot(this ZendaTro.PlayerData player, ZendaTro.TeamSlotType slot)
    {
        List<ZendaTro.TeamSlotType> s = ZendaTro.PlayerDefs.Mappings.PlayerRoleToTeamSlot[player.role];
        return s.Contains(slot);
    }

    /// <summary>
    /// Gets the player level based on current xp
    /// </summary>
    /// <returns>The level.</returns>
    /// <param name="data">PlayerLevelsData.</param>
    public static int GetLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData data)
    {
        return data.GetLevel(player.levelCurve, player.xp);
    }

    /// <summary>
    /// Return the player level based on the provided xp
    /// </summary>
    /// <returns>The level.</returns>
    /// <param name="data">PlayerLevelsData.</param>
    /// <param name="xp">Xp.</param>
    public static int GetLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData data, double xp)
    {
        return data.GetLevel(player.levelCurve, xp);
    }

    /// <summary>
    /// Gets the required xp for the next level.
    /// ie  L3 = 100xp, L4 = 120xp => 120 - 100 = 20xp for next level up.
    /// </summary>
    /// <returns>The required xp for next level.</returns>
    /// <param name="data">Data.</param>
    public static double GetRequiredXpForNextLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData data)
    {
        // Example: at level 3 needing 100 xp and level 4 needing 120 xp, this returns 20.
        int curLevel = data.GetLevel(player.levelCurve, player.xp);
        int nextLevel = curLevel + 1;
        return data.GetRequiredXpForLevel(player.levelCurve, nextLevel) - data.GetRequiredXpForLevel(player.levelCurve, curLevel);
    }

    /// <summary>
    /// Gets the total required xp for the next level
    /// ie L3 = 100xp, L4 = 120xp. => 100xp + 20xp = 120xp
    /// </summary>
    /// <returns>The total required xp for next level.</returns>
    /// <param name="data">Data.</param>
    public static double GetTotalRequiredXpForNextLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData data)
    {
        int level = data.GetLevel(player.levelCurve, player.xp);
        ++level; // next level
        return data.GetRequiredXpForLevel(player.levelCurve, level);
    }

    public static float GetTotalRequiredXpForNextLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData levelsData, double xp)
    {
        int level = levelsData.GetLevel(player.levelCurve, xp);
        ++level; // next level
        return (float)levelsData.GetRequiredXpForLevel(player.levelCurve, level);
    }

    /// <summary>
    /// Gets the current player xp toward next level.
    /// ie  L3 = 100xp, current = 350, next lvl = 500 => 350 - 100 = 250
    /// </summary>
    /// <returns>The current xp to next level.</returns>
    /// <param name="data">Data.</param>
    public static double GetCurrentXpToNextLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData data)
    {
        int curLevel = data.GetLevel(player.levelCurve, player.xp);
        // Example: level 3 starts at 100 xp, so 350 xp gives 250 toward the next level.
        return player.xp - data.GetRequiredXpForLevel(player.levelCurve, curLevel);
    }

    /// <summary>
    /// Adds xp to player. If player is at max level, xp is capped
    /// at the xp required for the max level.
    /// </summary>
    /// <param name="xpGain">Xp gain.</param>
    public static void AddXp(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData levelsData, ZendaTro.PlayerCardGenData cardGenData, double xpGain)
    {
        // Read before the xp is added; an Ace gets the evolved bonus levels in this cap.
        int maxLevel = player.GetMaxPotentialLevel(cardGenData);
        player.xp += xpGain;
        // Checked after adding, so any gain that reaches or passes the cap snaps xp to the cap's
        // required xp and the excess is dropped.
        if (player.IsPlayerAtMaxLevelForRank(levelsData, cardGenData))
        {
            player.xp = levelsData.GrowthCurves[player.levelCurve][maxLevel]; //xp required at maxLevel
        }
    }

    /// <summary>
    /// This function overrides the skill value that was propagated by the SkillBuilder during
    /// card generation.  This should not be used as a means to modify values during gameplay.
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="newValue"></param>
    public static void OverrideSkillValue(this ZendaTro.PlayerData player, ZendaTro.SkillTypes skill, int newValue)
    {
        player.skills[skill] = newValue;
    }

    /// <summary>
    /// Returns whether or not the player is at max level for rank/potential based.
    /// </summary>
    /// <returns><c>true</c>, if player at max level for rank was ised, <c>false</c> otherwise.</returns>
    public static bool IsPlayerAtMaxLevelForRank(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData levelsData, ZendaTro.PlayerCardGenData cardGenData)
    {
        return player.GetLevel(levelsData) >= player.GetPlayerMaxLevel(cardGenData);
    }

    /// <summary>
    /// Gets the player max level based on potential + evolution level
    /// </summary>
    /// <returns>The player max level.</returns>
    public static int GetPlayerMaxLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerCardGenData cardGenData)
    {
        int bonus = 0;
        // Uses >= so any evolution state at or above Ace gets the bonus, while
        // GetMaxPotentialLevel adds it only for Ace exactly.
        if (player.evolutionState >= ZendaTro.EvolutionState.Ace)
        {
            bonus = cardGenData.EvolvedBonusLevels;
        }
        // Example: 30 potential levels plus 5 evolved bonus levels gives a max level of 35.
        return cardGenData.TotalPotentialLevels + bonus;
    }

    /// <summary>
    /// Gets the required xp for max level based on max potentual and evolution.
    /// </summary>
    public static double GetXpRequiredForMaxLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData levelsData, ZendaTro.PlayerCardGenData cardGenData)
    {
        int maxLevel = player.GetMaxPotentialLevel(cardGenData);
        return levelsData.GrowthCurves[player.levelCurve][maxLevel];
    }

    /// <summary>
    /// Gets wether or not the player has reached max evolution potential (Ace)
    /// </summary>
    /// <returns></returns>
    public static bool HasReachedMaxEvolutionPotential(this ZendaTro.PlayerData player)
    {
        if (player.evolutionState >= ZendaTro.EvolutionState.Ace)
            return true;
        else
            return false;
    }

    public static double GetTotalSkillPoints(this ZendaTro.PlayerData player)
    {
        double totalSP = 0.0;

        foreach (KeyValuePair<ZendaTro.SkillTypes, double> kvp in player.skills)
        {
            totalSP += kvp.Value;
        }

        return totalSP;
    }

    public static void OverwriteSkillValue(this ZendaTro.PlayerData player, ZendaTro.SkillTypes skillKey, double newValue)
    {
        player.skills[skillKey] = newValue;
    }

    public static int GetMaxPotentialLevel(this ZendaTro.PlayerData player, ZendaTro.PlayerCardGenData cardGenData)
    {
        // Adds the bonus only when the state equals Ace, unlike GetPlayerMaxLevel, which uses >=.
        var retVal = cardGenData.TotalPotentialLevels;

        // add in additional levels if we're an ace
        if (player.evolutionState == ZendaTro.EvolutionState.Ace)
            retVal += cardGenData.EvolvedBonusLevels;

        return retVal;
    }

    public static float GetStatBarFillPercentageForXP(this ZendaTro.PlayerData player, ZendaTro.PlayerLevelsData levelsData, ZendaTro.PlayerCardGenData cardGenData, double xp)
    {
        int playerLevel = levelsData.GetLevel(player.levelCurve, xp);
        int nextLevel = playerLevel + 1;
        int maxLevel = player.GetMaxPotentialLevel(cardGenData);

        // At the max level the bar is full, which also avoids reading the curve past the max
        // level.
        if (playerLevel == maxLevel)
        {
            return 1f;
        }

        double baselineXpForLevel = levelsData.GetRequiredXpForLevel(player.levelCurve, playerLevel);
        double curXpForUI = xp - baselineXpForLevel;
        double requiredXpForUI = levelsData.GetRequiredXpForLevel(player.levelCurve, nextLevel) - baselineXpForLevel;
        // Fraction of the current level done: with levels at 100 and 200 xp, 150 xp gives 0.5.
        return (float)(curXpForUI / requiredXpForUI);
    }
}
