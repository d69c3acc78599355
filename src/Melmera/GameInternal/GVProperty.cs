/*
 * Ties a shared counter to a target value and a comparison, and reads the counter live on every
 * access. achieved applies the comparison. progress is the counter divided by the target, clamped
 * to 0..1, whatever the comparison is.
 */
using Melmera.Game;
using UnityEngine;

namespace Melmera.GameInternal
{
  public class GVProperty
  {
    private GVOperationType m_achieveOpeation;
    private int m_achieveValue;

    private GVCounter m_counter;

    /// <summary>
    /// For example, counter 3 with target 10 gives 0.3, and 15 gives 1. The float cast keeps
    /// integer division from truncating the result to 0.
    /// </summary>
    public float progress { get { return Mathf.Clamp01((float) m_counter.value / m_achieveValue); } }
    public bool achieved
    {
      get
      {
        // An operation outside the five cases yields false.
        bool result = false;

        switch (m_achieveOpeation)
        {
          case GVOperationType.GreaterThan: result = m_counter.value > m_achieveValue; break;
          case GVOperationType.GreaterOrEqual: result = m_counter.value >= m_achieveValue; break;
          case GVOperationType.LesserThan: result = m_counter.value < m_achieveValue; break;
          case GVOperationType.LesserOrEqual: result = m_counter.value <= m_achieveValue; break;
          case GVOperationType.EqualsTo: result = m_counter.value == m_achieveValue; break;
        }

        return result;
      }
    }

    public GVProperty(GVCounter counter, GVOperationType operation, int achieveValue)
    {
      m_counter = counter;
      m_achieveOpeation = operation;
      m_achieveValue = achieveValue;
    }
  }
}
