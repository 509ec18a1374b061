using dortelor.tech;
using Newtonsoft.Json.Linq;

namespace  ZendaTro
{
    public static class GameStateDataVerification
    {
        /// <summary>
        /// Field names excluded from client/server document comparison.
        /// </summary>
        public static string[] IgnoreFields = new string[]
        {
            "_energyBaseTime_ServerTimeVerficiation",   //Time restrictions are checked by other means
            "_energyLevel_EnergyLevelVerification",     //Time restrictions are checked by other means
            "InstallDate",                              //Can change when a user data rebuild occurs
        };
    }
}
