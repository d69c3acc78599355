using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// A particle system that is unaffected by the timeScale;
	/// </summary>
	[AddComponentMenu("Melmera/Particles/Unscaled Time Particles")]
	[RequireComponent(typeof(ParticleSystem))]
	public class UnscaledTimeParticle : MonoBehaviour
	{
		ParticleSystem particleSystem;
		
		void Awake()
		{
			particleSystem = GetComponent<ParticleSystem>();
		}
			
		// Update is called once per frame
		void Update () 
		{
			// Steps manually only when time is nearly stopped; otherwise the system plays on
			// scaled time as usual.
			if(Time.timeScale < 0.01f)
				particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
