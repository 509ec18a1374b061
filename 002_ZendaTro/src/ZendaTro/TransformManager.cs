/*
 * Collects game-state transforms into a pending TransactionData and hands that batch to a
 * caller-supplied send function. Init must run before anything else, because it creates the
 * transaction that every other member reads, and SetGameState supplies the shared GameStateData
 * that transforms change. Each DoTransform overload stamps the tuning signature, records a named
 * GameStateTransform with the next sequence number, then runs the delegate. SendTransaction calls
 * GenerateSendData, which detaches the filled batch and starts a fresh one, and isValidating
 * blocks further sends until the response callback clears it.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ZendaTro {
    public class TransformManager : ISubmitTransform {
        /// <summary>
        /// Reads through currentTransaction, so it refers to a new ApiParams after each Init.
        /// </summary>
        public ApiParams apiParams {
            get { return currentTransaction.ApiParams; }
        }

        /// <summary>
        /// Receives every recorded transform until GenerateSendData detaches it and Init replaces
        /// it.
        /// </summary>
        private TransactionData currentTransaction;
        private GameStateData gameStateData;
        private InitParams initParams;
        /// <summary>
        /// True from the start of a send until its response callback runs or the send throws.
        /// </summary>
        private bool isValidating;

        public void Log(string message) {
            Console.WriteLine(message);
        }

        public void SetGameState(GameStateData state) {
            gameStateData = state;
        }

        /// <summary>
        /// Starts an empty batch with fresh ApiParams holding the stored tuning and consumeIds,
        /// tagged with DLLHash; GenerateSendData calls it again to begin the next batch.
        /// </summary>
        public void Init(InitParams initParams) {
            this.initParams = initParams;

            ApiParams apiParams = new ApiParams() { tuning = initParams.tuning, consumeIds = initParams.consumeIds };

            currentTransaction = new TransactionData(apiParams, initParams.DLLHash);
        }

        public TransactionData GenerateSendData() {
            // Keep the filled batch before Init replaces currentTransaction, so later transforms
            // go to the new batch.
            TransactionData data = currentTransaction;

            // Init gives the new batch its own ApiParams, so clearing tuning below affects only
            // the batch being sent.
            Init(initParams);

            // Tuning signature added for the validator
            data.TuningSignature = initParams.tuningSignature;

            // Reset tuning
            data.ApiParams.tuning = null;

            // Set sanitized state
            data.ResultState = GameStateData.GetStrippedDirtyGameState(gameStateData, data.ApiParams);

            Log( string.Format( "Sending transaction at sequence {0}", data.ResultState.sequence ) );

            return data;
        }

        public bool HasTransforms() {
            return currentTransaction.Transforms.Count > 0;
        }

        /// <summary>
        /// Locks the state so concurrent callers get distinct numbers; a counter at 0 yields 1 and
        /// is left at 1.
        /// </summary>
        public int GetNextTransformSequence( GameStateData gs ) {
            lock (gs) {
                // Increment, so the first call recieves sequence of 1
                return ++gs.sequence;
            }
        }

        #region ISubmitTransform

        #pragma warning disable 0618

		/// <summary>
		/// The transform is recorded with its sequence before f runs, and markDirtyDocs is true
		/// only for the duration of f's call.
		/// </summary>
		public void DoTransform( Action<ApiParams, GameStateData> f ) {
			currentTransaction.ApiParams.tuningSignature = initParams.tuningSignature;

            GameStateTransform gameStateTransform = new GameStateTransform( f.Method.Name, currentTransaction.ApiParams, null );
            gameStateTransform.Sequence = GetNextTransformSequence( gameStateData );
            currentTransaction.Add( gameStateTransform );

            currentTransaction.ApiParams.markDirtyDocs = true;
            f( currentTransaction.ApiParams, gameStateData );
            currentTransaction.ApiParams.markDirtyDocs = false;
        }

        public void DoTransform<T1>( Action<ApiParams, GameStateData, T1> f, T1 p1 ) where T1 : TransformApi.IParams {
            currentTransaction.ApiParams.tuningSignature = initParams.tuningSignature;
            // This is a simple version of DeepCopy, just to ensure async caching does not keep references to long-useless structures
            p1 = DeepCopy.Copy(p1);

            // The value returned by DeepCopy.Copy is both stored as the transform's argument and
            // passed to f.
            GameStateTransform gameStateTransform = new GameStateTransform( f.Method.Name, currentTransaction.ApiParams, new object[]{ p1 } );
            gameStateTransform.Sequence = GetNextTransformSequence( gameStateData );
            currentTransaction.Add( gameStateTransform );

            currentTransaction.ApiParams.markDirtyDocs = true;
            f( currentTransaction.ApiParams, gameStateData, p1 );
            currentTransaction.ApiParams.markDirtyDocs = false;
        }

        /// <summary>
        /// Same steps as DoTransform&lt;T1&gt;, returning f's result after markDirtyDocs is
        /// cleared.
        /// </summary>
        public RETURN DoTransformWithResult<RETURN, T1>( Func<ApiParams, GameStateData, T1, RETURN> f, T1 p1) where T1 : TransformApi.IParams {
            currentTransaction.ApiParams.tuningSignature = initParams.tuningSignature;
            // This is a simple version of DeepCopy, just to ensure async caching does not keep references to long-useless structures
            p1 = DeepCopy.Copy(p1);

            GameStateTransform gameStateTransform = new GameStateTransform( f.Method.Name, currentTransaction.ApiParams, new object[]{ p1 } );
            gameStateTransform.Sequence = GetNextTransformSequence( gameStateData );
            currentTransaction.Add( gameStateTransform );

            currentTransaction.ApiParams.markDirtyDocs = true;
            RETURN result = f( currentTransaction.ApiParams, gameStateData, p1 );
            currentTransaction.ApiParams.markDirtyDocs = false;

            return result;
        }

        /// <summary>
        /// Parameterless counterpart of the overload above, with no arguments stored on the
        /// transform.
        /// </summary>
        public RETURN DoTransformWithResult<RETURN>( Func<ApiParams, GameStateData, RETURN> f ) {
            currentTransaction.ApiParams.tuningSignature = initParams.tuningSignature;

            GameStateTransform gameStateTransform = new GameStateTransform( f.Method.Name, currentTransaction.ApiParams, null  );
            gameStateTransform.Sequence = GetNextTransformSequence( gameStateData );
            currentTransaction.Add( gameStateTransform );

            currentTransaction.ApiParams.markDirtyDocs = true;
            RETURN result = f( currentTransaction.ApiParams, gameStateData );
            currentTransaction.ApiParams.markDirtyDocs = false;

            return result;
        }

        #pragma warning restore 0618

        public void UpdateTeamPrivateCode( string privateCode ) {
            UserData userData = gameStateData.GetDocument<UserData>( null );
            userData.privateCode = privateCode;
        }

        /// <summary>
        /// The result only reflects the guards: Success means the batch was handed to
        /// sendRequestFunc, not that the response was valid.
        /// </summary>
        public SendResult SendTransaction( Action<TransactionData, Action<JObject>> sendRequestFunc ) {
            SendResult result = SendResult.Success;

            if(!isValidating) {
                if(HasTransforms()) {
                    isValidating = true;

                    TransactionData sendData = GenerateSendData();

                    try {
                    sendRequestFunc(sendData, ( JObject responseData ) => {
                        // Missing fields fall back to defaults: no Error reads as 0 and no Valid
                        // as false, so such a response is treated as invalid.
                        int err = (int)responseData.get( "Error", 0L );
                        bool valid = responseData.get( "Valid", false );
                        string transactionId = responseData.get("TransactionID", "-1");

                        // Unless the send throws, the flag is cleared only inside this callback. If the callback never
                        // runs, every later call returns Error_InProgress.
                        isValidating = false;
                    
                        // The private code is stored only when Error is 0, Valid is true and the
                        // code is non-empty.
                        if( err == 0 && valid ) {
                            string privateCode = responseData.get( "PrivateCode", string.Empty );
                            if( !string.IsNullOrEmpty( privateCode ) ) {
                                UpdateTeamPrivateCode( privateCode );
                            }
                        }
					});
                    }
                    catch {
                        // If sending throws, the detached batch becomes current again with its
                        // tuning restored, so its transforms go out on the next send.
                        currentTransaction = sendData;
                        sendData.ApiParams.tuning = initParams.tuning;
                        isValidating = false;
                        throw;
                    }
                }
                else {
                    result = SendResult.Error_NoTransforms;
                }
            }
            else {
                result = SendResult.Error_InProgress;
            }

            return result;
        }

        #endregion
        /// <summary>
        /// DLLHash tags each new transaction, and tuningSignature is stamped on the ApiParams of
        /// every transform and on the sent data.
        /// </summary>
        public class InitParams {
            public ITuningData tuning;
            public TuningSignature tuningSignature;
            public bool consumeIds;
            public string DLLHash;
        }

        /// <summary>
        /// SendTransaction returns Success, Error_InProgress or Error_NoTransforms.
        /// </summary>
        public enum SendResult {
            Success,
            Error_InProgress,
            Error_NoTransforms,
            Error_Disabled,
        }
    }
}
