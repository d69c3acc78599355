/*
 * Base for scene-loading transitions: PlayForward or PlayBackward starts a coroutine that runs the
 * subclass's forward or backward animation, then calls onFinish once it completes.
 */
using System;
using System.Collections;
using UnityEngine;
using Melmera;

public abstract class SceneLoaderTransition : MonoBehaviour {
    [SerializeField] protected float m_duration = 0f;

    public virtual float duration {
        get { return m_duration; }
    }

    IEnumerator UpdateRoutine (bool forward, Action onFinish) {
        if (forward) {
            yield return ForwardUpdate();
        }
        else {
            yield return BackwardUpdate();   
        }
        onFinish.Fire();
    }

    public virtual void PlayForward(Action onFinish = null) {
        Play(true, onFinish);
    }

    public virtual void PlayBackward(Action onFinish = null) {
        Play(false, onFinish);
    }

    protected virtual void Play(bool forward, Action onFinish) {
        // Stopping first cancels any transition still running, so only the latest call's onFinish
        // is reached.
        StopAllCoroutines();
        StartCoroutine(UpdateRoutine(forward, onFinish));
    }

    protected abstract IEnumerator ForwardUpdate ();

    protected abstract IEnumerator BackwardUpdate ();
}
