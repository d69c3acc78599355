using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// Static instance generic class;
	/// </summary>
	public abstract class StaticInstance<T> where T : new()
	{
		static T m_instance;
		protected static bool hasInstance{ get{ return m_instance != null; } }
		
		protected static T instance
		{
			get
			{
				if(m_instance == null)
					m_instance = new T();
				return m_instance;
			}
		}
		
		/// <summary>
		/// Constructor...
		/// </summary>
		protected StaticInstance()
		{
			if(DebugU.enabled)
				Debug.Log("StaticInstante<" + typeof(T).Name + "> instantiated");
			
			// Called from the base constructor, so an override runs before the derived
			// constructor's body.
			OnInstantiated();
		}
		
		/// <summary>
		/// Override this function to detected at runtime when this class was instantiated
		/// </summary>
		protected virtual void OnInstantiated()
		{
			
		}
	}
}
