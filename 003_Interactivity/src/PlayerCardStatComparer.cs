/*
 * Records a player's level, maximum potential level, XP and five skill values at the moment it is
 * constructed. The results screen passes these snapshots to the upgrade presentation. The level
 * values come from tuning that the game state manager holds, so that tuning must already be
 * loaded.
 */
using System.Collections.Generic;
using ZendaTro;
using dalnevex.soccer;

public class PlayerCardStatComparer {

	public Dictionary<SkillTypes, int> OriginalSkillValues { get; private set; }
	public int OriginalLevel { get; private set; }
	public int OriginalMaxLevel { get; private set; }
	public double OriginalXP { get; private set; }
	public List<SkillTypes> OrderedSkillTypes { get; private set; }
	public PlayerData PData { get; private set; }

	public PlayerCardStatComparer(PlayerData pData) {
		PData = pData;
		PlayerLevelsData playerLevelsData = Manager<GameStateManager>.Instance.tuning.playerlevels;
		PlayerCardGenData playerCardGenData = Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[PData.rank];
		OriginalLevel = PData.GetLevel(playerLevelsData);
		OriginalMaxLevel = PData.GetMaxPotentialLevel(playerCardGenData);
		OriginalXP = PData.xp;
		OriginalSkillValues = new Dictionary<SkillTypes, int>();
		// This list sets which skills are captured and the order they are shown in. Dictionary.Add
		// throws on a repeated key, so every entry must be unique.
		OrderedSkillTypes = new List<SkillTypes> { SkillTypes.Agility , SkillTypes.Speed, SkillTypes.Power, SkillTypes.Vision, SkillTypes.Awareness };
		foreach (SkillTypes skillType in OrderedSkillTypes) {
			OriginalSkillValues.Add(skillType, (int)PData.ro_skills[skillType]);
		}
	}
}
