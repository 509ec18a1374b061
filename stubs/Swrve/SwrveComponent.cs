// Stand-in for the Swrve SDK's SwrveComponent: the component that holds the SDK and its config. The scene
// object the SDK expects is not written, so Instance makes one (hidden, kept across scene loads) when none
// exists.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    static SwrveComponent instance;

    public SwrveSDK SDK;

    public SwrveConfig Config;

    public static SwrveComponent Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SwrveComponent>();
                if (instance == null)
                {
                    GameObject go = new GameObject("SwrveComponent");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SwrveComponent>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        SDK = new SwrveSDK();
        Config = new SwrveConfig();
    }

    public void Init(int appId, string apiKey)
    {
        SDK.Init(this, appId, apiKey, Config);
    }
}
