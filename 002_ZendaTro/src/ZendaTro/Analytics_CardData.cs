/*
 * Builds a flat analytics record from one PlayerData, copying its name, id, rank, evolution state,
 * xp and skills when constructed.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZendaTro
{
    public class Analytics_CardData
    {
        public string Name;
        public string DocId;
        public ItemRank Rank;
        public EvolutionState EvoState;
        public double xp;
        public Dictionary<SkillTypes, double> Skills;

        public Analytics_CardData(PlayerData playerData)
        {
            // Joins the names with one space; a null part becomes empty, so null and "B" give "
            // B".
            Name = playerData.firstName + " " + playerData.lastName;
            DocId = playerData._id;
            Rank = playerData.rank;
            EvoState = playerData.evolutionState;
            xp = playerData.xp;
            Skills = playerData.ro_skills.ToDictionary();
        }
    }
}
