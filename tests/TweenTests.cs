/*
 * Tests for the tween components, each run on a host that steps frames and records console output.
 * Each test starts a tween with Begin, advances frames and checks the driven property partway and
 * at the end. The partway numbers assume 60 frames per tweened second, so 30 frames is half of a
 * one-second tween. The tests also check that a finished tween disables itself and that calling
 * Begin again on the same object restarts it.
 */
using Melmera;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenTests : HostTest
{
    [Fact]
    public void PositionTweenMovesLocalOrWorldPositionAndStopsAtTheTarget()
    {
        // The parent sits at y = 5, so a local target and a world target produce world positions
        // that differ by that offset.
        Transform parent = new GameObject("parent").transform;
        parent.position = new Vector3(0, 5, 0);
        Transform local = new GameObject("local").transform;
        Transform world = new GameObject("world").transform;
        local.parent = parent;
        world.parent = parent;

        TweenPositionU tween = TweenPositionU.Begin(local.gameObject, 1f, new Vector3(10, 0, 0));
        TweenPositionU.Begin(world.gameObject, 1f, new Vector3(10, 0, 0), true);
        Frames(30);
        // 30 of the 60 frames is half the way, so x has gone from 0 to 5 of the target's 10.
        Assert.Equal(5f, local.localPosition.x, 3);
        // One frame more than the remaining 30, so the tween has passed its end and stopped.
        Frames(31);

        Assert.Equal(new Vector3(10, 5, 0), local.position);
        Assert.Equal(new Vector3(10, 0, 0), world.position);
        Assert.False(tween.enabled);

        // A zero duration sets the value at once; Begin reuses the same component, so tween stays
        // disabled.
        TweenPositionU.Begin(local.gameObject, 0f, new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), local.localPosition);
        Assert.False(tween.enabled);

        local.localPosition = new Vector3(4, 0, 0);
        tween.SetStartToCurrentValue();
        local.localPosition = new Vector3(6, 0, 0);
        tween.SetEndToCurrentValue();
        Assert.Equal(new Vector3(4, 0, 0), tween.from);
        Assert.Equal(new Vector3(6, 0, 0), tween.to);
        // These two setters are non-public, so reflection is the only way to reach them from here.
        typeof(TweenPositionU).GetMethod("SetCurrentValueToStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tween, null);
        Assert.Equal(new Vector3(4, 0, 0), local.localPosition);
        typeof(TweenPositionU).GetMethod("SetCurrentValueToEnd", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tween, null);
        Assert.Equal(new Vector3(6, 0, 0), local.localPosition);
    }

    [Fact]
    public void ColorTweenDrivesTheImageElseTheTextElseDisablesItself()
    {
        Image image = new GameObject("image").AddComponent<Image>();
        Text text = new GameObject("text").AddComponent<Text>();
        TweenColorUGUI.Begin(image.gameObject, 0.5f, Color.green);
        TweenColorUGUI.Begin(text.gameObject, 0.5f, Color.green);
        Frames(15);
        // The default white has r = 1 and green has r = 0, so halfway through, r is 0.5 on both
        // targets.
        Assert.Equal(0.5f, image.color.r, 3);
        Assert.Equal(0.5f, text.color.r, 3);
        Frames(16);
        Assert.Equal(0f, image.color.r);
        Assert.Equal(1f, text.color.g);

        // Logging is raised to ALL so the missing-target message reaches console.
        DebugU.logLevel = DebugU.LogLevel.ALL;
        TweenColorUGUI bare = TweenColorUGUI.Begin(new GameObject("bare"), 0.5f, Color.green);
        Frames(2);
        Assert.False(bare.enabled);
        Assert.Contains("Tween Color target is missing", console);
    }

    [Fact]
    public void FillTweenRunsTheImageFillDown()
    {
        Image image = new GameObject("bar").AddComponent<Image>();
        TweenFillUGUI tween = TweenFillUGUI.Begin(image.gameObject, 1f, 0f);
        Frames(15);
        // The fill starts at 1; a quarter of the second has passed, so 1 - 0.25 = 0.75.
        Assert.Equal(0.75f, image.fillAmount, 3);
        Frames(46);
        Assert.Equal(0f, image.fillAmount);
        Assert.False(tween.enabled);
    }

    [Fact]
    public void LightTweenRunsTheIntensityUp()
    {
        Light light = new GameObject("lamp").AddComponent<Light>();
        TweenLight.Begin(light.gameObject, 2f, 8f);
        Frames(60);
        // The default intensity is 1, and halfway to 8 gives 1 + 7 × 0.5 = 4.5.
        Assert.Equal(4.5f, light.intensity, 3);
        Frames(61);
        Assert.Equal(8f, light.intensity);
    }

    [Fact]
    public void DamperCurvesShapeTheWayButAllEndAtTheTarget()
    {
        float[] halfway = new float[6];
        for (int type = 0; type < 6; type++)
        {
            Light light = new GameObject("lamp").AddComponent<Light>();
            light.intensity = 0f;
            // The damper is set on a component added before Begin, which picks up that existing
            // component.
            Host.SetField(light.gameObject.AddComponent<TweenLight>(), "m_damperType", (DamperType)type);
            TweenLight.Begin(light.gameObject, 1f, 8f);
            Frames(30);
            halfway[type] = light.intensity;
            Frames(31);
            Assert.Equal(8f, light.intensity);
        }

        Assert.Equal(4f, halfway[(int)DamperType.Linear], 3);
        Assert.True(halfway[(int)DamperType.EasyIn] < 4f);
        Assert.True(halfway[(int)DamperType.EasyOut] > 4f);
        // Every curve must be strictly inside the range at its midpoint, so none may jump straight
        // to an end value.
        Assert.All(halfway, value => Assert.InRange(value, 0.1f, 7.9f));
    }

    [Fact]
    public void BeginRestartsARunningOrFinishedTween()
    {
        Light light = new GameObject("lamp").AddComponent<Light>();
        light.intensity = 0f;
        TweenLight.Begin(light.gameObject, 1f, 8f);
        Frames(30);

        // The new tween starts from the current 4, not from 0, so after half a second it reads 2.
        AbsTweener tween = TweenLight.Begin(light.gameObject, 1f, 0f);
        Frames(30);
        Assert.Equal(2f, light.intensity, 3);
        Frames(31);
        Assert.False(tween.enabled);

        TweenLight.Begin(light.gameObject, 1f, 8f);
        // Begin re-enables a tween that has already finished.
        Assert.True(tween.enabled);
        Frames(30);
        Assert.Equal(4f, light.intensity, 3);
    }
}
