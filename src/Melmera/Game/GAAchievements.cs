/*
 * Holds named achievements in a static registry that is created on first use; each achievement is
 * built from game-value properties. DefineAchievement resolves property ids through GameValues and
 * stores one GAAchievement per id. An achievement is met when every one of its properties reports
 * achieved. CheckCompleteAchievements scans the registry, optionally filtered by group tag, and
 * returns only the achievements that became achieved on that call, because one already marked
 * achieved reports false. GetData and SetData turn the achieved flags into id/flag records and
 * back for saving, and ResetAchievements clears every flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melmera.GameInternal;

namespace Melmera.Game
{
  /// <summary>
  /// Keeps references to shared GVProperty objects, so completion and progress follow the live
  /// counters behind them.
  /// </summary>
  public class GAAchievement
  {
    private string m_id;
    /// <summary>
    /// Empty unless the six-argument constructor supplies it; ToString prints it after the id.
    /// </summary>
    private string m_otherId;
    private string m_name;
    private string m_description;
    private GVProperty[] m_properties;
    private ushort m_groupTag;
    private bool m_achieved;
        
    public string id { get { return m_id; } }
    public string otherId { get { return m_otherId; } }
    public string name { get { return m_name; } }
    public string description { get { return m_description; } }
    public ushort groupTag { get { return m_groupTag; } }
    public GVProperty[] properties { get { return m_properties; } }
    public bool achieved { get { return m_achieved; } }

    public GAAchievement(string id, string name, string description, ushort groupTag, params GVProperty[] properties)
    {
      m_id = id;
      m_otherId = "";
      m_name = name;
      m_description = description;
      m_groupTag = groupTag;
      m_properties = properties;
      m_achieved = false;
    }

    public GAAchievement(string id, string otherId, string name, string description, ushort groupTag, params GVProperty[] properties)
    {
      m_id = id;
      m_otherId = otherId;
      m_name = name;
      m_description = description;
      m_groupTag = groupTag;
      m_properties = properties;
      m_achieved = false;
    }

    /// <summary>
    /// Reports a newly met achievement. When it is not yet achieved, it ANDs every property's
    /// achieved flag, stores the result and returns it. Once it is achieved, it returns false, so a
    /// later check doesn't report it again. With no properties the loop is skipped and the
    /// achievement counts as met.
    /// </summary>
    public bool CheckAchieved()
    {
      var result = true;

      if (!m_achieved)
      {
        int j = properties.Length;
        for (var i = 0; i < j; i++) result = result && m_properties[i].achieved;
        m_achieved = result;
      }
      else result = false;

      return result;
    }

    public void SetAchieved (bool value)
    {
      m_achieved = value;
    }

    /// <summary>
    /// Averages the properties' clamped progress; for example, two properties at 0.5 and 1 give
    /// 0.75. It ignores m_achieved, so a reset or loaded flag leaves progress to the counters.
    /// </summary>
    public float GetProgress ()
    {
      var result = 0f;
      var counter = properties.Length;
      for (var i = 0; i < counter; i++)
      {
        result += m_properties[i].progress;
      }
      return result / counter;
    }

    public override string ToString ()
    {
      // Progress is written with the "P" percent format, so 0.75 prints as a percentage.
      return "(" + m_name + "[id:" + m_id + " " + m_otherId + " a:" + achieved + " p:" + GetProgress ().ToString ("P") + "])";
    }
  }

  /// <summary>
  /// Game performance classification, eg. achievements.
  /// </summary>
  public sealed class GameAchievements
  {
    private static GameAchievements m_instance;
    private Dictionary<string, GAAchievement> m_achievements;

    /// <summary>
    /// Creates the registry on first use. Init stores the new object in m_instance itself, which is
    /// why its return value isn't assigned here.
    /// </summary>
    private static GameAchievements instance
    {
      get
      {
        if (m_instance == null) new GameAchievements ().Init ();
        return m_instance;
      }
    }

    /// <summary>
    /// If a registry already exists, this warns and returns the existing one, and the new object's
    /// dictionary is never created.
    /// </summary>
    private GameAchievements Init ()
    {
      if (m_instance != null)
      {
        if(DebugU.enabled) Debug.LogWarning ("GameAchievements instance already initialized;");
        return m_instance;
      }

      m_achievements = new Dictionary<string, GAAchievement> ();
      m_instance = this;

      return m_instance;
    }

    /// <summary>
    /// GetProperties throws KeyNotFoundException for an undefined property id, so define properties
    /// in GameValues first. A repeated achievement id makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public static void DefineAchievement (string id, string name, string description, ushort groupTag, params string[] properties)
    {
      instance.m_achievements.Add (id, new GAAchievement (id, name, description, groupTag, GameValues.GetProperties (properties)));
    }

    /// <summary>
    /// Same as the overload above, but it also records otherId.
    /// </summary>
    public static void DefineAchievement (string id, string otherId, string name, string description, ushort groupTag, params string[] properties)
    {
      instance.m_achievements.Add (id, new GAAchievement (id, otherId, name, description, groupTag, GameValues.GetProperties (properties)));
    }

    public static GAAchievement[] CheckCompleteAchievements ()
    {
      // Group tag 0 matches every achievement.
      return CheckCompleteAchievements (0);
    }

    /// <summary>
    /// Calls CheckAchieved on each matching achievement, which marks newly met ones as achieved.
    /// Calling this twice therefore returns a given achievement only the first time.
    /// </summary>
    public static GAAchievement[] CheckCompleteAchievements (ushort groupTag)
    {
      List<GAAchievement> achievements = new List<GAAchievement> ();

      foreach (var achievement in instance.m_achievements.Values)
        if ((groupTag == 0 || achievement.groupTag == groupTag) && // See if any tags match
            achievement.CheckAchieved ())
          achievements.Add (achievement);

      return achievements.ToArray ();
    }

    /// <summary>
    /// Checks the achievements given the group tag. The given callback will be called for 
    /// each achievement with the corresponding achievement object.
    /// </summary>
    /// <param name="groupTag">Group tag.</param>
    /// <param name="onComplete">On complete.</param>
    public static void CheckCompleteAchievements (ushort groupTag, Action<GAAchievement> onComplete)
    {
      // Collects first and fires afterwards, so callbacks run only after every matching
      // achievement is already marked achieved.
      var achievements = CheckCompleteAchievements (groupTag);
      for (var i = 0; i < achievements.Length; i++)
        onComplete.Fire (achievements[i]);
    }

    /// <summary>
    /// Copies the values into a new array; the array holds references to the same achievement
    /// objects.
    /// </summary>
    public static GAAchievement[] GetAchievements ()
    {
      var achievements = new GAAchievement[instance.m_achievements.Count];
      instance.m_achievements.Values.CopyTo (achievements, 0);
      return achievements;
    }

    /// <summary>
    /// Reset all achievements to unachieved
    /// </summary>
    public static void ResetAchievements()
    {
      // Only the flags change; the counters keep their values, so an achievement whose properties
      // are still met is reported again by the next check.
      foreach (var achievement in instance.m_achievements.Values) 
        achievement.SetAchieved (false);
    }

    /// <summary>
    /// An id that is no longer defined, such as a removed achievement, is skipped.
    /// </summary>
    private void SetAchievementValue(string id , bool value)
    {
      GAAchievement achievement;
      if (m_achievements.TryGetValue (id, out achievement)) achievement.SetAchieved (value);
    }

    [System.Serializable]
    public sealed class GAAchievementData
    {
      /// <summary>
      /// Public fields on a Serializable class are written by Unity serialization, and the achieved
      /// flag is stored as 1 or 0.
      /// </summary>
      public string i; // Id
      public int a; // Achieved

      public string achievementId { get { return i; } }
      public bool achievementAchieved { get { return a == 1; } }

      public GAAchievementData (string id, bool achieved)
      {
        i = id;
        a = achieved ? 1 : 0;
      }
    }

    /// <summary>
    /// Builds one record per defined achievement, in dictionary order, capturing the id and the
    /// current flag.
    /// </summary>
    public static GAAchievementData[] GetData ()
    {
      var instance = GameAchievements.instance;
      var entries = new GAAchievementData[instance.m_achievements.Count];

      var i = 0;
      foreach (var achievement in instance.m_achievements.Values)
      {
        entries [i] = new GAAchievementData (achievement.id, achievement.achieved);
        i++;
      }

      return entries;
    }

    /// <summary>
    /// Call to update the values of achievements according to the given input data.
    /// </summary>
    /// <param name="data"></param>
    public static void SetData(GAAchievementData[] data)
    {
      // A null array is ignored, so all flags stay unchanged.
      if (data == null)
        return;

      var j = data.Length;
      for (var i = 0; i < j; i++)
      {
        var entry = data [i];
        instance.SetAchievementValue (entry.achievementId, entry.achievementAchieved);
      }
    }

    /// <summary>
    /// Joins each achievement's own text inside "achievements:[...]" with no separator between
    /// entries.
    /// </summary>
    public static string ToString()
    {
      var instance = GameAchievements.instance;
      string result = "achievements:[";

      foreach (var achievement in instance.m_achievements.Values)
        result += achievement.ToString ();

      result += "]";
      return result;
    }
  }
}
