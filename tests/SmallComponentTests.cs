/*
 * Tests several small components with helper types defined here. TargetEnabled keeps, disables or
 * destroys its object by platform flags and the debug flag, and its fields are set before it
 * wakes. AnimationStateBehavior forwards state callbacks to each IAnimationController on the
 * animator's object. UnscaledTimeParticle and WaitForUnscaledSeconds advance on unscaled frame
 * time while timeScale is 0. Singleton keeps the first instance to wake and destroys later ones.
 */
using System.Collections;
using System.Collections.Generic;
using Melmera;
using UnityEngine;
using Xunit;

public class SmallComponentTests : HostTest
{
    public class Listener : MonoBehaviour, IAnimationController
    {
        /// <summary>
        /// The list is static and shared by every Listener, so the test that uses it clears it
        /// first.
        /// </summary>
        public static List<string> calls = new List<string>();

        public void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex) { calls.Add(name + " enter " + layerIndex); }

        public void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex) { calls.Add(name + " update " + layerIndex); }

        public void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex) { calls.Add(name + " exit " + layerIndex); }
    }

    public class Waiter : MonoBehaviour
    {
        public bool done;

        public IEnumerator Wait()
        {
            // Completes after 2 s of unscaled frame time.
            yield return new WaitForUnscaledSeconds(2f);
            done = true;
        }
    }

    public class Boss : Singleton<Boss>
    {
    }

    public class BossFinder : MonoBehaviour
    {
        public Boss found;

        /// <summary>
        /// The finder is added before Boss on the same inactive object, so this checks that
        /// instance resolves to that Boss whichever wakes first.
        /// </summary>
        void Awake() { found = Boss.instance; }
    }

    /// <summary>
    /// The flags are set before TargetEnabled wakes, since it acts on its object when it wakes.
    /// </summary>
    static GameObject Targeted(params (string field, object value)[] flags)
    {
        GameObject go = new GameObject("target");
        Add<TargetEnabled>(go, flags);
        return go;
    }

    [Fact]
    public void TargetEnabledDisablesTheObjectOnAPlatformWhoseFlagIsOff()
    {
        // The platform is read when each object is created: on Android an object with only the iOS
        // flag is disabled, and one with the Android flag stays active. With no flags at all, the
        // object stays active on Linux.
        Application.platform = RuntimePlatform.Android;
        GameObject off = Targeted(("m_iOS", true));
        GameObject on = Targeted(("m_Android", true));
        Application.platform = RuntimePlatform.LinuxPlayer;
        GameObject unlisted = Targeted();

        Assert.False(off.activeSelf);
        Assert.True(on.activeSelf);
        Assert.True(unlisted.activeSelf);
    }

    [Fact]
    public void TargetEnabledDestroysOrDisablesByPlatformAndByTheDebugFlag()
    {
        // With the Destroy handle on OSX, no flag gives a destroyed object, while the Standalone
        // flag keeps it.
        var destroy = ("m_handle", (object)TargetEnabledHandle.Destroy);
        Application.platform = RuntimePlatform.OSXPlayer;
        GameObject destroyed = Targeted(destroy);
        GameObject standalone = Targeted(destroy, ("m_Standalone", true));
        Application.platform = RuntimePlatform.WebGLPlayer;
        GameObject web = Targeted(("m_Web", true));
        Application.platform = RuntimePlatform.IPhonePlayer;
        GameObject phone = Targeted(("m_Android", true));
        Application.platform = RuntimePlatform.LinuxPlayer;
        // The m_Debug flag depends on DebugU.logLevel: with logging NONE from HostTest the object
        // is disabled, and with ALL it is kept.
        GameObject debugOnly = Targeted(("m_Debug", true));
        DebugU.logLevel = DebugU.LogLevel.ALL;
        GameObject debugKept = Targeted(("m_Debug", true));
        // A frame is needed so the destroy takes effect before the == null check.
        Host.Frame(FRAME);

        Assert.True(destroyed == null);
        Assert.True(standalone != null && web.activeSelf && debugKept.activeSelf);
        Assert.False(phone.activeSelf);
        Assert.False(debugOnly.activeSelf);
    }

    [Fact]
    public void AnimationStateCallbacksReachEveryControllerInOrder()
    {
        Listener.calls.Clear();
        GameObject go = new GameObject("hero");
        Animator animator = go.AddComponent<Animator>();
        // Waiter sits between the two Listeners and is not a controller, so only the two Listeners
        // are called, in order, with the layer index passed through.
        go.AddComponent<Listener>();
        go.AddComponent<Waiter>();
        go.AddComponent<Listener>();

        AnimationStateBehavior behaviour = new AnimationStateBehavior();
        behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);
        behaviour.OnStateUpdate(animator, new AnimatorStateInfo(), 1);
        behaviour.OnStateExit(animator, new AnimatorStateInfo(), 2);

        Assert.Equal(new[] { "hero enter 0", "hero enter 0", "hero update 1", "hero update 1", "hero exit 2", "hero exit 2" }, Listener.calls);
    }

    [Fact]
    public void ParticlesRunOnUnscaledTimeOnlyWhileTimeIsStopped()
    {
        GameObject go = new GameObject("sparks");
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        go.AddComponent<UnscaledTimeParticle>();

        // While timeScale is 0, three 0.1 s frames advance the particles by 0.3 s. At timeScale 1
        // the component adds nothing, so the time stays 0.3.
        Time.timeScale = 0f;
        Frames(3, 0.1f);
        Assert.Equal(0.3f, particles.time, 4);
        Time.timeScale = 1f;
        Frames(3, 0.1f);
        Assert.Equal(0.3f, particles.time, 4);
    }

    [Fact]
    public void UnscaledWaitResumesAfterItsSecondsOfFramesWhileTimeIsStopped()
    {
        Time.timeScale = 0f;
        Waiter waiter = new GameObject("waiter").AddComponent<Waiter>();
        waiter.StartCoroutine(waiter.Wait());

        // 1.5 s of unscaled frames is short of 2 s; the fourth frame reaches 2.0 and the wait
        // resumes.
        Frames(3, 0.5f);
        Assert.False(waiter.done);
        Host.Frame(0.5f);
        Assert.True(waiter.done);
    }

    [Fact]
    public void TheFirstSingletonToWakeIsTheInstanceAndLaterOnesDestroyThemselves()
    {
        DebugU.logLevel = DebugU.LogLevel.ALL;
        // The object is inactive, so both components are added before either wakes.
        GameObject scene = new GameObject("scene");
        scene.SetActive(false);
        BossFinder finder = scene.AddComponent<BossFinder>();
        Boss boss = scene.AddComponent<Boss>();
        scene.SetActive(true);
        Assert.Same(boss, finder.found);

        GameObject second = new GameObject("second");
        // The second Boss finds the instance already set, so it logs and destroys itself; the
        // destroy lands after a frame.
        second.AddComponent<Boss>();
        Host.Frame(FRAME);
        Assert.True(second == null);
        Assert.Same(boss, Boss.instance);
        Assert.Contains("already exist", console);

        // Destroying the instance's object clears hasInstance after the frame.
        GameObject.Destroy(scene);
        Host.Frame(FRAME);
        Assert.False(Boss.hasInstance);
    }
}
