/*
 * Bundles a batch of game-state transforms with the ApiParams, library hash, start state and
 * result state they belong to, under a fresh GUID id. Transforms are appended with Add and cleared
 * with Reset. Serialize writes JSON with TypeNameHandling.Auto, so object-typed values such as
 * transform Params keep their type names. DeepCopy round-trips through that JSON to produce an
 * independent copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// Container to hold transaction data
    /// </summary>
    public class TransactionData
    {
        public string id;
        public TuningSignature TuningSignature;
        public string ZendaTroLibHash;
        public ApiParams ApiParams;
        public GameStateData ResultState;
        public GameStateData StartState;
        /// <summary>
        /// Initialized inline, so Add works without any prior setup.
        /// </summary>
        public List<GameStateTransform> Transforms = new List<GameStateTransform>();
        public TransactionData(ApiParams apiParams, string theZendaTroLibHash)
        {
            this.id = Guid.NewGuid().ToString();
            this.ApiParams = apiParams;
            this.StartState = null;
            this.ResultState = null;
            this.ZendaTroLibHash = theZendaTroLibHash;
        }

        public void Add(GameStateTransform t)
        {
            this.Transforms.Add(t);
        }

        public void Reset()
        {
            this.Transforms.Clear();
            // Also clears the ids collection on the ApiParams object, which affects every other
            // holder of that same instance.
            this.ApiParams.ids.Clear();
            this.ResultState = null;
            this.StartState = null;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings {
                    TypeNameHandling = TypeNameHandling.Auto
                }
                );
        }

        public TransactionData DeepCopy()
        {
            return JsonConvert.DeserializeObject<TransactionData>(this.Serialize(),
                new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                }
                );
        }

        public override string ToString()
        {
            return Serialize();
        }
    }
}
