using UnityEngine;

/// <summary>
/// Custom yield instruction that suspends coroutine execution 
/// until a certain unscaled time.
/// </summary>
public class WaitForUnscaledSeconds : CustomYieldInstruction
{
    // Suspends the coroutine execution until the supplied unscaled time.
    private float m_waitTime;

    /// <summary>Condition to check if to keep waiting</summary>
    public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_waitTime; } }

    /// <summary>
    /// Custom yield wait instruction that suspends coroutine execution 
    /// until a certain unscaled time.
    /// </summary>
    /// <param name="seconds">The amount of seconds to wait accounting for pauses</param>
    public WaitForUnscaledSeconds(float seconds)
    {
        // The deadline is fixed once, from real time, so Time.timeScale and pauses don't stretch
        // it. For example, 2 seconds requested at realtime 10 ends at 12.
        m_waitTime = Time.realtimeSinceStartup + seconds;
    }
}
