/*
 * Holds per-rank distributions for random teams and reads them by hand from JSON. These are the
 * chance of each rank, the evolution chance, and Gaussian parameters for the percentage of maximum
 * XP, plus a rating scale. ReadJson matches property names to fields and uses
 * ItemRanksDict<T>.ReadJson for each per-rank table.
 */
using System;
using Newtonsoft.Json;

namespace ZendaTro
{
	public class RandomTeamDists
	{	
		public ItemRanksDict<int> RankChance;
		public ItemRanksDict<float> EvoChance;
		public ItemRanksDict<RandomExtensions.GaussianParams> RankPercentOfMaxXp;
		/// <summary>
		/// Stays at 1.0 when RatingScale is absent from the JSON.
		/// </summary>
		public double RatingScale = 1.0d;
	
		public static RandomTeamDists ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			RandomTeamDists s = new RandomTeamDists();
	
			string sPropertyName;
	
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					sPropertyName = reader.Value.ToString();
					switch(sPropertyName)
					{
						case "RankChance":
						{
							s.RankChance = ItemRanksDict<int>.ReadJson(reader, objectType, existingValue, serializer, null);
							break;
						}
						case "EvoChance":
						{
							s.EvoChance = ItemRanksDict<float>.ReadJson(reader, objectType, existingValue, serializer, null);
							break;
						}
						case "RankPercentOfMaxXp":
						{
							// Only the Gaussian table gets an element reader,
							// GaussianParams.ReadJson. The int and float tables pass null.
							s.RankPercentOfMaxXp = ItemRanksDict<RandomExtensions.GaussianParams>.ReadJson(reader, objectType, existingValue, serializer, RandomExtensions.GaussianParams.ReadJson);
							break;
						}
						case "RatingScale":
						{
							s.RatingScale = JsonDeserializer.DeserializeValue<double>(reader);
							break;
						}
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
	
			return s;
		}
	}
}
