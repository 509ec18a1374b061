using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
	/// <summary>
	/// Only fields marked JsonProperty are serialized, so the AtlasImage constructor values come
	/// only from JSON property names matching its parameters.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class StoreOfferTuningData
	{
		[JsonProperty]
		public dortelor.tech.hhDictionary<string, OfferData> OffersList;

		[JsonProperty]
		public dortelor.tech.hhDictionary<string, OfferView> OfferViewsList;

		[JsonProperty]
		public dortelor.tech.hhDictionary<string, LadderReward> RewardsList;

		/// <summary>
		/// Offers are keyed by name in OffersList; Reward names an entry in RewardsList and
		/// PackView names an entry in OfferViewsList.
		/// </summary>
		public class OfferData
		{
			[JsonProperty] public bool Repeat; //Whether or not this offer will repeat daily starting with the StartTime
			[JsonProperty] public DateTime StartTime; //the date that this offer will start on and every day afterwards if repeatDaily is turned on
			[JsonProperty] public DateTime EndTime; //the date this offer will expire on
			[JsonProperty] public TimeSpan Frequency; //How often this offer occurs relative to the start time. 24 hours for repeat daily
			[JsonProperty] public TimeSpan OfferLimit; //How long the offer lasts. 24 hours for repeat daily.
			[JsonProperty] public string Reward; //The name of the reward ie. OfferOfTheDay_Piginator_10Sapphire
			[JsonProperty] public string IAPStoreItem; //The name of the item in the IAP
			[JsonProperty] public string StoreTab; //The tab that this item is in
			[JsonProperty] public string OfferTitle; //The title to show on the offers list
			[JsonProperty] public string OfferDesc; //The description to show on the offers list
			[JsonProperty] public string NotifMsg; //The notification message to send
			[JsonProperty] public string PackView; //The view key to use
			[JsonProperty] public int Priority; //The order in which the offers appear in the team selection window
		}
		
		/// <summary>
		/// Has no parameterless constructor, so Json.NET fills it through the constructor by
		/// matching atlasName and imageName.
		/// </summary>
		public class AtlasImage
		{
			public string AtlasName;
			public string ImageName;

			public AtlasImage(string atlasName, string imageName)
			{
				AtlasName = atlasName;
				ImageName = imageName;
			}
		}

		public class OfferView
		{
			/// <summary>
			/// Colours are byte lists, one byte per channel.
			/// </summary>
			[JsonProperty] public List<byte> PrimaryColor;
			[JsonProperty] public List<byte> BackgroundColor;
			[JsonProperty] public List<byte> FrameColor;
			[JsonProperty] public List<byte> FXColour;
			[JsonProperty] public string FXType;
			[JsonProperty] public string SaleSealImage; // This is the common name e.g 5_discuount_new
			[JsonProperty] public string BuyButtonText;
			[JsonProperty] public string PriceButtonTest;
			[JsonProperty] public bool DisplayInTopBar;
			[JsonProperty] public string SaleDesc;
			[JsonProperty] public bool ShowTimer;
			[JsonProperty] public string Title;
			[JsonProperty] public AtlasImage BackgroundImage;
			[JsonProperty] public bool ShowSeal;
			[JsonProperty] public string ExpiredOfferLoc; //Puts in the name of the pack that just ended.
		}
	}
}
