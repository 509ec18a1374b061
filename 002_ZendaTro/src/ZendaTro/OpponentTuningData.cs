/*
 * Holds opponent difficulty tuning: team distributions per difficulty name and a colour table with
 * a default.
 */
using System.Collections.Generic;
using dortelor.tech;

namespace ZendaTro
{
    public class OpponentDifficultyColourData
    {
        public List<byte> DefaultColour;
        public dortelor.tech.hhDictionary<string, List<byte>> Colour;
    }

    public class OpponentDifficultyData
    {
        public dortelor.tech.hhDictionary<string, RandomTeamDists> Difficulty;
        public OpponentDifficultyColourData ColourData;


        /// <summary>
        /// Returns a new colour built from the entry for diff, or from DefaultColour when diff has
        /// no entry, so any unlisted name still gets a colour.
        /// </summary>
        public ColorData GetColour( string diff )
        {
            ColorData ret = new ColorData();
            if(ColourData.Colour.ContainsKey(diff))
            {
                ret.setFromArray(ColourData.Colour[diff]);
            }
            else 
            {
                ret.setFromArray(ColourData.DefaultColour);
            }
            return ret;
        }
    }
}
