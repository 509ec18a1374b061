/*
 * Records rewarded video views and decides whether a post-game reward video is offered.
 * OptimisticRewardState keeps the stored video requests and a pending one. togglePostGameReward
 * sets and returns postGameRewardEnabled from a random roll, the number of stored requests and the
 * team's games played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dortelor.tech;

namespace ZendaTro
{
    public class VideoRequest
    {
        public VideoRequest(string teamid, string provider, string rewardtype, int rewardAmount)
        {
            _provider = provider;
            _rewardtype = rewardtype;
            _rewardAmount = rewardAmount;
            _videoWatched = new SportsTimeTicks(ServerTime.UtcNowTicks);

            // The id joins the team id and the watch time's ticks: team "t1" at 5000 ticks gives
            // "t15000", so two requests for one team in the same tick share an id.
            _id = teamid + _videoWatched.DateTime.Ticks.ToString();
        }

        public string _id = string.Empty;
        public string _provider = string.Empty;
        public string _rewardtype = string.Empty;
        public int _rewardAmount = 0;

        public SportsTimeTicks _videoWatched;

        public string GetRewardType() { return _rewardtype; }

        public void SetRewardAmount(int amount)
        {
            _rewardAmount = amount;
        }

        public int GetRewardAmount() { return _rewardAmount; }

        public string GetId() { return _id; }
    }

    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class OptimisticRewardState : Document
    {
        [Newtonsoft.Json.JsonProperty]
        public bool forcedReward = false;
        [Newtonsoft.Json.JsonProperty]
        public List<ZendaTro.VideoRequest> optimisticVideoRequests = new List<VideoRequest>();

        [Newtonsoft.Json.JsonProperty]
        public VideoRequest pending;

        [Newtonsoft.Json.JsonProperty]
        public bool postGameRewardEnabled = false;

        /// <summary>
        /// Returns true while fewer requests are stored than MaxOptimisticVideos; with a maximum of
        /// 3, two stored requests give true and three give false.
        /// </summary>
        public bool isOptimistic(ITuningData tuning)
        {
            if (optimisticVideoRequests.Count < tuning.rewardgenerator.MaxOptimisticVideos)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Later steps override earlier ones. The flag is reset, then set by a random roll only
        /// while optimistic, so the random source is drawn from only then. It is forced false below
        /// EarnRewardsVideoFirstGame games played, then forced true at exactly that count when
        /// ForceVideoAfter is set. Example with a first game of 3: 2 games gives false whatever the
        /// roll, and 3 games with ForceVideoAfter gives true.
        /// </summary>
        public bool togglePostGameReward(ApiParams apiParams, GameStateData gameState)
        {
            var teamData = gameState.GetDocument<TeamData>(apiParams);
            postGameRewardEnabled = false;

            if (isOptimistic(apiParams.tuning))
            {
                float mean = (float)apiParams.r.Gaussian(apiParams.tuning.rewardgenerator.EarnRewardsVideoRandom);
                float guess = apiParams.r.NextFloat();
                postGameRewardEnabled = guess <= mean;
            }

            if (teamData.record.GamesPlayed < apiParams.tuning.rewardgenerator.EarnRewardsVideoFirstGame)
            {
                postGameRewardEnabled = false;
            }

            // manual override for QA
            if (teamData.record.GamesPlayed == apiParams.tuning.rewardgenerator.EarnRewardsVideoFirstGame &&
                apiParams.tuning.rewardgenerator.ForceVideoAfter == true)
            {
                postGameRewardEnabled = true;
            }

            return postGameRewardEnabled;
        }
    }


}
