using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// The user's answer to the rating prompt, when it was given and after how many games.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RatingPromptState : Document
    {
        public enum Response
        {
            Unanswered = 0,
            Yes,
            No,
            Disabled,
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
