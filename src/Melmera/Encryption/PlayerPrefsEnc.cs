using UnityEngine;

namespace Melmera.Encryption
{
	/// <summary>
	/// Player prefs enc.
	/// </summary>
	public class PlayerPrefsEnc
	{
		/// <summary>
		/// Holds no state and defines no members beyond this constructor.
		/// </summary>
		public PlayerPrefsEnc ()
		{
		}
	}
}
