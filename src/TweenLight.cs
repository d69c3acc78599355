/*
 * Tweens a Light's intensity between from and to, caching the Light on the first access of value.
 * The Range attributes limit only Inspector editing to 0..8; Begin accepts any target intensity.
 */
using UnityEngine;

[AddComponentMenu("Melmera/Tween/Tween Light")]
[RequireComponent(typeof(Light))]


public class TweenLight : AbsTweener {

    /*
     *  Atributes
     */
    [Range(0f, 8f)]
    public float from = 1.0f;

    [Range(0f, 8f)]
    public float to = 1.0f;
    private bool m_chached = false;

    private Light m_light = null;

    public float value {
        get {
            if (!m_chached) {
                this.Cache();
            }
                
            return this.m_light.intensity;
        }
        set {
            if (!m_chached) {
                this.Cache();

            }
            this.m_light.intensity = value;
        }
    }

    private void Cache () {
        m_chached = true;
        m_light = GetComponent<Light>();
    }
                

    protected override void OnUpdate (float factor, bool isFinished) {
        this.value = Mathf.Lerp(from, to, factor);
    }

    /*
     *  Methods
     */
    static public AbsTweener Begin (GameObject go, float duration, float value) {
        // This overload returns the base type AbsTweener rather than TweenLight, so callers must
        // cast to reach from, to or value.
        TweenLight tween = Begin<TweenLight>(go, duration);
        tween.from = tween.value;
        tween.to = value;

        // A zero or negative duration applies the end intensity immediately and disables the
        // tween.
        if ( duration <= 0.0f ) {
            tween.Sample(1.0f, true);
            tween.enabled = false;
        }

        return tween;
    }
        

    public override void SetStartToCurrentValue () {
        from = value;
    }
        

    public override void SetEndToCurrentValue () {
        to = value;
    }
}
