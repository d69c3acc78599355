/*
 * Runs SceneLoader through a simulated build of four scenes. Menu opens first, and the SceneLoader
 * scene holds the fade and the loader. After a load request, RunLoader steps frames until the
 * loader stops. It records the loader's events, its progress and the fade's alpha. The assertions
 * then require that only the target scene is left, with the loader and its fade gone.
 */
using System.Collections.Generic;
using System.Linq;
using Melmera;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneLoaderTests : HostTest
{
    readonly List<float> m_progress = new List<float>();
    readonly List<float> m_alpha = new List<float>();
    readonly List<string> m_events = new List<string>();

    /// <summary>The build's scenes, as the example registers them, with "Other" last.</summary>
    static void RegisterScenes(bool smoothProgress = true)
    {
        // Registration order sets the build indices: Menu 0, SceneLoader 1, Level 2, Other 3. That
        // is why index 2 loads Level and index 4 is out of range.
        Host.AddScene("Menu", () => new GameObject("menu"));
        Host.AddScene("SceneLoader", () =>
        {
            GameObject fade = new GameObject("fade");
            fade.AddComponent<CanvasGroup>();
            // The fade lasts 0.5 s, which is 30 frames at 1/60.
            Add<SceneLoaderTransitionFade>(fade, ("m_duration", 0.5f));
            Add<SceneLoader>(new GameObject("loader"), ("m_smoothProgress", smoothProgress));
        });
        Host.AddScene("Level", () => new GameObject("level"));
        Host.AddScene("Other", () => new GameObject("other"));
        Host.OpenScene("Menu");
    }

    /// <summary>Runs frames until the loader is done, recording its events, progress and the fade's alpha.</summary>
    void RunLoader()
    {
        // The 600-frame cap (10 s) makes a stuck loader fail the assert below instead of looping
        // forever.
        for (int frame = 0; SceneLoader.loading && frame < 600; frame++)
        {
            Host.Frame(FRAME);
            // Subscribes on the first frame the loader exists; the empty event list keeps it from
            // subscribing twice.
            if (SceneLoader.hasInstance && m_events.Count == 0)
            {
                m_events.Add("started");
                SceneLoader.instance.onUpdateLoader += m_progress.Add;
                SceneLoader.instance.onWillUnloadLastScene += scene => m_events.Add("unload " + scene.name);
                SceneLoader.instance.onFinishTransitionEnd += () => m_events.Add("finished");
            }
            CanvasGroup fade = GameObject.FindObjectOfType<CanvasGroup>();
            if (fade != null) m_alpha.Add(fade.alpha);
        }
        Assert.False(SceneLoader.loading);
    }

    static void AssertOnly(string activeScene)
    {
        Assert.Equal(activeScene, SceneManager.GetActiveScene().name);
        // A lookup of a scene that is not loaded yields a scene whose name is null.
        Assert.Null(SceneManager.GetSceneByName("Menu").name);
        Assert.Null(SceneManager.GetSceneByName("SceneLoader").name);
        Assert.False(SceneLoader.hasInstance);
        Assert.Null(GameObject.FindObjectOfType<CanvasGroup>());
    }

    /// <summary>The menu was unloaded once faded out, the progress rose to 1 and the fade went up, then down.</summary>
    void AssertFadedThrough()
    {
        Assert.Equal(new[] { "started", "unload Menu", "finished" }, m_events);
        // Progress never falls: the list equals its sorted copy.
        Assert.Equal(m_progress.OrderBy(p => p), m_progress);
        Assert.Equal(1f, m_progress.Last());
        // Before the first frame at full alpha the values rise, and after it they fall to 0. A
        // peak past frame 20 fits a 30-frame fade-in.
        int peak = m_alpha.IndexOf(1f);
        Assert.Equal(m_alpha.Take(peak).OrderBy(a => a), m_alpha.Take(peak));
        Assert.Equal(m_alpha.Skip(peak).OrderByDescending(a => a), m_alpha.Skip(peak));
        Assert.True(peak > 20 && m_alpha.Last() == 0f);
    }

    [Fact]
    public void LoadingByNameFadesOutTheMenuAndFadesInTheLevel()
    {
        RegisterScenes();
        // The type argument selects which transition component the loader plays.
        SceneLoader.LoadScene("Level", typeof(SceneLoaderTransitionFade));
        RunLoader();

        AssertOnly("Level");
        AssertFadedThrough();
    }

    [Fact]
    public void LoadingByBuildIndexWithRawProgressEndsInThatScene()
    {
        RegisterScenes(false);
        SceneLoader.LoadScene(2, typeof(SceneLoaderTransitionFade));
        RunLoader();

        AssertOnly("Level");
        AssertFadedThrough();
        // With smoothing off, the raw value 0.5 appears among the progress reports.
        Assert.Contains(0.5f, m_progress);
    }

    [Fact]
    public void RefusedLoadsLeaveTheLoaderIdleAndForceSetTargetRedirectsIt()
    {
        DebugU.logLevel = DebugU.LogLevel.ALL;
        RegisterScenes();
        // Each refused call logs a message and leaves loading false: the loader's own scene, an
        // empty name, and index 4, past the four scenes.
        SceneLoader.LoadScene("SceneLoader");
        SceneLoader.LoadScene("");
        SceneLoader.LoadScene(4);
        Assert.False(SceneLoader.loading);
        Assert.Contains("can't call the Loader to load the Loader scene", console);
        Assert.Contains("Scene name to be loaded is null", console);
        Assert.Contains("Scene index to be loaded is out of range", console);

        // The second request is refused while the first runs. ForceSetTarget then turns the
        // running load towards Other.
        SceneLoader.LoadScene("Level");
        SceneLoader.LoadScene("Menu");
        Assert.Contains("There is another Loader operation running", console);
        SceneLoader.ForceSetTarget("Other");
        RunLoader();
        AssertOnly("Other");
    }

    [Fact]
    public void ANewPlayCancelsTheRunningTransitionAndOnlyItsCallbackFires()
    {
        // The fade is tested on its own, without a loader.
        GameObject go = new GameObject("fade");
        CanvasGroup canvas = go.AddComponent<CanvasGroup>();
        SceneLoaderTransitionFade fade = Add<SceneLoaderTransitionFade>(go, ("m_duration", 0.5f));

        fade.PlayForward(() => m_events.Add("forward"));
        // 15 frames are 0.25 s of the 0.5 s fade, so alpha is half way.
        Frames(15);
        Assert.Equal(0.5f, canvas.alpha, 2);
        // Starting backward cancels the forward play, so only the backward callback fires, and
        // alpha returns from 0.5 to 0 within 40 frames.
        fade.PlayBackward(() => m_events.Add("backward"));
        Frames(40);

        Assert.Equal(0f, canvas.alpha);
        Assert.Equal(new[] { "backward" }, m_events);
    }
}
