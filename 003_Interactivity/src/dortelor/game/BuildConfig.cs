/*
 * Holds static build settings read from bbsoccer/BuildConfig.json in streaming assets. Load
 * deserializes the file, copies the host and dev-server values into SkyConfig, and registers a
 * changelist line with the debug manager. The public properties read straight from the loaded
 * data, so they need Load to have found the file first.
 */
using dortelor.tech;

namespace dortelor.game
{
    public static class BuildConfig
    {
        private class BuildConfigData
        {
            public string SkyHost = string.Empty;
            public string SkyEventsHost = string.Empty;
            /// <summary>
            /// Json.NET keeps initializers for fields absent from the JSON, so a file without
            /// SkyIsDevServer selects the dev server.
            /// </summary>
            public bool SkyIsDevServer = true;
            public string CdnHost = string.Empty;
            public string P4ChangeList = string.Empty;
            public string ZendaTroLibHash= string.Empty;
        }

        /// <summary>
        /// Caches the converted version; stays null until a hash is available.
        /// </summary>
        private static string _ZendaTroAssemblyVersion;
        private static BuildConfigData _data;

        public static string SkyHost
        {
            get { return _data.SkyHost; }
        }

        public static string SkyEventsHost
        {
            get { return _data.SkyEventsHost; }
        }

        public static bool SkyIsDevServer
        {
            get { return _data.SkyIsDevServer; }
        }

        public static string CdnHost
        {
            get { return _data.CdnHost; }
        }

        public static string P4ChangeList
        {
            get { return _data.P4ChangeList; }
        }

        public static string ZendaTroLibHash
        {
            get { return _data.ZendaTroLibHash; }
        }

        public static string ZendaTroAssemblyVersion
        {
            get
            {
                if (_ZendaTroAssemblyVersion == null)
                {
                    if (_data != null && !string.IsNullOrEmpty(_data.ZendaTroLibHash))
                    {
                        // Converted once and then reused from the cache on later reads.
                        _ZendaTroAssemblyVersion = ZendaTro.HashToVersion.ConvertValue(ZendaTroLibHash);
                    }
                    else
                    {
                        // The default is returned without being cached, so a read after Load can
                        // still convert the real hash.
                        return "1.0.0.0"; //return some default
                    }
                }
                return _ZendaTroAssemblyVersion;
            }
        }

        public static void Load()
        {
            string jsonText = FileUtil.LoadStreamingAssetsText(@"bbsoccer/BuildConfig.json");
            // With null text, _data stays unset and SkyConfig keeps its previous values, but the
            // debug line is still registered.
            if (jsonText != null)
            {
                _data = Newtonsoft.Json.JsonConvert.DeserializeObject<BuildConfigData>(jsonText);
                SkyConfig.skyHost = SkyHost;
                SkyConfig.skyEventsHost = SkyEventsHost;
                SkyConfig.isDevServer = SkyIsDevServer;
                SkyConfig.cdnHost = CdnHost;
            }
            // The method is added as a delegate, so the text is produced each time it is invoked
            // rather than fixed now.
            DebugManager.GetDebugManager().CustomLines.Add(GetP4ChangeList);
        }

        private static string GetP4ChangeList()
        {
            // No space follows "CL" here, unlike GameInfoCLEntry's "CL {0}".
            return "CL" + P4ChangeList;
        }
    }
}
