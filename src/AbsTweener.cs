using UnityEngine;
using Melmera;

/// <summary>
/// Base of the tweens: runs a factor from 0 to 1 over duration seconds of frames, shapes it with
/// the DamperType curve and hands it to OnUpdate, then disables itself at the end.
/// </summary>
public abstract class AbsTweener : MonoBehaviour {
    [SerializeField] private DamperType m_damperType = DamperType.Linear;

    private float m_duration = 1f;
    private float m_factor = 0f;

    /// <summary>
    /// Gets the T on go or adds one, and restarts it from the beginning with that duration.
    /// </summary>
    static public T Begin<T> (GameObject go, float duration) where T : AbsTweener {
        T tween = go.GetComponent<T>();

        if (tween == null)
            tween = go.AddComponent<T>();

        tween.m_duration = duration;
        tween.m_factor = 0f;
        tween.enabled = true;
        return tween;
    }

    /// <summary>
    /// Each curve maps 0 to 0 and 1 to 1. Halfway through, EasyIn is behind Linear and EasyOut ahead.
    /// </summary>
    public void Sample (float factor, bool isFinished) {
        switch (m_damperType) {
            case DamperType.EasyIn: factor = factor * factor; break;
            case DamperType.EasyOut: factor = 1f - (1f - factor) * (1f - factor); break;
            case DamperType.EasyInOut: factor = factor * factor * (3f - 2f * factor); break;
            case DamperType.SmootherInOut: factor = factor * factor * factor * (factor * (factor * 6f - 15f) + 10f); break;
            case DamperType.HalfOut: factor = factor * (1.5f - 0.5f * factor); break;
        }

        OnUpdate(factor, isFinished);
    }

    protected abstract void OnUpdate (float factor, bool isFinished);

    public abstract void SetStartToCurrentValue ();

    public abstract void SetEndToCurrentValue ();

    void Update () {
        m_factor += Time.deltaTime / m_duration;

        bool isFinished = m_factor >= 1f;
        if (isFinished) m_factor = 1f;

        Sample(m_factor, isFinished);

        if (isFinished) enabled = false;
    }
}
