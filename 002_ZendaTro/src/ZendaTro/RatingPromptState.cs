using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// The user's answer to the rating prompt, when it was given and after how many games.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RatingPromptState : Document
    {
        /// <summary>
        /// NONE is no answer yet (Unanswered); LATER is asked again later (No).
        /// </summary>
        public enum Response
        {
            Unanswered = 0,
            Yes,
            No,
            Disabled,

            NONE = Unanswered,
            LATER = No,
        }

        [JsonProperty]
        public Response response;
        [JsonProperty]
        public long responseTime;
        [JsonProperty]
        public int updateGamesPlayed;

        public void UpdateData(TransformApi.RatingResponseParams p)
        {
            response = p.response;
            responseTime = p.responseTime;
            updateGamesPlayed = p.gamesPlayed;
        }
    }
}
