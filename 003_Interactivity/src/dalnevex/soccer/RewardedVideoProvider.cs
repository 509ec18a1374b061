/*
 * Base class for rewarded-video sources. Callers first run CheckVideoStatus, which stores the
 * reward type and hash and then hands off to the subclass check, and afterwards call StartVideo.
 * Every assignment to VideoStatus raises VideoStatusChanged with the provider name, the new state
 * and the stored reward type.
 */
using UnityEngine;
using System;

namespace dalnevex.soccer
{
    public abstract class RewardedVideoProvider
    {

        public enum VideoStates { Unknown, Checking, NotAvailable, Ready, Playing, Finished, Finished_Aborted };
        
        public bool optimisticEnabled;

        private VideoStates _videoStatus;

        private string _rewardType;
        private string _videoHash;

        public event Action<String, RewardedVideoProvider.VideoStates, string> VideoStatusChanged;


        protected abstract string GetRewardedVideoProviderName();
        protected abstract void CheckVideoStatusImpl(string rewardType, string videoHash = "", string currencyAmount = "");
        public abstract void StartVideo();

        public VideoStates VideoStatus
        {
            get
            {
                return _videoStatus;
            }

            set
            {
                _videoStatus = value;

                // The event fires on every set, even when the value has not changed. The reward
                // type it passes is the one from the latest check, which is null before the first
                // check.
                if (VideoStatusChanged != null)
                {
                    VideoStatusChanged(GetRewardedVideoProviderName(),_videoStatus, _rewardType);
                }
            }
        }

        public void CheckVideoStatus(string rewardType, string videoHash = "", string currencyAmount = "")
        {
            // Stored before the subclass call, so any status events raised during that call
            // already carry this reward type.
            _rewardType = rewardType;
            _videoHash = videoHash;

            CheckVideoStatusImpl(rewardType, videoHash, currencyAmount);
        }

    }
}
