/*
 * Holds the per-request context for game-state transforms: tuning data, a serializable random
 * generator, a queue of document ids and a set of changed documents. CreateDocId either takes ids
 * from the front of the queue or makes new ones and records them, depending on consumeIds and
 * addToDocIds.
 */
using dortelor.tech;
using Newtonsoft.Json;
using ZendaTro.RandomExtensions;

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiParams
    {

        public const string DummyItemId = "DUMMY";

        /// <summary>
        /// Under opt-in serialization this field is not read from JSON, so it is assigned after the
        /// request is deserialized.
        /// </summary>
        public ITuningData tuning;
        public TuningSignature tuningSignature;
        [JsonProperty]
        public hhRandom r;
        [JsonProperty]
        public List<string> ids;
        [JsonProperty]
        public HashSet<Document> dirtyDocs;

        public bool markDirtyDocs = false;
        public bool consumeIds = true;
        public bool addToDocIds = true;

        public ApiParams()
        {
            r = new hhRandom();
            ids = new List<string>();
            // Dirty documents are deduplicated by id, or by Type when the id is null.
            dirtyDocs = new HashSet<Document>(new DocumentEqualityComparer());
        }

        public string CreateDocId<T>(T data)
        {
            string id;
            if (consumeIds)
            {
                // Ids are handed out in queue order. An empty list makes this indexer throw.
                id = ids[0];
                Console.WriteLine("Consuming ID: {0}", id);
                ids.RemoveAt(0);
            }
            else
            {
                // ids must be unique across types
                string documentType = data.GetType().ToString();
                id = documentType + "_" + Guid.NewGuid().ToString();
                if(addToDocIds)
                {
                    ids.Add(id);
                }
            }

            return id;
        }

		public string GetMD5(string input)
		{
            byte[] hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(input));
            string hex = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            return hex;
		}

        public void AddDirtyDoc(Document doc)
        {
            // Only the id and type are copied, so the set records which documents changed, not
            // their contents.
            dirtyDocs.Add(new Document { _id = doc._id, Type = doc.Type  });
        }
    }
}
