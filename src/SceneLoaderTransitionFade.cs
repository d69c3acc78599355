/*
 * Fades a CanvasGroup's alpha from 0 to 1 on forward play and from 1 to 0 on backward play, over
 * duration seconds.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Melmera/UI/Scene Loader/Transition Fade")]
public class SceneLoaderTransitionFade : SceneLoaderTransition {
    CanvasGroup canvas;

    void Awake() {
        canvas = GetComponent<CanvasGroup>();
    }

    protected override IEnumerator ForwardUpdate() {
        float progress = 0f;
        while (progress < 1f) {
            // Progress may overshoot 1 on the last frame, but Mathf.Lerp clamps it, so alpha lands
            // exactly on the target.
            progress += Time.deltaTime / duration;
            canvas.alpha = Mathf.Lerp(0f, 1f, progress);
            yield return null;
        }
    }

    protected override IEnumerator BackwardUpdate() {
        float progress = 0f;
        while (progress < 1f) {
            progress += Time.deltaTime / duration;
            canvas.alpha = Mathf.Lerp(1f, 0f, progress);
            yield return null;
        }
    }
}
