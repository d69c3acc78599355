/*
 * Keeps a static registry, created on first use, of named integer counters and of properties that
 * compare a counter with a target through a GVOperationType. Properties hold a reference to their
 * counter. Changing a counter through SetValue, AddValue or the reset methods therefore changes
 * what its properties report at once. Lookups by an unknown id throw KeyNotFoundException, except
 * in SetData, which skips them. GetData and SetData turn counter values into id/value records and
 * back for saving.
 */
using Melmera.GameInternal;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Melmera.Game
{
  /// <summary>
  /// The comparison a property applies, with the counter value on the left and the target value on
  /// the right.
  /// </summary>
  public enum GVOperationType
  {
    GreaterThan,
    GreaterOrEqual,
    LesserThan,
    LesserOrEqual,
    EqualsTo,
  }

  /// <summary>
  /// Game value manager.
  /// </summary>
  public sealed class GameValues
  {
    private static GameValues m_instance;
    /// <summary>
    /// Counters by id. Properties share these objects, so one counter can back several properties.
    /// </summary>
    private Dictionary <string, GVCounter> m_counters;
    private Dictionary <string, GVProperty> m_properties;

    private static GameValues instance {
      get { 
        // Init stores itself in m_instance and returns it, so this assignment stores the same
        // object.
        if (m_instance == null) m_instance = new GameValues ().Init ();
        return m_instance;
      }
    }

    private GameValues Init ()
    {
      // Returns null instead of creating a second registry.
      if (m_instance != null) return null;

      m_counters = new Dictionary <string, GVCounter>();
      m_properties = new Dictionary <string, GVProperty> ();
      m_instance = this;

      return m_instance;
    }

    public static void DefineCounter (string counterId, int initialValue, ushort groupTag)
    {
      if (!instance.m_counters.ContainsKey (counterId))
        instance.m_counters.Add (counterId, new GVCounter (counterId, initialValue, groupTag));
      else
      {
        if (DebugU.enabled) Debug.LogWarning ("Unecessary DefineCounter called: Counter[" + counterId + "] is already defines");
      }
    }

    /// <summary>
    /// Creates the counter on first use. If the counter already exists, initialValue and groupTag
    /// are ignored and a warning is logged. A repeated propertyId makes Dictionary.Add throw
    /// ArgumentException after the counter step.
    /// </summary>
    public static void DefineProperty (string propertyId, string counterId, int initialValue, GVOperationType operation, int achieveValue, ushort groupTag = 0)
    {
      var i = instance;

      DefineCounter (counterId, initialValue, groupTag);
      i.m_properties.Add (propertyId, new GVProperty (i.m_counters[counterId], operation, achieveValue));
    }

    public static GVProperty GetPropertie (string propertyId)
    {
      if (instance.m_properties.ContainsKey (propertyId)) return instance.m_properties [propertyId];

      throw new KeyNotFoundException ("GProperty key[" + propertyId + "] was not found;");
    }

    /// <summary>
    /// Throws on the first unknown id and returns nothing, even when earlier ids matched. The
    /// result follows the order of the ids given.
    /// </summary>
    public static GVProperty[] GetProperties (params string[] propertyIds)
    {
      List<GVProperty> properties = new List<GVProperty> ();
      var j = propertyIds.Length;

      for (var i = 0; i < j; i++)
      {
        var key = propertyIds [i];

        if (instance.m_properties.ContainsKey (key)) properties.Add (instance.m_properties[key]);
        else throw new KeyNotFoundException ("GProperty key[" + key + "] was not found;");
      }

      return properties.ToArray ();
    }

    public static bool ContainsCounter (string counterId)
    {
      return instance.m_counters.ContainsKey (counterId);
    }

    public static int GetValue (string counterId)
    {
      if (instance.m_counters.ContainsKey(counterId)) return instance.m_counters [counterId].value;
      throw new KeyNotFoundException ("GValue key[" + counterId + "] was not found;");
    }

    public static void SetValue (string counterId, int value)
    {
      var i = instance;
      if (i.m_counters.ContainsKey(counterId)) instance.m_counters [counterId].Set (value);
      else throw new KeyNotFoundException ("GValues key[" + counterId + "] was not found;");
    }

    /// <summary>
    /// Adds to each listed counter in order. An unknown id throws after the earlier counters have
    /// already changed.
    /// </summary>
    public static void AddValue (int value, params string[] countersId)
    {
      var i = instance;

      for (var j = 0; j < countersId.Length; j++)
      {
        var key = countersId [j];
        if (i.m_counters.ContainsKey (key)) 
          instance.m_counters [key].Add (value);
        else throw new KeyNotFoundException ("GValues key[" + key + "] was not found;");
      }
    }

    /// <summary>
    /// Calls Reset with the tag on every counter rather than filtering here.
    /// </summary>
    public static void ResetValues (ushort groupTag)
    {
      foreach (var counter in instance.m_counters.Values)
        counter.Reset (groupTag);
    }

    /// <summary>
    /// Throws like AddValue does: counters listed before an unknown id are already reset.
    /// </summary>
    public static void ResetValues (params string [] countersId)
    {
      var i = instance;

      var j = countersId.Length;
      for (var k = 0; k < j; k++)
      {
        var key = countersId [k];

        if (i.m_counters.ContainsKey (key)) instance.m_counters[countersId[k]].Reset ();
        else throw new KeyNotFoundException ("GValues key[" + key + "] was not found;");
      }
    }

    public static void ResetAllValues ()
    {
      foreach (var counter in instance.m_counters.Values)
        counter.Reset ();
    }
      
    [Serializable]
    public sealed class GVValueData
    {
      /// <summary>
      /// Private fields marked SerializeField are still written by Unity serialization, stored
      /// under the names i and v.
      /// </summary>
      [SerializeField]
      private string i; // Id
      [SerializeField]
      private int v; // Value

      public string counterId { get { return i; } }
      public int counterValue { get { return v; } }

      public GVValueData (string id, int value)
      {
        i = id;
        v = value;
      }
    }

    /// <summary>
    /// One record per counter, in dictionary order, with the counter's current value.
    /// </summary>
    public static GVValueData[] GetData ()
    {
      var instance = GameValues.instance;
      GVValueData[] entries = new GVValueData[instance.m_counters.Count];

      var i = 0;
      foreach (var counter in instance.m_counters.Values)
      {
        entries [i] = new GVValueData (counter.id, counter.value);
        i++;
      }

      return entries;
    }

    /// <summary>
    /// Goes through SetValue. An id that is no longer defined, such as a removed counter, is
    /// skipped.
    /// </summary>
    public static void SetData (GVValueData[] data)
    {
      if (data == null)
        return;

      var j = data.Length;
      for (var i = 0; i < j; i++)
      {
        var entry = data [i];
        if (ContainsCounter (entry.counterId)) SetValue (entry.counterId, entry.counterValue);
      }
    }

    /// <summary>
    /// For example, properties a and b with counters c and d give "properties:[a, b]", a line
    /// break, then "counters:[c, d]", where each counter prints with its own ToString.
    /// </summary>
    public static string ToString ()
    {
      var instance = GameValues.instance;
      string result = "properties:[";

      var i = 0;
      foreach (var key in instance.m_properties.Keys)
      {
        i++;
        result += key + (i == instance.m_properties.Count? "]\ncounters:[" : ", ");
      }

      i = 0;
      foreach (var value in instance.m_counters.Values)
      {
        i++;
        result += value.ToString () + (i == instance.m_counters.Count? "]" : ", ");
      }

      return result;
    }
  }
}
