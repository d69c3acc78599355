/*
 * Forwards the Animator's state enter, update and exit callbacks to every MonoBehaviour on the
 * animator's GameObject that implements IAnimationController. Whichever callback runs first
 * collects those components, then caches them with their count. Components added afterwards are
 * not picked up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// Animation state controller.
	/// </summary>
	public class AnimationStateBehavior : StateMachineBehaviour
	{
		List<IAnimationController> m_controllers;
		/// <summary>
		/// Set once the first search finishes, even if it found nothing, so later callbacks skip
		/// the GetComponents scan.
		/// </summary>
		bool m_cached;
		int m_controllersCount;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(!m_cached)
			{
				FindAnimationControllers(animator);
			}
			
			for(int i = 0; i < m_controllersCount; i++)
			{
				m_controllers[i].OnStateEnter(stateInfo, layerIndex);
			}
		}
		
		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(!m_cached)
			{
				FindAnimationControllers(animator);
			}
			
			for(int i = 0; i < m_controllersCount; i++)
			{
				m_controllers[i].OnStateUpdate(stateInfo, layerIndex);
			}
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(!m_cached)
			{
				FindAnimationControllers(animator);
			}
			
			for(int i = 0; i < m_controllersCount; i++)
			{
				m_controllers[i].OnStateExit(stateInfo, layerIndex);
			}
		}

		void FindAnimationControllers(Animator animator)
		{
			MonoBehaviour[] behaviours = animator.GetComponents<MonoBehaviour>();
			int len = behaviours.Length;
			
			for(int i = 0; i < len; i++)
			{
				if(behaviours[i] is IAnimationController)
				{
					// The list is created only when a match exists, so it stays null for an
					// animator with no controllers.
					if(m_controllers == null)
						m_controllers = new List<IAnimationController>();

					m_controllers.Add(behaviours[i] as IAnimationController);
				}
			}

			// With no matches the count is 0, so the forwarding loops run zero times and never
			// touch the null list.
			m_controllersCount = m_controllers != null ? m_controllers.Count : 0;
			m_cached = true;
		}
	}
}
