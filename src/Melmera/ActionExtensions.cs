using System;

namespace Melmera
{
	/// <summary>
	/// Invokes a delegate only when it has listeners.
	/// </summary>
	public static class ActionExtensions
	{
		public static void Fire(this Action action)
		{
			if(action != null)
				action();
		}

		public static void Fire<T>(this Action<T> action, T value)
		{
			if(action != null)
				action(value);
		}
	}
}
