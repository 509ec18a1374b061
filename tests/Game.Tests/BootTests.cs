using System;
using System.IO;
using System.Net.Http;
using dalnevex.soccer;
using dortelor.tech.ui;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The start: MainBootstrap boots as stubs/Player joins it (Player.LoadBootScene and
// Player.RunUntilBoot), against the server stand-in on a free loopback port, and the branches the
// boot rests on when the server is not there.
public class BootTests : TestGame
{
    readonly string dataFolder = Directory.CreateTempSubdirectory("boottests").FullName;

    /// <summary>
    /// The id of the team the server holds for the install (GetServerGameState), null for none.
    /// </summary>
    static string ServerTeamOfInstall(SkyServer server, string installID)
    {
        using (HttpClient client = new HttpClient())
        {
            string request = new JObject { ["InstallationID"] = installID }.ToString();
            string response = client.PostAsync(server.Url + "api/Sports_v1/GetServerGameState", new StringContent(request)).Result.Content.ReadAsStringAsync().Result;
            return (string)JObject.Parse(response).SelectToken("State._id");
        }
    }

    [Fact]
    public void NewInstallBootsWithANewTeamTheServerAcceptsAndTheSecondStartFindsIt()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            Boot(port, dataFolder);

            string installID = Sky.SkyClient.installationID;
            string teamID = Manager<GameStateManager>.Instance.GetLocalTeamId();
            Assert.False(string.IsNullOrEmpty(installID));
            Assert.Equal(installID, PlayerPrefs.GetString("SkyInstallationID"));
            Assert.NotNull(teamID);
            // The CreateNewTeam transaction is accepted: the server stores the team for the install
            // and gives it a private code, which the client keeps.
            RunFramesUntil(() => Manager<GameStateManager>.Instance.GetTeamPrivateCode() != string.Empty);
            Assert.NotEqual(string.Empty, Manager<GameStateManager>.Instance.GetTeamPrivateCode());
            Assert.Equal(teamID, ServerTeamOfInstall(server, installID));
            Assert.Equal(1, Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User).user.sessionNumber);
            Assert.Equal(Scenes.Splash, ScreenManager.Instance.CurrentScreen);

            // Second start: same data folder, same server.
            Boot(port, dataFolder);

            Assert.Equal(installID, Sky.SkyClient.installationID);
            Assert.Equal(teamID, Manager<GameStateManager>.Instance.GetLocalTeamId());
            Assert.Equal(Scenes.Splash, ScreenManager.Instance.CurrentScreen);
        }
    }

    [Fact]
    public void WithoutTheServerTheBootAsksAndNoGoesOnOfflineWithSendingDisabled()
    {
        MessageBoxConfig box = null;
        bool answered = false;
        EventManager.EventListenerHandle listener = EventManager.AddListener<ShowMessageBoxEvent>((e, target) => box = e.config);
        try
        {
            LoadBootScene(dataFolder, FreePort());
            bool booted = Player.RunUntilBoot(FrameLimit, () =>
            {
                if (box != null && !answered)
                {
                    answered = true;
                    box.callback(MessageBoxConfig.Button.No);
                }
            });

            Assert.True(answered);
            Assert.Equal(MessageBoxConfig.ButtonConfig.YesNo, box.buttonConfig);
            Assert.True(booted);
            Assert.NotNull(Manager<GameStateManager>.Instance.GetLocalTeamId());
            int sendError = 0;
            Manager<GameStateManager>.Instance.SendCurrentTransactionToServer("Test", (error, valid, transactionID) => sendError = error);
            Assert.Equal(1, sendError);
        }
        finally
        {
            listener.Remove();
        }
    }

    [Fact]
    public void TheShippedTuningHashIsTheHashOfTheShippedTuningCache()
    {
        // A second start unpacks the shipped tuning_cache again only when the shipped sha1 differs
        // from the one it saved (TuningCache.UpdateLocalTuningCacheHashToken).
        string folder = Path.Combine(RepoFolder(), "003_Interactivity/Resources", Sky.TuningCache.LocalTuningCacheFilePath);
        byte[] cache = File.ReadAllBytes(Path.Combine(folder, "tuning_cache"));
        string sha1 = File.ReadAllText(Path.Combine(folder, "sha1"));
        Assert.Equal(Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(cache)).ToLowerInvariant(), sha1);
    }
}
