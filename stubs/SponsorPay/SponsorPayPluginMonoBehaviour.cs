// Stand-in for the SponsorPay plugin's SponsorPayPluginMonoBehaviour (namespace SponsorPay): the component
// that creates the plugin object when it wakes.
using UnityEngine;

namespace SponsorPay
{
    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        public static SponsorPayPlugin PluginInstance;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            PluginInstance = new SponsorPayPlugin();
        }
    }
}
