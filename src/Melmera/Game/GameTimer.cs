/*
 * Counts a value that refills over real time, one step per interval up to a maximum, and keeps it
 * in PlayerPrefs. Init loads the stored value and the time the value last dropped from full. A
 * coroutine then repeatedly works out how many whole intervals have passed since that time and
 * exposes them as pending refills on top of the stored value. Add, Set and Fill change the stored
 * value, move the timestamp when needed and raise onValueChange, which the timer handles itself by
 * saving. GameTimerMan creates timers as components on its own object, keyed by id, and can
 * disable and re-enable them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melmera.Game
{
  public class GameTimer : MonoBehaviour, ILoadAndSaveable
  {
    private const string PP_VALUE = "_value";
    private const string PP_LOSTSTAMP = "_lostValueStamp";

    private DataSaveLocation m_save;

    private string m_id;

    /// <summary>
    /// True while the update loop runs. Both OnEnable and Init start the loop, and this flag stops
    /// a second one from starting.
    /// </summary>
    private bool m_initialized;
    private bool m_running;
    private bool m_forceMax;

    private int m_maxValue;
    private int m_value;
    /// <summary>
    /// Refills earned since m_lostValueTimeStamp that are not yet folded into m_value; the value
    /// property adds them in.
    /// </summary>
    private int m_passedInterval;

    private int m_intervalSeconds;
    /// <summary>
    /// Refills granted for each elapsed interval.
    /// </summary>
    private int m_intervalMultiplier = 1;

    private float m_updateInterval;

    private TimeSpan m_remainingSpan;
    /// <summary>
    /// UTC moment the refill count starts from. It moves when a full value is spent, when the value
    /// is set, and when it reaches the maximum through Add.
    /// </summary>
    private DateTime m_lostValueTimeStamp;

    public event Action<int> onValueChange;

    public string id { get { return m_id; } }
    /// <summary>
    /// For example, a stored 2 with 3 pending refills reads as 5.
    /// </summary>
    public int value { get { return m_value + m_passedInterval; } }
    public int maxValue { get { return m_maxValue; } }
    public int intervalMultiplier { get { return m_intervalMultiplier; } set { m_intervalMultiplier = value; } }
    public TimeSpan remainingSpan { get { return m_remainingSpan; } }
    public DateTime lostValueTimeStamp { get { return m_lostValueTimeStamp; } }

    public GameTimer Init (string id, TimeSpan interval, int maxValue, bool forceMax)
    {
      return Init (id, interval, maxValue, forceMax, 0.5f);
    }
    public GameTimer Init (string id, TimeSpan interval, int maxValue, bool forceMax, float updateInterval)
    {
      return Init (id, interval, maxValue, forceMax, updateInterval, DataSaveLocation.LOCAL);
    }
    /// <summary>
    /// A second call changes nothing. LoadData runs before the loop starts so that the loop counts
    /// from the stored timestamp.
    /// </summary>
    public GameTimer Init (string id, TimeSpan interval, int maxValue, bool forceMax, float updateInterval, DataSaveLocation saveLocation)
    {
      if(m_initialized)
      {
        if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.LogWarning ("GameTimer is already initialized");
        return this;
      }

      m_id = id;
      m_intervalSeconds = (int)interval.TotalSeconds;
      m_maxValue = maxValue;
      m_forceMax = forceMax;
      m_updateInterval = updateInterval;
      m_save = saveLocation;

      // Every change raised by Add or Set is saved through this handler.
      onValueChange += OnValueChange;
      LoadData ();
      StartCoroutine (UpdateEnumerator ());

      m_initialized = true;

      if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.Log ("GameTimer(" + m_id + ") Initialized;");

      return this;
    }

    /// <summary>
    /// When the component is added with AddComponent on an active object, OnEnable starts this loop
    /// before Init sets any fields. At that point m_value and m_maxValue are both 0, so the body is
    /// skipped until Init fills them, and the copy that Init starts exits on m_running.
    /// </summary>
    private IEnumerator UpdateEnumerator ()
    {
      if (m_running) yield break;
      m_running = true;

      while (true)
      {
        // Count downtime
        if (m_value < m_maxValue)
        {
          var span = DateTime.UtcNow - m_lostValueTimeStamp;
          var sec = 0;
          try
          {
            // Integer division counts whole intervals only. With a 300 s interval, 650 s elapsed
            // and multiplier 1, this gives 2 refills. A span or a count past int fills the value.
            sec = checked((int) span.TotalSeconds);
            m_passedInterval = checked((sec / m_intervalSeconds) * m_intervalMultiplier);
          }
          catch (OverflowException)
          {
            m_value = m_maxValue;
          }
          // With a 300 s interval and 650 s elapsed, 650 % 300 is 50, so 249 s remain before the
          // next refill.
          m_remainingSpan = new TimeSpan (0, 0, m_intervalSeconds - (sec % m_intervalSeconds) - 1);

          // Once stored plus pending refills reach the maximum, the total is committed as exactly
          // the maximum and the countdown is cleared.
          if (value >= m_maxValue)
          {
            m_value = m_maxValue;
            m_passedInterval = 0;
            m_remainingSpan = default(TimeSpan);
          }

          if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.Log (m_id + ": it's been " + span + " since value dropped from full (now " + m_value + "). " + m_passedInterval + " reloads. Left: " + value +
          ". next reload:" + m_remainingSpan + " s.");
        }

        // Checks again every m_updateInterval seconds.
        yield return new WaitForSeconds (m_updateInterval);
      }
    }

    private void OnValueChange (int value)
    {
      SaveData ();

      if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.Log (m_id + ";Value changed: " + (m_value - value) + " + " + value + " = " + m_value + " passed:" + m_passedInterval + " value:" + this.value);
    }

    private void OnEnable ()
    {
      StartCoroutine (UpdateEnumerator ());
    }

    private void OnDisable ()
    {
      // Clearing m_running lets OnEnable start a new loop. Refills are worked out from the
      // timestamp, so time spent disabled still counts.
      StopAllCoroutines ();
      m_running = false;
    }

    public void Add(int value)
    {
      // A zero change, or any call before Init, is ignored.
      if (value == 0 || !m_initialized) return;

      // Spending from full starts the refill count now. Spending while below the maximum keeps the
      // earlier timestamp, so refills already earned are kept.
      if (value < 0 && m_value >= m_maxValue) m_lostValueTimeStamp = DateTime.UtcNow;

      m_value += value;

      // With forceMax, the stored value is clamped to the maximum and pending refills are dropped.
      // Without it, pending refills are folded in and the value can pass the maximum: with max 5,
      // stored 4 and 1 pending, adding 2 leaves 7.
      if (this.value >= m_maxValue)
      {
        if (m_forceMax) m_value = m_maxValue;
        else m_value += m_passedInterval;

        m_lostValueTimeStamp = DateTime.UtcNow;

        m_passedInterval = 0;
        m_remainingSpan = default(TimeSpan);
      }

      // Raises the requested change, not the clamped one.
      onValueChange.Fire (value);
    }

    /// <summary>
    /// Replaces the stored value, drops pending refills and restarts the refill count from now.
    /// Listeners get the new value minus the previous total, pending refills included.
    /// </summary>
    public void Set(int value)
    {
      var oldValue = this.value;
      m_value = value;

      m_lostValueTimeStamp = DateTime.UtcNow;
      m_passedInterval = 0;
      m_remainingSpan = default(TimeSpan);

      onValueChange.Fire (value - oldValue);
    }

    /// <summary>
    /// The stored value always ends at the maximum. For example, with max 5, stored 2 and 1
    /// pending, this adds 2, and Add then folds the pending refill in.
    /// </summary>
    public void Fill ()
    {
      if (value >= maxValue) return;
      Add (maxValue - value);
    }

    #region ILoadAndSaveable implementation

    /// <summary>
    /// Only LOCAL reads anything, using keys made of the timer id plus a suffix. A missing value
    /// defaults to the maximum, which keeps the loop from counting refills until something is
    /// spent.
    /// </summary>
    private void LoadData ()
    {
      switch (m_save)
      {
        case DataSaveLocation.LOCAL:
          m_value = PlayerPrefs.GetInt (m_id + PP_VALUE, m_maxValue);
          var lostStamp = DateTime.UtcNow;
          DateTime.TryParse (PlayerPrefs.GetString (m_id + PP_LOSTSTAMP), out lostStamp);
          m_lostValueTimeStamp = lostStamp;
          break;
      }
    }

    private void SaveData ()
    {
      switch (m_save)
      {
        case DataSaveLocation.LOCAL:
          PlayerPrefs.SetInt (m_id + PP_VALUE, m_value);
          // Written in the default string form and read back by DateTime.TryParse in LoadData, so
          // both sides must agree on that format.
          PlayerPrefs.SetString (m_id + PP_LOSTSTAMP, m_lostValueTimeStamp.ToString ());
          break;
      }
    }

    #endregion
  }

  [AddComponentMenu("Melmera/Managers/Game Timer Manager (God Class)", 500)]
  public class GameTimerMan : Singleton<GameTimerMan>
  {
    [SerializeField]
    private float m_timersUpdateInterval = 0.9f;

    private Dictionary<string, GameTimer> m_timers;

    /// <summary>
    /// A duplicate manager destroys its own game object, along with any components on it.
    /// </summary>
    protected override void Awake ()
    {
      // The instance may already be this one, found by another script before this Awake
      if(!hasInstance || m_instance == this)
      {
        InitSinglenton (true);

        m_timers = new Dictionary<string, GameTimer>();
      }
      else Destroy (gameObject);
    }
    #region Properties

    /// <summary>
    /// Read only when a timer is created, so changing it doesn't affect existing timers.
    /// </summary>
    public float timersUpdateInterval { get { return m_timersUpdateInterval; } set { m_timersUpdateInterval = value; } }

    #endregion

    /// <summary>
    /// Re-enabling a disabled timer restarts its update loop through OnEnable. An unknown id
    /// returns null.
    /// </summary>
    public GameTimer GetTimer (string id)
    {
      if (m_timers.ContainsKey (id)) {
        var timer = m_timers[id];
        if (!timer.enabled) timer.enabled = true;
        
        return timer;
      }

      return null;
    }

    public void DisableTimer (string id)
    {
      // Disabling stops the timer's loop but keeps it registered with its values intact.
      if (m_timers.ContainsKey (id)) m_timers [id].enabled = false;
      else if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.LogError ("GameTimer(" + id + ") don't exist");
    }

    /// <summary>
    /// A duplicate id logs an error and keeps the existing timer.
    /// </summary>
    public void CreateTimer (string id, TimeSpan interval, int maxValue, bool forceMax)
    {
      if (m_timers.ContainsKey (id))
      {
        if (DebugU.logLevel > DebugU.LogLevel.NONE) Debug.LogError("GameTimer with id(" + id + ") already exists");
        return;
      }
      
      m_timers.Add (id, gameObject.AddComponent<GameTimer> ().Init (id, interval, maxValue, forceMax, m_timersUpdateInterval));
    }
  }
}
