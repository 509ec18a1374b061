using dalnevex.soccer;

namespace dortelor.tech
{
    /// <summary>
    /// Values the outside services are set up with.
    /// </summary>
    public static class ThirdPartyConfig
    {
        /// <summary>
        /// The local team's id, null while no game state is loaded.
        /// </summary>
        public static string GetTeamId()
        {
            return Manager<GameStateManager>.Instance.GetLocalTeamId();
        }
    }
}
