/*
 * Each LateUpdate places this object behind its target at a set distance. It eases its yaw toward
 * the target's yaw and its height toward the target's height plus m_height, then turns to face the
 * target. With no target it disables itself, and assigning a non-null target through the property
 * enables it again.
 */
using UnityEngine;

namespace Melmera
{
	[AddComponentMenu("Melmera/Camera/Smooth Follow")]
	public class SmoothFollow : MonoBehaviour
	{
		[SerializeField] Transform m_target;
		[SerializeField] float m_distance = 4.0f;
		[SerializeField] float m_height = 8.0f;
		[SerializeField] float m_hLerpSpeed = 2.0f;
		[SerializeField] float m_rotLerpSpeed = 3.0f;
		
		float m_wantedRotationAngle;
		float m_wantedHeight;
		float m_curRotationAngle;
		float m_curHeight;
		Quaternion m_curRotation;
		
		Transform t;
		
		public Transform target
		{
			get{ return m_target; }
			set
			{
				m_target = value;
				
				if(m_target != null && !enabled)
					enabled = true;
			}
		}
		
		void Awake()
		{
			t = transform;
		}
		
		void LateUpdate()
		{
			if(!m_target)
			{
				if(DebugU.logLevel > DebugU.LogLevel.NONE)
					Debug.LogWarning("There is no target to SmoothFollow");

				enabled = false;
				return;
			}

			Vector3 pos = t.position;
			
			m_wantedRotationAngle = m_target.eulerAngles.y;
			m_wantedHeight = m_target.position.y + m_height;
			
			m_curRotationAngle = t.eulerAngles.y;
			m_curHeight = pos.y;
			
			// The factor is the speed times deltaTime: with 3 and a 0.02 s frame, each frame
			// covers 6% of the remaining angle. LerpAngle takes the shortest way across the 0/360
			// wrap.
			m_curRotationAngle = Mathf.LerpAngle(m_curRotationAngle, m_wantedRotationAngle, m_rotLerpSpeed * Time.deltaTime);
			m_curHeight = Mathf.Lerp(m_curHeight, m_wantedHeight, m_hLerpSpeed * Time.deltaTime);
			
			m_curRotation = Quaternion.Euler(0, m_curRotationAngle, 0);
			
			pos = m_target.position;
			// Stepping back along the eased yaw's forward direction puts the object behind the
			// target; the height is then overridden by the eased value.
			pos -= m_curRotation * Vector3.forward * m_distance;
			pos.y = m_curHeight;
			
			t.position = pos;
			t.LookAt(m_target);
		}
	}	
}
