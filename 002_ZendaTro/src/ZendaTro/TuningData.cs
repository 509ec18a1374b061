/*
 * Holds every loaded tuning section as a typed property and keeps each section's parsed document
 * wrapper by key. LoadTuningDocs walks a JSON object of sections and calls LoadTuningDoc for each
 * key listed in sections. LoadTuningDoc deserializes the text as DBDoc of the mapped type, copies
 * its Data field into the property named like the key, and caches the wrapper in docs. GetDocInfo
 * exposes those cached wrappers for comparing ids and revisions, and Serialize writes them all to
 * a file.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro.Util;
using dortelor.tech;

namespace ZendaTro
{
	[JsonObject(MemberSerialization.OptOut)]
	public class TuningData : ITuningData
	{
		/// <summary>
		/// Maps each section key to the type its Data is read as. The key must also match a
		/// property name exactly, since LoadTuningDoc finds the property by that string.
		/// </summary>
		public static Dictionary<string, System.Type> sections = new Dictionary<string, System.Type>()
		{
			{"textbibles", typeof(AssetBundleData)},
			{"teamnames", typeof(TeamNamesData)},
			{"prices", typeof(PricesData)},
			{"cardpacks", typeof(CardPacksData)},
			{"playerdb", typeof(PlayerDBData)},
			{"rewardgenerator", typeof(RewardGeneratorTuningData)},
			{"playerlevels", typeof(PlayerLevelsData)},
			{"playermeshes", typeof(PlayerMeshAssetBundleData)},
			{"interactivitytunables", typeof(SwrveableInteractivityTunables)},
			{"matchupinfotunables", typeof(MatchupInfoTunables)},
			{"welcomeflow", typeof(WelcomeFlow)},
			{"dailytrophy", typeof(DailyTrophyTuningData)},
			{"dailyreward", typeof(DailyRewardTuningData)},
			{"storeoffers", typeof(StoreOfferTuningData)},
			{"cupmode", typeof(CupModeTuningData)},
			{"quickmatch", typeof(QuickMatchTuningData)},
			{"tournament", typeof(TournamentTuningData)},
			{"clientdisplay", typeof(ClientDisplayData)},
			{"matchflow", typeof(MatchFlowData)},
			{"ladderrewards", typeof(LadderRewardData)},
			{"cardcatalog", typeof(CardCatalogData)},
			{"texturedb", typeof(TextureDBData)},
			{"ratingprompt", typeof(RatingPromptData)},
			{"achievements", typeof(AchievementTuningData)},
			{"opponentdifficulty", typeof(OpponentDifficultyData)},
			{"marketing", typeof(MarketingTuningData)}
		};

		public TuningData() {
			docs = new hhDictionary<string, BaseDBDoc>();
		}

		/// <summary>
		/// Filled only by LoadTuningDoc. As a private field under OptOut, it is not part of this
		/// object's own JSON; Serialize writes it separately.
		/// </summary>
		private hhDictionary<string, BaseDBDoc> docs;

		public BaseDBDoc GetDocInfo(string key) {
			BaseDBDoc doc = null;
			docs.TryGetValue(key, out doc); 
			return doc;
		}
		
		public TextureDBData texturedb { get; set; }
		public CardCatalogData cardcatalog { get; set; }
		public LadderRewardData ladderrewards { get; set; }
		public AssetBundleData textbibles { get; set; }
		public TeamNamesData teamnames { get; set; }
		public PricesData prices { get; set; }
		public CardPacksData cardpacks { get; set; }
		public PlayerDBData playerdb { get; set; }
		public RewardGeneratorTuningData rewardgenerator { get; set; }
		public PlayerLevelsData playerlevels { get; set; }
		public PlayerMeshAssetBundleData playermeshes { get; set; }
		public SwrveableInteractivityTunables interactivitytunables { get; set; }
		public MatchupInfoTunables matchupinfotunables { get; set; }
		public DailyTrophyTuningData dailytrophy { get; set; }
		public DailyRewardTuningData dailyreward { get; set; }
		public StoreOfferTuningData storeoffers { get; set; }
		public CupModeTuningData cupmode { get; set; }
		
		public QuickMatchTuningData quickmatch { get; set; }
		public WelcomeFlow welcomeflow { get; set; }
		public ClientDisplayData clientdisplay { get; set; }
		public TournamentTuningData tournament { get; set; }
		public MatchFlowData matchflow { get; set; }
		public RatingPromptData ratingprompt { get; set; }
		public AchievementTuningData achievements { get; set; }
		public OpponentDifficultyData opponentdifficulty { get; set; }
		public MarketingTuningData marketing { get; set; }
		public CharacterGenerator charactergenerator { get; set; }
		public PlayerRegionsData playerregions { get; set; }

		/// <summary>
		/// Static, so loads from all TuningData instances and threads run one at a time.
		/// </summary>
		static object LoadTuningDocLock = new object();
		public static void LoadTuningDoc(TuningData tuning, System.IO.TextReader sr, string section, System.Type docType)
		{
			lock(LoadTuningDocLock)
			{
				// TickCount is in milliseconds, so the last log line prints the milliseconds this
				// section took.
				int seconds = System.Environment.TickCount;
				System.Console.WriteLine("LoadTuningDoc:" + section);
				// Builds the closed type DBDoc<docType> at run time, because the section type is
				// only known here as a System.Type.
				System.Type doc = typeof(DBDoc<>).MakeGenericType(new[] { docType });
				object parsedDoc = null;
				using (JsonTextReader reader = new JsonTextReader(sr))
				{
					JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
					parsedDoc = serializer.Deserialize(reader, doc);
				}
				System.Reflection.PropertyInfo prop = tuning.GetType().GetProperty(section);
				// A section with no matching property is logged and dropped, and its doc is not
				// cached, so GetDocInfo returns null for it.
				if(prop != null)
				{
					object data = doc.GetField("Data").GetValue(parsedDoc);
					prop.SetValue(tuning, data, null);
					tuning.docs[section] = (BaseDBDoc)parsedDoc;
				}
				else
				{
					System.Console.WriteLine("Error: No Doc Field " + section);
				}
				System.Console.WriteLine("LoadTuningDoc:" + section + ":" + (System.Environment.TickCount - seconds));
			}
		}

		/// <summary>
		/// Keys are loaded in the order they appear, and unknown keys are only logged. Loading a
		/// key again in a later call overwrites both the earlier property value and the cached doc.
		/// </summary>
		public static void LoadTuningDocs(TuningData tuningData, JObject getTuningResults)
		{
			JsonSerializerSettings settings = SerializerSettings.ReaderSettings;

			foreach (var element in getTuningResults)
			{
				string key = element.Key;

				if (sections.ContainsKey(key))
				{
					System.Type type = sections[key];
					LoadTuningDoc(tuningData, new System.IO.StringReader(element.Value.ToString()), key, type);
				}
				else
				{
					Util.Debug.Log("Trying to load unknown tuning section: " + key, new object[0]);
				}
			}
		}

		/// <summary>
		/// tuningKey is used as the file path. The output is the docs dictionary, indented, not the
		/// typed properties.
		/// </summary>
		public void Serialize(string tuningKey)
		{
			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(tuningKey))
			using (JsonTextWriter writer = new JsonTextWriter(sw))
			{
				JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.WriterSettings);
				writer.Formatting = Formatting.Indented;
				serializer.Serialize(writer, docs);
			}
		}
	}
}
