/*
 * Replays a client transaction on the server and checks it against the client's claimed result.
 * AcceptCallback reads a TransactionData, attaches the loaded tuning and passes it to
 * DoTransaction, which calls Validate and writes a JSON verdict back to the stream. Validate runs
 * each transform through Execute, which invokes the TransformApi method of that name by
 * reflection, and it logs currency changes and results into logData. The replayed state is then
 * compared key by key with the client's ResultState by GameStateComparison and DeepCompare, which
 * record mismatches in one shared CompareResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Reflection;

using ZendaTro;
using ZendaTro.RandomExtensions;

using dortelor.tech;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;


namespace ZendaTro
{
using Debug = ZendaTro.Util.Debug;
    public static class ExecTransaction
    {
		public static ITuningData tuning = null;

        public static string GetAssemblyPath()
        {
			string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
			UriBuilder uri = new UriBuilder(codeBase);
			// CodeBase is a URI, so its path is unescaped before the directory is taken. For
			// example, %20 becomes a space.
			string path = Uri.UnescapeDataString(uri.Path);
            string executableDirectory = System.IO.Path.GetDirectoryName(path);
			System.Console.WriteLine("ExecTransaction::GetAssemblyPath " + executableDirectory);
            return executableDirectory;
        }

        public static object LoadTuning (string filename)
        {


		// A missing file returns null, and AcceptCallback then attaches no tuning.
		if(File.Exists(filename))
		  {
			JsonSerializer readSerializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);

			StreamReader stream = new StreamReader(filename);
			var tuningReader = new Newtonsoft.Json.JsonTextReader(stream);
			TuningData tuningData = readSerializer.Deserialize<TuningData>(tuningReader);
			
			return tuningData;
		  }
		else
		  {
		    return null;
		  }
         }
		
        public static void AcceptCallback(StreamReader streamReader, StreamWriter streamWriter, object tuningDataAsObject)
        {
			JsonSerializer readSerializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
			var transactionReader = new Newtonsoft.Json.JsonTextReader(streamReader);
			TransactionData transaction = readSerializer.Deserialize<TransactionData>(transactionReader);

			// ApiParams.tuning is not part of the request JSON under opt-in serialization, so it
			// is attached here before validation needs it.
			if(tuningDataAsObject != null) {
				transaction.ApiParams.tuning = (TuningData)tuningDataAsObject;
			}

			DoTransaction(transaction, readSerializer, streamReader, streamWriter);

        }


		private static void DoTransaction(TransactionData transaction, JsonSerializer deserialier, StreamReader streamReader, StreamWriter streamWriter)
		{
			Dictionary<string, object> response = null;
			try
			{

				Dictionary<string,object> logData = new Dictionary<string, object>();
				var result = new TransformApi.CompareResult();
				// Validate fills result and logData as side effects, so both are read only after
				// it returns.
				bool valid = transaction.Validate(result, logData);
				response = new Dictionary<string, object>()
				{
					{"valid", valid},
					{"teamid", transaction.ResultState._id}
				};

				// A valid transaction returns StartState, which Validate replaces with a fresh
				// empty state when the request had none, together with the transform and currency
				// logs.
				if(valid)
				 {
					response["state"] = transaction.StartState;
					response["LogData"] = logData;
				 }
				else if(logData.ContainsKey(TransformApi.CompareResult.Key))
				{
					// A failed comparison sends the description and the CompareResult that
					// Validate stored. A null replay result returns before that key is stored, so
					// only valid=false goes back.
					response["faildescription"] = result.failDescription;
					response[TransformApi.CompareResult.Key] = logData[TransformApi.CompareResult.Key];
				}
			}
			catch(Exception e)
			{
                // Reflection wraps an exception thrown inside a transform, so the inner
                // exception's type, message and stack are reported.
                if (e.InnerException != null)
                {
				    response = new Dictionary<string, object>()
				    {	
				    	{"error", String.Format("ZendaTro Exception: {0}: {1}", e.InnerException.GetType().ToString(), e.InnerException.Message)},
                        { "exception", e.InnerException.StackTrace }
				    };
                }
                else 
                {
                    response = new Dictionary<string, object>()
                    {	
				    	{"error", "tranformengine exception: " + e.Message},
                        { "exception", e.StackTrace }
				    };
                }
			}
			if(response == null) { response = new Dictionary<string, object>() {{"error", "null response"}}; }

			if(response.ContainsKey("error"))
			{
				Console.WriteLine("error: " + response.get<string, object>("error", string.Empty));
				Console.WriteLine("exception: " + response.get<string, object>("exception", string.Empty));
			}
			JsonSerializer writeSerializer = JsonSerializer.Create(SerializerSettings.WriterSettings);
			JsonWriter responseWriter = new Newtonsoft.Json.JsonTextWriter(streamWriter);
			writeSerializer.Serialize(responseWriter, response);
			Console.WriteLine("================================================");
		}
		

		/// <summary>
		/// Looks up a public TransformApi method by name and invokes it with a null target, so the
		/// method must be static. Arguments are laid out as Context, GameState, then OpponentState
		/// when present, then Params. For example, two Params plus an opponent give five arguments.
		/// </summary>
		public static GameStateData Execute(this GameStateTransform transform, Dictionary<string, object> logData)
        {
            const string TransformResultsKey = "TransformResults";

            var method = typeof(TransformApi).GetMethod(transform.Method);
            if (method != null)
            {
                // The generator is set to the client's recorded random state before each
                // transform, so the replay draws from the same state the client did.
                transform.Context.r.SetState(transform.ClientState.randomState);

                int parameterCount = 2; // TransformContext, GameStateData
                if (transform.OpponentState != null)
                {
                    parameterCount++; // OpponentState
                }

                parameterCount += transform.Params.Length;

                object[] parameters = new object[parameterCount];
                int index = 0;
                parameters[index++] = transform.Context;
                parameters[index++] = transform.GameState;
                if (transform.OpponentState != null)
                {
                    parameters[index++] = transform.OpponentState;
                }

                for (int i = 0; i < transform.Params.Length; i++)
                {
                    parameters[index++] = transform.Params[i];
                }

                System.Console.WriteLine("Params:");
                for (int paramid = 0; paramid < parameters.Length; paramid++)
                {
                    var p = parameters[paramid];
                    System.Console.WriteLine(p == null ? "null" : p.ToString());
                }
                System.Console.WriteLine("EndParams");

                System.Console.WriteLine("Invoking: " + transform.Method);

                object result = method.Invoke(null, parameters);

                // Only non-null results are logged. Each entry holds the method, sequence and
                // result under TransformResults, in a list created on first use.
                if (result != null)
                {
                    if (!logData.ContainsKey(TransformResultsKey))
                    {
                        logData[TransformResultsKey] = new List<JObject>();
                    }

                    var transformResultLog = new JObject();
                    transformResultLog["Transform"] = transform.Method;
                    transformResultLog["Sequence"] = transform.Sequence;
                    transformResultLog["Result"] = JToken.FromObject(result);

                    ((List<JObject>)logData[TransformResultsKey]).Add(transformResultLog);
                }
                // The state returned is the one passed in, so a transform's effect is whatever it
                // changed in that object. The method's own return value only goes to the log.
                return transform.GameState;
            }

            Console.WriteLine("Method not found: {0}", transform.Method);
            // Validate treats this null as a failed transaction.
            return null;
        }

		/// <summary>
		/// Replays every transform in order, each one on the state the previous one returned. It
		/// then compares the final state, passed through GetStrippedDirtyGameState, with the
		/// client's ResultState. An absent StartState becomes an empty state. Otherwise the user
		/// document's private code is copied into the CompareResult.
		/// </summary>
		public static bool Validate(this TransactionData transaction, TransformApi.CompareResult compareResult, Dictionary<string, object> logData)
		{
			Console.WriteLine(">>>>>>> Begin Validate - Transaction ID {0}", transaction.id);
			GameStateData previousGameState = transaction.StartState;
			string privateCode = "UnknownPrivateCode";
			if(transaction.StartState == null)
			{
				previousGameState = GameStateData.CreateEmpty();
				transaction.StartState = previousGameState;
			}
			else
			{
				var udc = previousGameState.GetDocument<UserData>();
				privateCode = udc.privateCode;
			}
			// consumeIds makes new documents take the client's ids in order. A fresh dirty set
			// collects what this replay changes, for the stripping step below.
			transaction.ApiParams.consumeIds = true;
			transaction.ApiParams.markDirtyDocs = true;
			transaction.ApiParams.dirtyDocs = new HashSet<Document>(new DocumentEqualityComparer());
			transaction.ApiParams.tuningSignature = transaction.TuningSignature;

			foreach (var tx in transaction.Transforms)
			{
				tx.Context = transaction.ApiParams;
				tx.GameState = previousGameState;
				// The currency listener covers one transform only. It is added before Execute and
				// removed in finally, so an exception does not leave it attached to the static
				// event.
				Action<string, CurrencyDict, CurrencyDict> updateCurrencyDelegate = CreateOnCurrencyBalanceChangedFunc(logData, previousGameState._id, tx);
				CurrencyData.onCurrencyBalaceChanged += updateCurrencyDelegate;

				GameStateData gameState;
				try
				{
					gameState = tx.Execute(logData);
				}
				finally
				{
					CurrencyData.onCurrencyBalaceChanged -= updateCurrencyDelegate;
				}
				
				if (gameState == null)
				{
					compareResult.failDescription = "Resulting Gamestate was NULL";
					System.Console.WriteLine(compareResult.failDescription);
					return false;
				}

				Console.WriteLine("Handled Transform: {0}, Sequence={1}", tx.Method, gameState.sequence + 1);
				previousGameState = gameState;
			}

			// The sequence advances once after the loop: a start of 4 with three transforms ends
			// at 7.
			previousGameState.sequence += transaction.Transforms.Count;

			var jsonResultGameState = (JObject)(JToken.FromObject(transaction.ResultState));
			var jsonPreviousGameState = (JObject)(JToken.FromObject(GameStateData.GetStrippedDirtyGameState(previousGameState, transaction.ApiParams)));
			
			compareResult.PrivateTeamCode = privateCode;
			// The CompareResult is stored before the comparison runs, so DoTransaction can report
			// it on failure.
			logData[TransformApi.CompareResult.Key] = compareResult;

            if (jsonResultGameState.GameStateComparison(jsonPreviousGameState, transaction.ApiParams, compareResult))
			{
				Console.WriteLine("Success client private code {0}\nTransaction ID {1}", privateCode, transaction.id);
				return true;
			}
			else
			{
				Console.WriteLine("FAIL client private code {0}\nTransaction ID {1}", privateCode, transaction.id);
				return false;
			}
		}
		/// <summary>
		/// Builds a listener that logs, for this team only, the new balance minus the previous one
		/// under UpdateCurrency, tagged with the transform's method and sequence. The list is
		/// created once and shared by every transform in the transaction.
		/// </summary>
		private static Action<string, CurrencyDict, CurrencyDict> CreateOnCurrencyBalanceChangedFunc(Dictionary<string, object> logData, string teamId, GameStateTransform transform)
		{
			string key = "UpdateCurrency";
			if (!logData.ContainsKey(key))
			{
				logData[key] = new List<JObject>();
			}
			return (eventOwnerTeamId, previousBalance, newBalance) =>
			{
				if (eventOwnerTeamId == teamId)
				{
					var list = (List<JObject>)logData[key];
					var delta = new CurrencyDict(newBalance);
					delta.SubtractCurrency(previousBalance);
					var log = new JObject();
					log["Transform"] = transform.Method;
					log["Sequence"] = transform.Sequence;
					log["Delta"] = JToken.FromObject(delta);
				
					list.Add(log);
				}
			};
        }

		
		/// <summary>
		/// Walks the client's keys. Ignored fields are skipped, and keys the server lacks are not
		/// compared. When both sides are objects, a key with a registered comparator uses that
		/// comparator, and other object pairs recurse. Non-object pairs go to DeepCompare. The
		/// result is read from compareResult.result, which is shared across the whole walk rather
		/// than computed for this object alone.
		/// </summary>
		public static bool GameStateComparison(this JObject clientState, JObject serverState, ApiParams apiParams, TransformApi.CompareResult compareResult)
		{
			if(clientState == serverState) { return true; }

			foreach (var kvp in clientState)
			{
				if(GameStateDataVerification.IgnoreFields.Contains(kvp.Key))
				{
					Console.WriteLine("Skipping key: {0}", kvp.Key);
					continue;
				}
				
				var serverValue = serverState.@get(kvp.Key);
				// Keys present only on the server are never visited, because the loop runs over
				// the client's keys.
				if(serverValue == null)
				{
					//The server doesn't have this key, so it is not compared.
					continue;
				}

				JObject serverObject = serverValue as JObject;
				JObject clientObject = kvp.Value as JObject;

				if(serverObject != null && clientObject != null && TransformApi.TransformComparators.ContainsKey(kvp.Key))
				{
					bool valid = TransformApi.TransformComparators[kvp.Key](apiParams, clientObject, serverObject, compareResult);
					if(!valid)
					{
						compareResult.LogValueError(kvp.Key, kvp.Value, serverValue);
					}
				}
				else
				{
					// If exactly one side is an object, the pair is logged as a mismatch and
					// skipped.
					if(serverObject == null || clientObject == null)
					{
						if(serverObject != clientObject)
						{
							compareResult.LogValueError(kvp.Key, clientObject, serverObject);
							continue;
						}
					}

					if (serverObject != null && clientObject != null)
					{
						// Recurse
						compareResult.comparePath.Push(kvp.Key);
						// comparePath is pushed before each nested call and popped after it, so it
						// holds the keys from the root down to the node being compared.
						GameStateComparison(clientObject, serverObject, apiParams, compareResult);
						compareResult.comparePath.Pop();
					}
					else
					{
						// Neither side is an object here, so DeepCompare compares them as values
						// or arrays.
						compareResult.comparePath.Push(kvp.Key);
						DeepCompare(kvp.Key, kvp.Value, serverValue, apiParams, compareResult);
						compareResult.comparePath.Pop();
					}
				}
			}

			return compareResult.result == TransformApi.CompareResult.Result.Equal;
		}

		/// <summary>
		/// Compares a non-object pair. Values are compared by JToken equality. Arrays are compared
		/// by length, then element by element, and objects inside an array go back to
		/// GameStateComparison under a path such as items[2]. The compare stops at the first
		/// failing element.
		/// </summary>
		private static bool DeepCompare(string key, JToken clientToken, JToken serverToken, ApiParams apiParams, TransformApi.CompareResult compareResult)
		{
			if(clientToken is JValue)
			{
				if(!clientToken.Equals(serverToken))
				{
					compareResult.LogValueError(key, clientToken, serverToken);
					return false;
				}
			}
			else //arrays/containers
			{
				var clientArr = (JArray)clientToken;
				var serverArr = (JArray)serverToken;

				if(clientArr.Count != serverArr.Count)
				{
					compareResult.LogArrayLengthError(key, clientArr, serverArr);
					return false;
				}
				
				for (int i = 0; i < clientArr.Count; i++)
				{

					string path = key + "[" + i + "]";
					var serverElement = serverArr[i];
					var clientElement = clientArr[i];

					// Element types must match exactly, so an integer 1 against a float 1.0 fails
					// here.
					if(serverElement.Type != clientElement.Type)
					{
						compareResult.LogTokenTypeError(path, clientElement, serverElement);
						return false;
					}
								
					bool valid = false;
					switch (serverElement.Type)
					{
						case JTokenType.Object:
							compareResult.comparePath.Push(path);
							valid = GameStateComparison((JObject)clientElement, (JObject)serverElement, apiParams, compareResult);
							compareResult.comparePath.Pop();
							break;
									
						default:
							compareResult.comparePath.Push(path);
							valid = DeepCompare(path, clientElement, serverElement, apiParams, compareResult);
							compareResult.comparePath.Pop();
							break;
					}
					if (!valid) { return false; }
				}
			}

			return true;
		}
	}

    public static class SportsTimeTicksComparator
    {
        /// <summary>
        /// Passes when server time minus client time is no more than the tuned tolerance in
        /// seconds. The difference is signed, so a client value later than the server's passes.
        /// With a tolerance of 5, a client 3 s behind passes and one 8 s behind fails.
        /// </summary>
        public static bool Compare(ApiParams apiParams, JObject clientObj, JObject serverObj, TransformApi.CompareResult results)
        {
			Debug.Log("start matchstartticks");
            if (clientObj == null && serverObj == null) { return true; }
            SportsTimeTicks maybeTooEarly = clientObj.ToObject<SportsTimeTicks>();
            SportsTimeTicks now = serverObj.ToObject<SportsTimeTicks>();

			long nowTicks = now;
			long maybeTooEarlyTicks = maybeTooEarly;
			var diffTimeSpan  = TimeSpan.FromTicks(nowTicks - maybeTooEarlyTicks);
			Debug.Log("testing matchstartticks:" + diffTimeSpan.TotalSeconds);
			if (diffTimeSpan.TotalSeconds > apiParams.tuning.prices.EnergyBaseTimeTolerance)
            {
	            results.failDescription = string.Format("Client time was not close enough to server time.  Diff: {0} secs", diffTimeSpan.TotalSeconds.ToString());
                Debug.Log("failed because secs diff more than tuning.prices.EnergyBaseTimeTolerance="+apiParams.tuning.prices.EnergyBaseTimeTolerance);
                return false;
            }
            return true;
        }
    }


}
