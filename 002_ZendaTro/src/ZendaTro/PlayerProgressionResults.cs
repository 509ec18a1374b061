using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// What a fusion did to a card.
    /// </summary>
    public class PlayerProgressionResults
    {
        public bool success;
        public double xpDelta;
        public int levelDelta;
        public SortedDictionary<SkillTypes, double> skillsDeltas;
    }
}
