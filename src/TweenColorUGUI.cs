/*
 * Tweens the color of a UGUI Image or Text between from and to, with the AbsTweener base driving
 * OnUpdate. The target graphic is looked up on the first access of value and cached from then on.
 */
using UnityEngine;
using UnityEngine.UI;
using Melmera;

[RequireComponent(typeof(Graphic))]
[AddComponentMenu("Melmera/Tween/Tween Color (UGUI)")]
public class TweenColorUGUI : AbsTweener {
    public Color from = Color.white;
    public Color to = Color.white;

    private bool m_chached = false;
    private bool m_isImage = false;
    private Image m_image = null;
    private Text m_text = null;

    public Color value {
        get {
            if (!m_chached) Cache();

            if (m_isImage)
                return m_image.color;
            else if (m_text != null)
                return m_text.color;

            return from;
        }
        set {
            if (!m_chached) Cache();

            // With no target cached, a write is ignored.
            if (m_isImage)
                m_image.color = value;
            else if (m_text != null)
                m_text.color = value;
        }
    }

    /// <summary>
    /// Looks for an Image first and uses Text only when there is none. With neither, the tween
    /// disables itself and logs a warning, and value stays at from.
    /// </summary>
    void Cache () {
        m_chached = true;
        m_image = GetComponent<Image>();

        if (m_image != null) {
            m_isImage = true;
        }
        else {
            m_text = GetComponent<Text>();
        }

        if ( m_text == null && m_image == null ) {
            enabled = false;
            if ( DebugU.logLevel > DebugU.LogLevel.NONE )
                Debug.LogWarning("Tween Color target is missing;");
        }
    }
        
    protected override void OnUpdate (float factor, bool isFinished) {
        // Color.Lerp clamps factor to 0..1, so the color never goes past from or to.
        value = Color.Lerp(from, to, factor);
    }
        
    static public TweenColorUGUI Begin (GameObject go, float duration, Color value) {
        TweenColorUGUI transfTween = Begin<TweenColorUGUI>(go, duration);
        // from is read before to is set, so the tween starts from whatever color the graphic
        // currently shows.
        transfTween.from = transfTween.value;
        transfTween.to = value;

        // A zero or negative duration samples the end state (factor 1, finished) at once and
        // disables the tween so it does not run again.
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
