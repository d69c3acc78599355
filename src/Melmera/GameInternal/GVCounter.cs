using UnityEngine;

namespace Melmera.GameInternal
{
	/// <summary>
	/// A named int counter that keeps its starting value for Reset. groupTag lets a set of counters
	/// be reset together.
	/// </summary>
	public sealed class GVCounter
	{
		private string m_id;
		private int m_value;
		private int m_initialValue;
		private ushort m_groupTag;
		
		/// <summary>
		/// The identification;
		/// </summary>
		/// <value>The identifier.</value>
		public string id
		{
			get{ return m_id; }
		}
		
		/// <summary>
		/// The group tag;
		/// </summary>
		/// <value>The tag.</value>
		public ushort groupTag
		{
			get{ return m_groupTag; }
		}
		
		/// <summary>
		/// The current value;
		/// </summary>
		public int value
		{
			get{ return m_value; }
			private set { m_value = value; }
		}

		/// <summary>
		/// Constructor..
		/// </summary>
		/// <param name="id">Variable indentification;</param>
		/// <param name="initialValue">Initial value;</param>
		/// <param name="groupTag">Group tag;</param>
		public GVCounter(string id, int initialValue, ushort groupTag)
		{
			m_id = id;
			m_initialValue = initialValue;
			m_value = initialValue;
			m_groupTag = groupTag;
		}

		public void Add(int value)
		{
			// Plain int addition, so going past int.MaxValue wraps to a negative value in the
			// default unchecked context.
			this.value += value;
		}

		public void Set(int value)
		{
			this.value = value;
		}
		
		public void Reset(ushort groupTag)
		{
			// Tag 0 acts as a wildcard and resets every counter, whatever its own tag.
			if(groupTag == m_groupTag || groupTag == 0)
				Reset();
		}
		
		public void Reset()
		{
			value = m_initialValue;
		}
		
		public override string ToString ()
		{
			return "counter(" + m_id + ") [v:" + m_value + "g:" + m_groupTag + "]";
		}
	}
}
