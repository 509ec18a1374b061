/*
 * Serialised welcome-sequence settings: whether tutorial skip is shown, a sequence tutorial key,
 * the moment order for interactive tutorials, the tutorials themselves and rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WelcomeFlow
    {

        [JsonProperty]
        public bool ShowTutorialSkip;

        [JsonProperty]
        public string SequenceTutorialKey;

        [JsonProperty]
        public List<MatchFlowData.Moment> interactiveTutorialsMomentOrder;

        [JsonProperty]
        public InteractiveTutorials interactiveTutorials { get; set; }

        [JsonProperty]
        public RewardDataDict rewards { get; set; }

    }
}
