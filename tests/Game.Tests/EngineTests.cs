using System.Collections;
using System.Collections.Generic;
using Interactivity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The game's behaviours on the engine stand-in, frame by frame (Application.RunFrame).
public class EngineTests : TestGame
{
    const float Frame = 0.05f;

    [Fact]
    public void ScrollbarFadeRunsInCoroutinesUntilTheObjectIsDestroyed()
    {
        Application.RunFrame(Frame);
        var go = new GameObject("Scrollbar");
        go.AddComponent<ScrollbarTweenBehavior>();
        var scrollbar = go.GetComponent<Scrollbar>();
        var group = go.GetComponent<CanvasGroup>();

        // RequireComponent added both, and Awake already ran inside AddComponent: alpha is minAlpha.
        Assert.NotNull(scrollbar);
        Assert.Equal(0f, group.alpha);

        // A change fades in over a quarter of tweenDuration (0.125 s), one step per frame (yield null)...
        scrollbar.value = 0.5f;
        Application.RunFrame(Frame);
        Assert.Equal(0.4f, group.alpha, 3);
        Application.RunFrame(Frame);
        Application.RunFrame(Frame);
        Assert.Equal(1f, group.alpha);

        // ...and fades out again once the scrollbar has been still for half of tweenDuration.
        for (int i = 0; i < 10; i++) Application.RunFrame(Frame);
        Assert.Equal(0f, group.alpha);

        // Destroy takes effect at the end of the frame and stops the fade where it is.
        scrollbar.value = 0.9f;
        Application.RunFrame(Frame);
        Object.Destroy(go);
        Assert.False(go == null);
        Application.RunFrame(Frame);
        float alphaWhenDestroyed = group.alpha;
        for (int i = 0; i < 5; i++) Application.RunFrame(Frame);

        Assert.True(go == null);
        Assert.Null(GameObject.Find("Scrollbar"));
        Assert.Equal(0.8f, alphaWhenDestroyed, 3);
        Assert.Equal(alphaWhenDestroyed, group.alpha);
    }

    [Fact]
    public void SceneLoaderAwakesOnActivationWaitsForTheLoadAndCleansUpOnDestroy()
    {
        var sceneRoot = new GameObject("Stadium_Day");
        var sceneContent = new GameObject("Content");
        sceneContent.transform.SetParent(sceneRoot.transform);
        sceneContent.SetActive(false);

        var host = new GameObject("Loader");
        host.SetActive(false);
        var loader = host.AddComponent<SceneDependencyLoader>();
        Assert.Null(loader.Loaded);             // no Awake while the object is inactive
        Assert.NotNull(loader.Scenes);          // the serialized list exists, as the engine leaves it

        loader.Scenes.Add("Stadium_Day");
        loader.StartActive = true;
        host.SetActive(true);                   // Awake starts one loading coroutine per scene
        Assert.NotNull(loader.Loaded);
        Assert.False(loader.AllScenesLoaded());

        Application.RunFrame(Frame);            // the additive load finishes at the end of this frame
        Assert.False(loader.AllScenesLoaded());
        Application.RunFrame(Frame);            // the coroutine resumes after the AsyncOperation
        Assert.True(loader.AllScenesLoaded());
        Assert.Same(sceneRoot, loader.GetScene("Stadium_Day"));
        Assert.True(sceneContent.activeInHierarchy);

        Object.Destroy(host);                   // OnDestroy destroys the loaded scene roots
        Application.RunFrame(Frame);
        Assert.True(host == null);
        Assert.True(sceneRoot == null);
        Assert.True(sceneContent == null);
    }

    [Fact]
    public void DefenderHintEnablesOnActivationAndUpdatesEveryActiveFrame()
    {
        var go = new GameObject("Hint");
        go.SetActive(false);
        var material = new Material(Shader.Find("Particles/Additive"));
        go.AddComponent<MeshRenderer>().material = material;
        var hint = go.AddComponent<DefenderHint>();
        Assert.Equal(Vector2.zero, material.GetTextureOffset("_MainTex"));

        go.SetActive(true);                     // OnEnable puts the arrow at its start offset
        Assert.Equal(0.65f, material.GetTextureOffset("_MainTex").x, 3);

        hint.ActivateHighlight(true);
        Application.RunFrame(0.1f);             // Update scrolls by unscaledDeltaTime * 1.5
        Assert.Equal(0.8f, material.GetTextureOffset("_MainTex").x, 3);

        go.SetActive(false);                    // no Update while inactive
        Application.RunFrame(0.1f);
        Assert.Equal(0.8f, material.GetTextureOffset("_MainTex").x, 3);

        go.SetActive(true);                     // OnEnable again
        Assert.Equal(0.65f, material.GetTextureOffset("_MainTex").x, 3);
        Object.DestroyImmediate(go);
    }

    [Fact]
    public void StartRunsAtTheFirstFrameNotInAddComponent()
    {
        var exceptions = new List<string>();
        Application.RegisterLogCallback((condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); });

        // Its OnDestroy disposes what Start made: destroyed before any frame, Start never ran.
        var early = new GameObject("Early").AddComponent<AndroidImmersiveMode>();
        Object.DestroyImmediate(early.gameObject);
        Assert.Single(exceptions);

        var started = new GameObject("Started").AddComponent<AndroidImmersiveMode>();
        Application.RunFrame(Frame);
        Object.DestroyImmediate(started.gameObject);
        Assert.Single(exceptions);

        Application.RegisterLogCallback(null);
    }

    [Fact]
    public void SpinUpdatesAndItsCoroutinesWaitForSecondsAndNestedCoroutines()
    {
        Application.RunFrame(Frame);
        var spin = new GameObject("Spinner").AddComponent<Spin>();
        spin.Active = true;
        spin.speed = 90f;
        Application.RunFrame(0.5f);             // Update: accumulated 0.5 s at 90 degrees a second
        Assert.Equal(45f, spin.transform.rotation.eulerAngles.y, 2);

        var steps = new List<string>();
        spin.In(1f, () => steps.Add("in"));     // the game's WaitForSeconds helper
        spin.StartCoroutine(Sequence(spin, steps));
        Assert.Empty(steps);

        Application.RunFrame(0.25f);
        Assert.Equal(new[] { "next frame" }, steps);
        Application.RunFrame(0.25f);
        Application.RunFrame(0.25f);
        Assert.Equal(new[] { "next frame", "inner", "after inner" }, steps);
        Application.RunFrame(0.25f);
        Assert.Equal(new[] { "next frame", "inner", "after inner", "in" }, steps);

        // Destroying the object stops what its coroutines still wait for.
        spin.In(1f, () => steps.Add("late"));
        Application.RunFrame(0.25f);
        Object.Destroy(spin.gameObject);
        for (int i = 0; i < 8; i++) Application.RunFrame(0.25f);
        Assert.DoesNotContain("late", steps);
        Assert.True(spin == null);
    }

    static IEnumerator Sequence(Spin spin, List<string> steps)
    {
        yield return null;
        steps.Add("next frame");
        yield return spin.In(0.5f, () => steps.Add("inner"));
        steps.Add("after inner");
    }
}
