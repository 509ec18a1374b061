using System.Threading;
using dalnevex.soccer;
using Interactivity;
using UnityEngine;
using Xunit;
using ZendaTro;

// A mini-game: InteractivityManager starts the shooting game's script on a booted game,
// and the script's own rules turn the input the engine stand-in gives (no touch) into the moment's
// result.
public class MiniGameTests : TestGame
{
    [Fact]
    public void WithNoTouchTheShotTimerRunsOutAndTheShootingMomentIsLost()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            Boot(port);

            // MatchFlowBehaviour: the screen's load sets the manager up, StartInteraction starts the moment.
            InteractivityManager manager = InteractivityManager.Get();
            manager.Initialize();
            manager.gameObject.SetActive(true);
            bool? result = null;
            InteractivityInputData input = new InteractivityInputData();
            input.Moment = MatchFlowData.Moment.Shoot;
            input.IsFromMatchFlow = false;
            manager.StartNewGame(input);
            GameScript game = manager.GetActiveGameScript();
            Assert.IsType<ShootingGameScript>(game);
            game.OnResult += success => result = success;

            for (int frame = 0; frame < 2000 && result == null; frame++)
            {
                Thread.Sleep(15);
                Application.RunFrame();
            }
            Assert.False(result);

            // The moment's camera: a blend started as another ends runs to its end too, and takes
            // the camera to its new field of view.
            Camera camera = GetField<Camera>(game, "InteractivityCamera");
            camera.gameObject.SetActive(true);
            CameraBlend blend = camera.GetComponent<CameraBlend>();
            Transform first = new GameObject("First").transform, second = new GameObject("Second").transform;
            first.position = Vector3.up;
            second.position = Vector3.right;
            bool ended = false;
            blend.StartBlend(first, () => blend.StartBlend(second, () => ended = true, 0.1f, 40f), 0.1f);
            Assert.True(RunFramesUntil(() => ended));
            Assert.Equal(second.position, camera.transform.position);
            Assert.Equal(40f, camera.fieldOfView);
        }
    }
}
