/*
 * Tweens an Image's fillAmount between from and to. The Image is fetched on the first access of
 * value and cached, and Begin starts a tween from the current fill.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Melmera/Tween/Tween Fill (UGUI)")]
[RequireComponent(typeof(Image))]
public class TweenFillUGUI : AbsTweener
{
    [Range(0f, 1f)]
    public float from = 1f;
    [Range(0f, 1f)]
    public float to = 1f;

    private bool m_chached = false;
    private Image m_sprite = null;

    public float value {
        get {
            if (!m_chached) Cache();

            return m_sprite.fillAmount;
        }
        set {
            if (!m_chached) Cache();

            m_sprite.fillAmount = value;
        }
    }

    void Cache () {
        m_chached = true;
        m_sprite = GetComponent<Image>();
    }

    protected override void OnUpdate (float factor, bool isFinished) {
        // Mathf.Lerp clamps factor, so the fill stays between from and to even if factor falls
        // outside 0..1.
        value = Mathf.Lerp(from, to, factor);
    }
        
    static public TweenFillUGUI Begin (GameObject go, float duration, float value) {
        TweenFillUGUI transfTween = Begin<TweenFillUGUI>(go, duration);
        transfTween.from = transfTween.value;
        transfTween.to = value;

        // A non-positive duration applies the end fill at once and disables the tween.
        if (duration <= 0f) {
            transfTween.Sample(1f, true);
            transfTween.enabled = false;
        }
        return transfTween;
    }

    public override void SetStartToCurrentValue () {
        from = value;
    }

    public override void SetEndToCurrentValue () {
        to = value;
    }
}
