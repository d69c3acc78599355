/*
 * Drives CrossInputHandler and OrientationManager with the host's simulated buttons, axes, device
 * orientation and frame clock. Each event of an input action is logged as a "name event" string,
 * so the assertions fix both which events a frame raises and their order. Press advances exactly
 * one frame per state change, so each press or release lasts one frame. OrientationManager is
 * switched on through its static enabled flag, which creates the manager object. It reports the
 * screen orientation first, then each new device orientation that its detection flags allow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class InputTests : HostTest
{
    readonly List<string> m_log = new List<string>();

    /// <summary>
    /// The action is passed by ref, so the handlers are added to the handler's own field.
    /// </summary>
    void Listen(ref CrossInputHandler.InputActions action, string name)
    {
        action.onPress += () => m_log.Add(name + " press");
        action.OnHold += () => m_log.Add(name + " hold");
        action.OnTap += () => m_log.Add(name + " tap");
        action.onDoubleTap += () => m_log.Add(name + " double");
        action.onRelease += () => m_log.Add(name + " release");
        action.onAxis += value => m_log.Add(name + " axis " + value);
    }

    static void Press(string button, bool held)
    {
        Host.SetButton(button, held);
        Host.Frame(FRAME);
    }

    [Fact]
    public void ButtonsAxesAndTheMouseRaiseTheirEvents()
    {
        // instance refers to the component added here, once it has woken.
        new GameObject("input").AddComponent<CrossInputHandler>();
        CrossInputHandler input = CrossInputHandler.instance;
        Listen(ref input.m_jump, "jump");
        Listen(ref input.m_axis_hor, "hor");
        Frames(30);
        // A one-frame press raises press and hold, then the release frame raises tap and release.
        Press("Jump", true);
        Press("Jump", false);
        // The axis held at -0.3 behaves like a button: press on the first frame, then hold and the
        // axis value on each frame. At -0.05 it counts as let go, so that frame raises tap and
        // release with no axis event.
        Host.SetAxis("Horizontal", -0.3f);
        Frames(2);
        Host.SetAxis("Horizontal", -0.05f);
        Host.Frame(FRAME);
        Assert.Equal(new[] { "jump press", "jump hold", "jump tap", "jump release", "hor press", "hor hold", "hor axis -0.3",
            "hor hold", "hor axis -0.3", "hor tap", "hor release" }, m_log);

        List<string> mouse = new List<string>();
        input.m_mouse.onPress += button => mouse.Add("press " + button);
        input.m_mouse.onRelease += button => mouse.Add("release " + button);
        input.m_mouse.onMouseAxis += (x, y) => mouse.Add("axis " + x + " " + y);
        // Mouse X stays at 1.5, so onMouseAxis fires on each frame, before that frame's button
        // event, with 0 for y.
        Host.SetAxis("Mouse X", 1.5f);
        Press("mouse 0", true);
        Assert.True(input.m_mouse.leftMB);
        Press("mouse 0", false);
        Assert.False(input.m_mouse.leftMB);
        Assert.Equal(new[] { "axis 1.5 0", "press 0", "axis 1.5 0", "release 0" }, mouse);

        m_log.Clear();
        input.m_fire1.onPress += () => m_log.Add("Fire1");
        input.m_fire2.onPress += () => m_log.Add("Fire2");
        input.m_fire3.onPress += () => m_log.Add("Fire3");
        input.m_submit.onPress += () => m_log.Add("Submit");
        input.m_cancel.onPress += () => m_log.Add("Cancel");
        input.m_axis_ver.onPress += () => m_log.Add("Vertical");
        // Each named button drives its own action, and a Vertical axis of 1 raises that action's
        // press.
        foreach (string button in new[] { "Fire1", "Fire2", "Fire3", "Submit", "Cancel" })
        {
            Press(button, true);
            Press(button, false);
        }
        Host.SetAxis("Vertical", 1f);
        Host.Frame(FRAME);
        Assert.Equal(new[] { "Fire1", "Fire2", "Fire3", "Submit", "Cancel", "Vertical" }, m_log);
    }

    [Fact]
    public void TapsHoldsAndDoubleTapsFollowTheirDelays()
    {
        // m_rawAxis is set before Awake, as a scene would set it.
        CrossInputHandler input = Add<CrossInputHandler>(new GameObject("input"), ("m_rawAxis", false));
        Listen(ref input.m_jump, "jump");
        Frames(30);
        Host.SetButton("Jump", true);
        // Four held frames give a press and one hold per frame, and tapDuration grows to 4/60 s.
        Frames(4);
        Assert.Equal(4f / 60f, input.m_jump.tapDuration, 4);
        // Releasing after four frames raises release but no tap, unlike the one-frame press above.
        Press("Jump", false);
        Assert.Equal(new[] { "jump press", "jump hold", "jump hold", "jump hold", "jump hold", "jump release" }, m_log);

        m_log.Clear();
        // Thirty idle frames keep the next press from pairing with the previous sequence.
        Frames(30);
        // Of four quick taps, the 2nd and 4th presses raise a double tap, so taps pair two by two,
        // and each release still raises a tap.
        for (int i = 0; i < 4; i++)
        {
            Press("Jump", true);
            Press("Jump", false);
        }
        Assert.Equal(new[] { "jump press", "jump press", "jump double", "jump press", "jump press", "jump double" },
            m_log.FindAll(e => e == "jump press" || e == "jump double"));
        Assert.Equal(4, m_log.FindAll(e => e == "jump tap").Count);

        m_log.Clear();
        Listen(ref input.m_axis_hor, "hor");
        // With raw axes off, the first frame at 0.5 still raises press and hold and reports 0.5.
        Host.SetAxis("Horizontal", 0.5f);
        Host.Frame(FRAME);
        Assert.Equal(new[] { "hor press", "hor hold", "hor axis 0.5" }, m_log);
    }

    [Fact]
    public void OrientationManagerReportsTheScreenThenEachNewDeviceOrientation()
    {
        Screen.autorotateToPortrait = Screen.autorotateToLandscapeLeft = true;
        Screen.orientation = ScreenOrientation.Portrait;
        // The manager is created while Game is open; after Game is unloaded, the same instance is
        // still returned at the end.
        Host.AddScene("Game", () => { });
        Host.OpenScene("Game");
        List<DeviceOrientation> reports = new List<DeviceOrientation>();

        // Enabling creates the manager object, named _OrientationManager, on demand.
        OrientationManager.enabled = true;
        OrientationManager manager = OrientationManager.instance;
        manager.onOrientationChange += reports.Add;
        Assert.Equal("_OrientationManager", manager.name);
        // On its first frame the manager reports the current screen orientation as a device
        // orientation.
        Host.Frame(FRAME);
        Assert.Equal(new[] { DeviceOrientation.Portrait }, reports);

        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Frames(60);
        Assert.Equal(new[] { DeviceOrientation.Portrait, DeviceOrientation.LandscapeLeft }, reports);

        SceneManager.UnloadScene("Game");
        // While disabled, nothing is reported. The switch back to Portrait is reported once the
        // manager is enabled again.
        OrientationManager.enabled = false;
        Assert.False(OrientationManager.enabled);
        Input.deviceOrientation = DeviceOrientation.Portrait;
        Frames(60);
        Assert.Equal(2, reports.Count);

        OrientationManager.enabled = true;
        Assert.True(OrientationManager.enabled);
        Frames(60);
        Assert.Equal(new[] { DeviceOrientation.Portrait, DeviceOrientation.LandscapeLeft, DeviceOrientation.Portrait }, reports);
        Assert.Same(manager, OrientationManager.instance);
    }

    [Fact]
    public void OrientationsThatAreNotDetectedAreNotReported()
    {
        // The detection flags follow these autorotate settings: portrait off, landscape on, face
        // off.
        Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.Portrait;
        List<DeviceOrientation> reports = new List<DeviceOrientation>();

        OrientationManager.enabled = true;
        OrientationManager manager = OrientationManager.instance;
        manager.onOrientationChange += reports.Add;
        // With frequency at 0.1, ten frames per orientation are enough for each change to be seen.
        manager.frequency = 0.1f;
        Assert.False(manager.detectPortrait);
        Assert.True(manager.detectLandscape);
        Assert.False(manager.detectFace);

        // Portrait and FaceUp are not detected, so they are ignored. The second LandscapeRight
        // matches the last report, so LandscapeRight is reported once. The initial Portrait screen
        // is not reported either.
        foreach (DeviceOrientation device in new[] { DeviceOrientation.Portrait, DeviceOrientation.LandscapeRight, DeviceOrientation.FaceUp, DeviceOrientation.LandscapeRight })
        {
            Input.deviceOrientation = device;
            Frames(10);
        }
        // All three detections are switched on, so FaceDown is then reported.
        manager.Setup(true, true, true);
        Input.deviceOrientation = DeviceOrientation.FaceDown;
        Frames(10);
        Assert.Equal(new[] { DeviceOrientation.LandscapeRight, DeviceOrientation.FaceDown }, reports);
    }
}
