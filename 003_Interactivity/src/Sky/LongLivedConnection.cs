/*
 * Keeps a long-polling loop open against the server's events endpoint for one team, and applies
 * the events that come back. Start clears the shared tracker and runs Initialize as a coroutine.
 * Initialize sends the first request through EstablishNewConnection, waits on the static tracker,
 * and on each reply either backs off after a failure or passes the response to
 * HandleLongLivedResponse. The id and revision of each handled event go back in the next request's
 * Delete field. Reward and video-validation events are applied locally and reported through game
 * state transforms.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Sky
{
    public static class LongLivedConnection
    {
        /// <summary>
        /// Starting delay after a failed poll. It doubles on each failure in a row and drops back
        /// to this value after any success.
        /// </summary>
        const float backOffSecondsMin = 10.0f;

        /// <summary>
        /// Set by Initialize and sent as TeamID with every events request.
        /// </summary>
        private static string mTeamID;

        /// <summary>
        /// Shared by every running loop. Null means no request is outstanding, and that is the only
        /// state in which EstablishNewConnection sends.
        /// </summary>
        static SkyRequestTracker tracker;
        /// <summary>
        /// Checked only at the top of each pass. If it is cleared during a wait, the current reply
        /// is still handled and one more request is sent before the loop exits.
        /// </summary>
        static bool keepAlive = true;
        /// <summary>
        /// Each loop that starts increments this value. A loop that finds a different value after
        /// its wait leaves the tracker to the newer loop.
        /// </summary>
        static int loopGeneration = 0;
        /// <summary>
        /// Deletions carried by the request in flight, kept so that a failed request can send them
        /// again. Null means the request carries no Delete field.
        /// </summary>
        static List<LongLivedEventDeleteData> pendingDeletes = null;
        static float backOffSeconds = backOffSecondsMin;
        

        public static void SetKeepAlive(bool keepAlive)
        {
            LongLivedConnection.keepAlive = keepAlive;
        }

        /// <summary>
        /// Clearing the tracker first ensures the new Initialize sends a fresh request even while
        /// an older loop is still waiting. With no teamID, the local team id from the game state
        /// manager is used.
        /// </summary>
        public static void Start(string teamID = null)
        {
            tracker = null;
            dalnevex.soccer.CoroutineManager.StartCoroutine(
                Initialize(teamID ?? dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetLocalTeamId())
            );
        }

        /// <summary>
        /// Dereferences the tracker, so it needs a prior Start to have created one.
        /// </summary>
        public static void Stop()
        {
            LongLivedConnection.keepAlive = false;
            tracker.mIsStale = true;
        }

        public static IEnumerator Initialize(string teamID)
        {
            mTeamID = teamID;

            // Returns false only when a tracker already exists; this coroutine then ends without
            // taking a generation.
            bool established = EstablishNewConnection(pendingDeletes);
            if (!established) {
                yield break;
            }
            // The generation is taken only after this loop's own request has been sent.
            int generation = ++loopGeneration;

            while (keepAlive)
            {
                // poll
                while (!tracker.IsComplete())
                {
                    yield return new WaitForSeconds(0.5f);
                }
                // A later Start opened a loop of its own on the same tracker, and that loop handles
                // the reply.
                if (generation != loopGeneration) {
                    yield break;
                }
                
                // On failure the deletions sent with the failed request are sent again.
                List<LongLivedEventDeleteData> handledEvents = null;

                // If not success, request may have timed out. Back off and retry
                if (!tracker.mIsSuccess) {
                    // Worked example: three failures in a row wait 10, 20 and 40 seconds, which
                    // leaves 80 seconds for the next failure.
                    yield return new WaitForSeconds(backOffSeconds);
                    backOffSeconds *= 2;
                    handledEvents = pendingDeletes;
                } else {
                    backOffSeconds = backOffSecondsMin;
                    // Returns null when the request raised an exception, so the next request then
                    // carries no deletions.
                    handledEvents = HandleLongLivedResponse();
                }

                // Without this reset, EstablishNewConnection would return false and the loop would
                // keep re-handling the same completed tracker.
                tracker = null;
                pendingDeletes = handledEvents;
                EstablishNewConnection(handledEvents);
            }
        }

        private static bool EstablishNewConnection(List<LongLivedEventDeleteData> toDelete = null)
        {
            // Sends nothing and returns false while another request is outstanding.
            if (tracker == null)
            {
                Dictionary<string, System.Object> requestData = new Dictionary<string, object>();
                if (toDelete != null) {
                    // Sent as an array of id/revision pairs for events the client has already
                    // applied.
                    requestData["Delete"] = toDelete.ToArray();
                }
                requestData["TeamID"] = LongLivedConnection.mTeamID;

                string apiFunction = "events/";
                // The team id is also passed as the single entry of the string array argument.
                tracker = SkyApiSports.GetSkyClient().SendEventsRequest(apiFunction, requestData, new string[] { LongLivedConnection.mTeamID });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decodes a completed reply, dispatches each event by type and returns the
        /// acknowledgements for the next request.
        /// </summary>
        private static List<LongLivedEventDeleteData> HandleLongLivedResponse()
        {
            // Needs a completed tracker; Initialize calls it only after IsComplete and a
            // successful reply.
            Debug.Assert(tracker != null && tracker.IsComplete());

            // Returning null here means nothing is acknowledged for this reply.
            if (tracker.mHttpRequest.Exception != null)
            {
                return null;
            }

            JObject response = tracker.mResponseNode;

            List<LongLivedEventDeleteData> deleteData = new List<LongLivedEventDeleteData>();

            JsonSerializer serializer = JsonSerializer.Create(SkySerializer.ReaderSettings);

            // A null response counts as an empty object, so the method returns an empty, non-null
            // list with no events.
            JToken jsonEvents = (response ?? new JObject()).get("Events");
            if (jsonEvents != null)
            {
                List<LongLivedEvent> events = jsonEvents.ToObject<List<LongLivedEvent>>(serializer);
                foreach (LongLivedEvent longLivedEvent in events)
                {
                    // Each cast below relies on the serializer settings producing the Data subtype
                    // that matches EventType.
                    switch (longLivedEvent.Data.EventType)
                    {
                        case LongLivedEventType.None:
                            {
                                Debug.LogError("Invalid event type received");
                            }
                            break;
                        case LongLivedEventType.ThirdPartyReward:
                            {
                                HandleThirdPartyRewardEvent((ThirdPartyRewardEventData)longLivedEvent.Data);
                            }
                            break;
                        case LongLivedEventType.ThirdPartyVideoValidation:
                            {
                                HandleThirdPartyValidationEvent((ThirdPartyVideoValidationData)longLivedEvent.Data);
                            }
                            break;

                        default:
                            Debug.LogError("No event handler hooked up for event type: " + longLivedEvent.Data.EventType.ToString());
                            break;
                    }

                    // Every event is acknowledged, including None and unknown types, whether or
                    // not a handler ran.
                    deleteData.Add(new LongLivedEventDeleteData(longLivedEvent._id, longLivedEvent._rev));
                }
            }

            return deleteData;
        }

        public static void HandleThirdPartyValidationEvent(ThirdPartyVideoValidationData e)
        {
            Debug.Log("HandleThirdPartyValidationEvent:" + e.VideoHash);

            // Asks for the video to be removed, using the event's hash and id.
            ZendaTro.TransformApi.VideoRemoveParams args = new ZendaTro.TransformApi.VideoRemoveParams();
            args.videoHash = e.VideoHash;
            args._id = e._id;

            dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.DoTransform<ZendaTro.TransformApi.VideoRemoveParams>(ZendaTro.TransformApi.RemoveVideoRequest, args);
        }

        public static void HandleThirdPartyRewardEvent(ThirdPartyRewardEventData e)
        {
            ZendaTro.RewardData r = e.Reward;
            // With no reward, nothing is granted and no transform is sent.
            if (r == null) {
                Debug.Log("reward is null wtf");
                return;
            }

            // The reward is queued before the screen is requested, so the screen has it when it is
            // presented.
            ZendaTro.GeneralReward gr = RewardedVideoManager.CreateGeneralRewardForVideo(r);
            GeneralRewardManager.Instance.Add(gr);

            GoToGeneralRewardScreen();
                     

            ZendaTro.TransformApi.GiveThirdPartyRewardParams args = new ZendaTro.TransformApi.GiveThirdPartyRewardParams();
            args._id = e._id;
            args.Claimed = e.Claimed;
            args.Reward = r;
            args.Type = e.Type;
            // The vendor is the current billing platform's name.
            args.Vendor = Unibiller.BillingPlatform.ToString();

            dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.DoTransform<ZendaTro.TransformApi.GiveThirdPartyRewardParams>(ZendaTro.TransformApi.GiveThirdPartyReward,args);                        
        }

        private static void GoToGeneralRewardScreen()
        {
            
            // Presents the reward screen only when none of these four scenes is active.
            if (ScreenManager.Instance.GetIsSceneActive(Scenes.MatchFlow) ||
                ScreenManager.Instance.GetIsSceneActive(Scenes.GeneralRewards) || 
                ScreenManager.Instance.GetIsSceneActive(Scenes.Boot) ||
                ScreenManager.Instance.GetIsSceneActive(Scenes.PreMatchFlow))
            {
                return;
            }

            ScreenManager.Instance.PresentGeneralRewards();
        }
    }
}
