/*
 * Picks character part ids for named sockets from JSON-loaded tuning lists, and keeps dependent
 * sockets in step when a part changes. CharacterAssetWranglerData holds per-socket part lists plus
 * skin-colour, rank and role filter lists. It returns either a random allowed part or an
 * associated part chosen from pairing rules keyed by a socket's combined id. A CharacterSocket
 * with an associated socket subscribes, through a CharacterSocketObserver, to that socket's
 * attached event. Attaching a part upstream then makes the dependent socket ask the wrangler for a
 * matching part and raise its own event in turn. The serialised types read JSON with hand-written
 * token loops, and CharacterGenerator bundles wrangler, texture and character data behind a
 * Json.NET converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using dortelor.tech;
using Newtonsoft.Json;
using UnityEngine;

namespace ZendaTro
{
    /// <summary>
    /// One pairing rule: when the observed socket holds targetPartId, associatedPartId becomes a
    /// candidate for the dependent socket whose combined id keys the rule's list in
    /// associatedPartLists.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AssociatedSocketData
    {
        [JsonProperty]
        public string associatedPartId;

        [JsonProperty]
        public string targetPartId;

        public AssociatedSocketData()
        {

        }

        public AssociatedSocketData(string a_associatedPartId, string a_targetPartId)
        {
            associatedPartId = a_associatedPartId;
            targetPartId = a_targetPartId;
        }

        /// <summary>
        /// Reads one object's properties token by token. A property name selects a field, an
        /// unknown name is skipped together with its value, and the matching EndObject ends the
        /// read. A StartObject token met on the first Read matches no case and is passed over.
        /// Nested values must be consumed whole by the helpers, or an inner EndObject would end
        /// this read early. If input runs out first, the fields read so far are returned.
        /// </summary>
        public static AssociatedSocketData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            AssociatedSocketData socket_data = new AssociatedSocketData();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch ((string)reader.Value)
                            {
                                case "associatedPartId":
                                    socket_data.associatedPartId = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "targetPartId":
                                    socket_data.targetPartId = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                default:
                                    reader.Skip();
                                    break;
                            }
                            break;
                        }
                    // This is the object's own closing brace, because every property value has
                    // already been consumed by a helper or by Skip.
                    case JsonToken.EndObject:
                        {
                            return socket_data;
                        }
                }
            }
            return socket_data;
        }
    };

    /// <summary>
    /// Names one socket on one character; its combined id is the key into the wrangler's part and
    /// associated-part tables.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CharacterSocketIdentifier
    {
        [JsonProperty]
        public string character;

        [JsonProperty]
        public string socket;

        public CharacterSocketIdentifier(string characterId, string socketId)
        {
            character = characterId;
            socket = socketId;
        }

        public CharacterSocketIdentifier() { }

        /// <summary>
        /// Joins the two ids with an underscore: character "hero" and socket "hat" give "hero_hat".
        /// String concatenation treats null as empty, so a null character gives "_hat".
        /// </summary>
        public string combinedId()
        {
            return character + "_" + socket;
        }

        /// <summary>
        /// Strings are immutable, so copying the references gives a fully independent identifier.
        /// </summary>
        public CharacterSocketIdentifier Clone()
        {
            return new CharacterSocketIdentifier(character, socket);
        }

        /// <summary>
        /// Same token loop as AssociatedSocketData.ReadJson, filling character and socket by name.
        /// </summary>
        public static CharacterSocketIdentifier ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CharacterSocketIdentifier socket_id = new CharacterSocketIdentifier();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch ((string)reader.Value)
                            {
                                case "character":
                                    socket_id.character = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "socket":
                                    socket_id.socket = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                default:
                                    reader.Skip();
                                    break;
                            }
                            break;
                        }
                    case JsonToken.EndObject:
                        {
                            return socket_id;
                        }
                }
            }
            return socket_id;
        }
    }

    /// <summary>
    /// Tuning tables for part selection. partLists maps a socket's combined id to its allowed
    /// parts. ethnicityPartLists, rankPartLists and rolePartLists are keyed by the ToString of a
    /// SkinColour, ItemRank or PlayerRole value and list the parts allowed for that value.
    /// associatedPartLists maps a dependent socket's combined id to its pairing rules.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CharacterAssetWranglerData
    {
        [JsonProperty]
        public SortedDictionary<string, List<string>> partLists = new SortedDictionary<string, List<string>>();

        [JsonProperty]
        public SortedDictionary<string, List<string>> ethnicityPartLists = new SortedDictionary<string, List<string>>();

        [JsonProperty]
        public SortedDictionary<string, List<string>> rankPartLists = new SortedDictionary<string, List<string>>();

        [JsonProperty]
        public SortedDictionary<string, List<string>> rolePartLists = new SortedDictionary<string, List<string>>();

        [JsonProperty]
        public SortedDictionary<string, List<AssociatedSocketData>> associatedPartLists = new SortedDictionary<string, List<AssociatedSocketData>>();

        public CharacterAssetWranglerData() { }

        /// <summary>
        /// Each dictionary-valued property is built by the JsonDeserializer helper with a per-value
        /// factory. The four part tables use plain string lists, and associatedPartLists uses
        /// AssociatedSocketData.ReadJson for its elements. A property that appears twice replaces
        /// the dictionary read earlier.
        /// </summary>
        public static CharacterAssetWranglerData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CharacterAssetWranglerData data = new CharacterAssetWranglerData();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch ((string)reader.Value)
                            {
                                case "partLists":
                                    JsonDeserializer.InstantiateMethod createList1 = delegate(JsonReader r, Type o, object e, JsonSerializer s) { return JsonDeserializer.DeserializeList<string>(r, o, e, s, null); };
                                    data.partLists = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<string>>, string, List<string>>(reader, objectType, existingValue, serializer, createList1);
                                    break;
                                case "ethnicityPartLists":
                                    JsonDeserializer.InstantiateMethod createList2 = delegate(JsonReader r, Type o, object e, JsonSerializer s) { return JsonDeserializer.DeserializeList<string>(r, o, e, s, null); };
                                    data.ethnicityPartLists = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<string>>, string, List<string>>(reader, objectType, existingValue, serializer, createList2);
                                    break;
                                case "rankPartLists":
                                    JsonDeserializer.InstantiateMethod createList3 = delegate (JsonReader r, Type o, object e, JsonSerializer s) { return JsonDeserializer.DeserializeList<string>(r, o, e, s, null); };
                                    data.rankPartLists = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<string>>, string, List<string>>(reader, objectType, existingValue, serializer, createList3);
                                    break;
                                case "rolePartLists":
                                    JsonDeserializer.InstantiateMethod createList5 = delegate (JsonReader r, Type o, object e, JsonSerializer s) { return JsonDeserializer.DeserializeList<string>(r, o, e, s, null); };
                                    data.rolePartLists = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<string>>, string, List<string>>(reader, objectType, existingValue, serializer, createList5);
                                    break;
                                case "associatedPartLists":
                                    JsonDeserializer.InstantiateMethod createAssociatedList = delegate(JsonReader r, Type o, object e, JsonSerializer s) { return JsonDeserializer.DeserializeList<AssociatedSocketData>(r, o, e, s, AssociatedSocketData.ReadJson); };
                                    data.associatedPartLists = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<AssociatedSocketData>>, string, List<AssociatedSocketData>>(reader, objectType, existingValue, serializer, createAssociatedList);
                                    break;
                                default:
                                    reader.Skip();
                                    break;
                            }
                            break;
                        }
                    case JsonToken.EndObject:
                        {
                            return data;
                        }
                }
            }
            return data;
        }

        /// <summary>
        /// Goes through Json.NET's default path, which uses the opted-in JsonProperty fields rather
        /// than the ReadJson above. The JSON text "null" yields null.
        /// </summary>
        public static CharacterAssetWranglerData Load(string json)
        {
            return JsonConvert.DeserializeObject<CharacterAssetWranglerData>(json);
        }

        /// <summary>
        /// A part qualifies only if it is in the socket's list and in all three filter lists for
        /// the given colour, rank and role; if any of those three lists is missing, nothing
        /// qualifies. Example: socket parts [a, b, c] with colour list [a, b], rank list [b, c] and
        /// role list [b] leave only [b]. There is no All or None wildcard here, unlike the
        /// associated lookup. Returns string.Empty when the socket key is absent or no part
        /// survives the filters.
        /// </summary>
        public string getRandomPartIdForSocket(CharacterSocketIdentifier socket, ItemRank rank, SkinColour color, PlayerRole role, hhRandom random)
        {
            List<string> partsForSocet = null;
            // A missing key leaves partsForSocet null, which the check below turns into the
            // empty-string result.
            partLists.TryGetValue(socket.combinedId(), out partsForSocet);

            if (partsForSocet != null && partsForSocet.Count > 0)
            {
                List<string> ethnicityPartList = null;
                List<string> rankPartList = null;
                List<string> rolePartList = null;
                ethnicityPartLists.TryGetValue(color.ToString(), out ethnicityPartList);
                rankPartLists.TryGetValue(rank.ToString(), out rankPartList);
                rolePartLists.TryGetValue(role.ToString(), out rolePartList);

                // only return part ids from this socket that are in the the appropriate part lists
                List<string> availableParts = (from tmpPartId in partsForSocet
                                               where
                                               ethnicityPartList != null &&
                                               rankPartList != null &&
                                               rolePartList != null &&
                                               ethnicityPartList.Contains(tmpPartId) &&
                                               rankPartList.Contains(tmpPartId) &&
                                               rolePartList.Contains(tmpPartId)
                                               select tmpPartId).ToList<string>();

                if (availableParts.Count > 0)
                {
                    string newPartId = availableParts[random.Next(0, availableParts.Count)];
                    // A null entry in the tuning list falls through to the string.Empty return.
                    if (newPartId != null)
                    {
                        return newPartId;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses one candidate from getCandidateAssociatedPartIdsForSocketAndPart, or returns
        /// string.Empty when no rule matches. OnNewSocketAttachment attaches the result directly,
        /// so an empty result clears the dependent socket.
        /// </summary>
        public string getAssociatedPartIdForSocketAndPart(CharacterSocketIdentifier associatedSocket, string observedPartId, ItemRank rank, SkinColour color, PlayerRole role, hhRandom random)
        {
            List<string> candidatePartIds = getCandidateAssociatedPartIdsForSocketAndPart(associatedSocket, observedPartId, color, rank, role);

            if (candidatePartIds.Count == 0)
            {
                return string.Empty;
            }

            return candidatePartIds[random.Next(0, candidatePartIds.Count)];
        }

        /// <summary>
        /// Collects associatedPartId from every rule stored under the dependent socket's combined
        /// id whose targetPartId equals the observed part. Colour All and rank None switch off
        /// their filter; otherwise both the target part and the associated part must appear in that
        /// value's list. Example: rules (x for t), (y for t) and (z for u) with observed part t
        /// give [x, y] before filtering. Duplicate rules produce duplicate entries.
        /// </summary>
        public List<string> getCandidateAssociatedPartIdsForSocketAndPart(CharacterSocketIdentifier associatedSocket, string observedPartId, SkinColour color = SkinColour.All, ItemRank rank = ItemRank.None, PlayerRole role = PlayerRole.None)
        {

            List<AssociatedSocketData> associatedPartsForSocket = null;
            associatedPartLists.TryGetValue(associatedSocket.combinedId(), out associatedPartsForSocket);

            List<string> candidatePartIds = new List<string>();

            if (associatedPartsForSocket != null)
            {
                foreach (AssociatedSocketData associatedTargetPair in associatedPartsForSocket)
                {
                    // Exact, case-sensitive string match; a null observedPartId matches only rules
                    // whose targetPartId is null.
                    if (associatedTargetPair.targetPartId == observedPartId)
                    {
                        List<string> ethnicityPartList = null;
                        List<string> rankPartList = null;
                        ethnicityPartLists.TryGetValue(color.ToString(), out ethnicityPartList);
                        rankPartLists.TryGetValue(rank.ToString(), out rankPartList);

                        // only return associated part ids that are in the the appropriate part lists
                        if (color == SkinColour.All || (
                            ethnicityPartList != null &&
                            ethnicityPartList.Contains(associatedTargetPair.targetPartId) &&
                            ethnicityPartList.Contains(associatedTargetPair.associatedPartId)))
                        {
                            // Rank None disables the rank filter the same way colour All disables
                            // the colour filter above.
                            if (rank == ItemRank.None || (
                                rankPartList != null &&
                                rankPartList.Contains(associatedTargetPair.targetPartId) &&
                                rankPartList.Contains(associatedTargetPair.associatedPartId)))
                            {
                                candidatePartIds.Add(associatedTargetPair.associatedPartId);
                            }
                        }
                    }
                }
            }
            return candidatePartIds;
        }
    }

    /// <summary>
    /// Bundles the three tuning objects a character is generated from. CharacterGeneratorConverter
    /// writes it as an object with wrangler, textures and character properties.
    /// </summary>
    [JsonConverter(typeof(CharacterGeneratorConverter))]
    public class CharacterGenerator
    {
        public CharacterGenerator() { }

        /// <summary>
        /// Each argument is JSON text for the matching tuning object.
        /// </summary>
        public CharacterGenerator(string textureWranglerTuning, string wranglerTuning, string characterTemplateTuning)
        {
            textures = TeamTextureWranglerData.Load(textureWranglerTuning);
            wrangler = CharacterAssetWranglerData.Load(wranglerTuning);
            // Must run last, because CombinedCharacterData.Load receives the texture and wrangler
            // data loaded just above.
            character = CombinedCharacterData.Load(characterTemplateTuning, textures, wrangler);
        }

        public CharacterGenerator(TeamTextureWranglerData textureWrangler, CharacterAssetWranglerData wranglerData, CombinedCharacterData characterData)
        {
            textures = textureWrangler;
            wrangler = wranglerData;
            character = characterData;
        }

        public CharacterAssetWranglerData wrangler { get; set; }
        public TeamTextureWranglerData textures { get; set; }
        public CombinedCharacterData character { get; set; }

        /// <summary>
        /// Hands each property to the matching type's ReadJson. A property absent from the JSON
        /// leaves that member null, since the parameterless constructor sets nothing.
        /// </summary>
        public static CharacterGenerator ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CharacterGenerator generator_data = new CharacterGenerator();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch ((string)reader.Value)
                            {
                                case "wrangler":
                                    generator_data.wrangler = CharacterAssetWranglerData.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "textures":
                                    generator_data.textures = TeamTextureWranglerData.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "character":
                                    generator_data.character = CombinedCharacterData.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                default:
                                    reader.Skip();
                                    break;
                            }
                            break;
                        }
                    case JsonToken.EndObject:
                        {
                            return generator_data;
                        }
                }
            }
            return generator_data;
        }

        /// <summary>
        /// Writes the members in the order wrangler, textures, character. Reading does not depend
        /// on that order, because ReadJson matches by name. Each member goes through the
        /// serializer, so its own attributes or converter decide its shape.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
   
            CharacterGenerator charGenValue = (CharacterGenerator)value;
            writer.WriteStartObject();
            writer.WritePropertyName("wrangler");
            serializer.Serialize(writer, charGenValue.wrangler);
            writer.WritePropertyName("textures");
            serializer.Serialize(writer, charGenValue.textures);
            writer.WritePropertyName("character");
            serializer.Serialize(writer, charGenValue.character);
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Connects CharacterGenerator's static ReadJson and WriteJson to Json.NET through the
    /// JsonConverter attribute on that class.
    /// </summary>
    public class CharacterGeneratorConverter : JsonConverter
    {
        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            CharacterGenerator.WriteJson(writer, value, serializer);
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return CharacterGenerator.ReadJson(reader, objectType, existingValue, serializer);
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Subclasses are accepted as well, but ReadJson always builds a plain
            // CharacterGenerator.
            return typeof(CharacterGenerator).IsAssignableFrom(objectType);
        }
    }

    /// <summary>
    /// Carries the socket whose part just changed to the handlers of its attached event.
    /// </summary>
    public class NewSocketEventArgs : EventArgs
    {
        public NewSocketEventArgs() { }

        public CharacterSocket socket { get; set; }
    }

    /// <summary>
    /// One socket on a character and the part attached to it. A socket with an associated socket is
    /// script managed: it observes that socket and replaces its own part whenever the associated
    /// socket's part changes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CharacterSocket : IDisposable, IOnNewSocketAttachment
    {
        [JsonProperty]
        public CharacterSocketIdentifier socketId;

        [JsonProperty]
        public string partId;

        [JsonProperty]
        public ColorData color = new ColorData();

        [JsonProperty]
        public TexturePoint offset = new TexturePoint();

        /// <summary>
        /// Subscription to associated's attached event; it is what makes OnNewSocketAttachment run.
        /// It must be disposed before associated is replaced, so the old socket stops driving this
        /// one.
        /// </summary>
        private CharacterSocketObserver<CharacterSocket> observeChange;
        public event NewSocketAttachment attached;

        /// <summary>
        /// The socket this one depends on. After ReadJson it is a separate object read from JSON,
        /// not the character's live socket; FixSocket swaps in the live one and subscribes to it.
        /// </summary>
        [JsonProperty]
        public CharacterSocket associated;

        [JsonProperty]
        public bool buildIntoMesh = true;

        [JsonProperty]
        public bool savePlayerSocketAssignment = false;

        public CharacterSocket()
        {
            // A socket built this way starts unmanaged; ReadJson and Clone build sockets through
            // this constructor.
            scriptManaged = false;
        }

        /// <summary>
        /// a_character must be non-null, because its id forms the socket identifier.
        /// </summary>
        public CharacterSocket(CharacterSocket a_associated, CombinedCharacterData a_character, string a_socket, string a_partId, bool buildMesh, bool saveSocketData)
        {
            scriptManaged = false;

            character = a_character;
            socketId = new CharacterSocketIdentifier(a_character.id, a_socket);
            partId = a_partId;
            savePlayerSocketAssignment = saveSocketData;
            buildIntoMesh = buildMesh;

            // A non-null associated socket makes this socket script managed and subscribes it
            // immediately, so no FixSocket call is needed.
            if (a_associated != null)
            {
                scriptManaged = true;
                associated = a_associated;
                observeChange = new CharacterSocketObserver<CharacterSocket>(this, associated);
            }
        }

        public CharacterSocket(CombinedCharacterData a_character, string a_socket, string a_partId, bool buildMesh, bool saveSocketData)
        {
            scriptManaged = false;

            character = a_character;
            socketId = new CharacterSocketIdentifier(a_character.id, a_socket);
            partId = a_partId;
            savePlayerSocketAssignment = saveSocketData;
            buildIntoMesh = buildMesh;
        }

        /// <summary>
        /// Unlike the other readers here, a Null token returns null, so "associated": null reads as
        /// no association. The recursive call for associated follows the same rules. The result has
        /// no character, no observer and scriptManaged false until FixSocket runs.
        /// </summary>
        public static CharacterSocket ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CharacterSocket character_socket = new CharacterSocket();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch ((string)reader.Value)
                            {
                                case "socketId":
                                    character_socket.socketId = CharacterSocketIdentifier.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "partId":
                                    character_socket.partId = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "color":
                                    character_socket.color = ColorData.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "offset":
                                    character_socket.offset = TexturePoint.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "associated":
                                    character_socket.associated = CharacterSocket.ReadJson(reader, objectType, existingValue, serializer);
                                    break;
                                case "buildIntoMesh":
                                    character_socket.buildIntoMesh = JsonDeserializer.DeserializeValue<bool>(reader);
                                    break;
                                case "savePlayerSocketAssignment":
                                    character_socket.savePlayerSocketAssignment = JsonDeserializer.DeserializeValue<bool>(reader);
                                    break;
                                default:
                                    reader.Skip();
                                    break;
                            }
                            break;
                        }
                    case JsonToken.EndObject:
                        {
                            return character_socket;
                        }
                    // Reached when the whole socket value is JSON null; the caller then stores
                    // null.
                    case JsonToken.Null:
                        {
                            return null;
                        }
                }
            }
            return character_socket;
        }

        public bool scriptManaged { get; protected set; }
        public CombinedCharacterData character { get; set; }

        /// <summary>
        /// Copies identity, part, colour and offset but shares the same associated socket object.
        /// Character and the change observer are not carried over, so the clone does not react to
        /// part changes until FixSocket is called on it.
        /// </summary>
        public CharacterSocket Clone()
        {
            return new CharacterSocket
            {
                socketId = socketId.Clone(),
                partId = partId,
                color = color.Clone(),
                offset = offset.Clone(),
                scriptManaged = scriptManaged,
                associated = associated,
                savePlayerSocketAssignment = savePlayerSocketAssignment,
                buildIntoMesh = buildIntoMesh
            };
        }

        public bool HasAssociations()
        {
            return associated != null;
        }

        /// <summary>
        /// Appends part, colour, offset, the scriptManaged flag and the associated socket's
        /// combined id, separated by underscores. Nothing follows the last underscore when there is
        /// no association; the bool appends as True or False.
        /// </summary>
        public void ToString(StringBuilder builder)
        {
            string socketId_tmp = socketId.combinedId();
            builder.Append("_");
            builder.Append(partId);
            builder.Append("_");
            color.ToString(builder);
            builder.Append("_");
            offset.ToString(builder);
            builder.Append("_");
            builder.Append(scriptManaged);
            builder.Append("_");
            if(associated != null)
            {
                builder.Append(associated.socketId.combinedId());
            }
        }

        /// <summary>
        /// Drops the dependency and unsubscribes, so later part changes on the former associated
        /// socket no longer change this one.
        /// </summary>
        public void removeAssociation()
        {
            scriptManaged = false;
            associated = null;
            if(observeChange != null)
            {
                observeChange.Dispose();
            }
            observeChange = null;
        }

        /// <summary>
        /// Rebinds a deserialised or cloned socket to a character. The associated reference is
        /// replaced by the character's own socket with the same identifier, the old subscription is
        /// released, and a new one is made to the live socket. Disposing first matters, because the
        /// old observer holds a subscription on the previous associated object. If GetSocket
        /// returns null, the association is dropped.
        /// </summary>
        public void FixSocket(CombinedCharacterData a_character)
        {
            character = a_character;
            if(associated != null)
            {
                associated = character.GetSocket(associated.socketId);
            }

            if(observeChange != null)
            {
                observeChange.Dispose();
            }
            if(associated != null)
            {
                observeChange = new CharacterSocketObserver<CharacterSocket>(this, associated);
            }
            // scriptManaged ends up true exactly when a live associated socket was found.
            scriptManaged = associated != null;
        }

        /// <summary>
        /// Raises attached only when the part id actually changes; this also ends a chain of
        /// dependent sockets at the first one whose part stays the same.
        /// </summary>
        public void Attach(string a_partId)
        {
            if (partId != a_partId)
            {
                partId = a_partId;
                // Runs after partId is updated, so handlers see the new part through e.socket.
                OnAttached();
            }
        }

        public void Clear()
        {
            // Clearing an already empty socket raises nothing. A socket whose partId is null still
            // counts as changed and raises attached.
            Attach(string.Empty);
        }

        protected virtual void OnAttached()
        {
            if (attached != null)
            {
                // Handlers receive this socket both as the sender and in the args.
                NewSocketEventArgs eventArgs = new NewSocketEventArgs();
                eventArgs.socket = this;
                attached(this, eventArgs);
            }
        }

        /// <summary>
        /// Runs through the observer when the associated socket's part changes. It asks the
        /// character's asset wrangler for a part that pairs with newPart's part for this socket,
        /// filtered by the character's rank and skin colour, and attaches it. An empty result
        /// clears this socket. character must be set, either by a constructor or by FixSocket.
        /// </summary>
        public void OnNewSocketAttachment(System.Object sender, CharacterSocket newPart)
        {
            Attach(character.assetWrangler.getAssociatedPartIdForSocketAndPart(socketId, newPart.partId, character.Rank, character.SkinColour, character.Role, character.random));
        }

        /// <summary>
        /// Releases the subscription only; unlike removeAssociation, it leaves associated and
        /// scriptManaged as they are.
        /// </summary>
        public void Dispose()
        {
            if(observeChange != null)
            {
                observeChange.Dispose();
            }
        }
    }

    /// <summary>
    /// An observer of the CharacterSocket changed event for a particular object associated with it.
    /// </summary>
    public class CharacterSocketObserver<ObserverType> where ObserverType : IOnNewSocketAttachment, IDisposable
    {
        public CharacterSocket observed;
        public ObserverType observer;
        private NewSocketAttachment callback;

        /// <summary>
        /// The delegate is stored so Dispose and the finalizer can unsubscribe it and can tell
        /// whether that has already happened.
        /// </summary>
        public CharacterSocketObserver(ObserverType observerOfSocket, CharacterSocket observedSocket)
        {
            observer = observerOfSocket;
            observed = observedSocket;
            callback = OnNewSocketAttachmentCallback;
            // From here on, every part change on the observed socket reaches
            // observer.OnNewSocketAttachment until Dispose.
            observed.attached += callback;
        }

        
        /// <summary>
        /// A second call does nothing, because callback is cleared after the first unsubscription.
        /// </summary>
        public void Dispose()
        {
            if(callback != null)
            {
                observed.attached -= callback;
            }
            callback = null;
        }

        /// <summary>
        /// Unsubscribes if Dispose was never called.
        /// </summary>
        ~CharacterSocketObserver()
        {
            if(callback != null)
            {
                observed.attached -= callback;
            }
        }

        /// <summary>
        /// Forwards the socket carried in the event args, not the sender, to the observer.
        /// </summary>
        private void OnNewSocketAttachmentCallback(System.Object sender, NewSocketEventArgs e)
        {
            observer.OnNewSocketAttachment(sender, e.socket);
        }
    }
}
