using UnityEngine;

namespace Melmera
{
	[AddComponentMenu("Melmera/Camera/2D SmoothFollow")]
	public class SmoothFollow2D : MonoBehaviour
	{
		[SerializeField] Transform m_target;
		[SerializeField] Vector2 m_margin = Vector2.one;
		[SerializeField] bool m_smooth = true;
		[SerializeField] Vector2 m_smoothSpeed = Vector2.one * 4f;
		[SerializeField] Camera m_camera;
		[SerializeField] BoxCollider2D m_cameraLimit;
		
		Bounds m_bounds;
		
		bool m_following = true;
		Transform m_t;

		/// <summary>
		/// Is currently following or has a target;
		/// </summary>
		/// <value><c>true</c> if is following; otherwise, <c>false</c>.</value>
		public bool isFollowing
		{
			get{ return m_following && m_target != null; }
			// Cannot be switched on while the target is null. The getter checks the target too, so
			// clearing the target stops following.
			set { m_following = (m_target == null) ? false : value; }
		}
		
		/// <summary>
		/// Whether it is following a limit defined by a 2D Collider;
		/// </summary>
		/// <value><c>true</c> if has bounds; otherwise, <c>false</c>.</value>
		public bool hasBounds
		{
			get{ return m_cameraLimit != null && m_camera != null; }
		}
		
		/// <summary>
		/// Define the target;
		/// </summary>
		/// <value>The target.</value>
		public Transform target
		{
			get{ return m_target; }
			set { m_target = value; }
		}
		
		/// <summary>
		/// The camera z position, used to calculate correctly the max width view area (horizontal) based on orthogrpahic camera;
		/// </summary>
		/// <value>The z.</value>
		public float z { get; set; }
		
		void Awake()
		{
			m_t = m_camera != null ? m_camera.transform : transform;
			// z is read once and written back every frame, so only x and y follow the target.
			z = m_t.position.z;
		}
		
		void Start()
		{
			// The bounds are copied once. A collider that moves or resizes later is ignored until
			// SetCameraLimit is called again.
			if(hasBounds)
			{
				m_bounds = m_cameraLimit.bounds;
			}
		}
		
		public void LateUpdate()
		{
			float x = m_t.position.x;
			float y = m_t.position.y;
			
			if(isFollowing)
			{
				if(m_smooth)
				{
					// Dead zone: an axis moves only once the target is more than the margin away.
					// It then closes speed * deltaTime of the gap each frame.
					if(Mathf.Abs(x - m_target.position.x) > m_margin.x)
					{
						x = Mathf.Lerp(x, m_target.position.x, m_smoothSpeed.x * Time.deltaTime);
					}
					if(Mathf.Abs(y - m_target.position.y) > m_margin.y)
					{
						y = Mathf.Lerp(y, m_target.position.y, m_smoothSpeed.y * Time.deltaTime);
					}
				}
				else
				{
					x = m_target.position.x;
					y = m_target.position.y;
				}
				
				if(hasBounds)
				{
					// The half view width comes from the orthographic half-height times the screen
					// aspect. Size 5 on 1920x1080 gives about 8.89.
					var halfWidth = m_camera.orthographicSize * ((float)Screen.width/Screen.height);
					x = Mathf.Clamp(x, m_bounds.min.x + halfWidth, m_bounds.max.x - halfWidth);
					y = Mathf.Clamp(y, m_bounds.min.y + m_camera.orthographicSize, m_bounds.max.y - m_camera.orthographicSize);
				}
				
				m_t.position = new Vector3(x, y, z);
			}
		}
		
		/// <summary>
		/// Set the camera limit;
		/// </summary>
		/// <param name="cameraLimit">Camera limit</param>
		public void SetCameraLimit(BoxCollider2D cameraLimit)
		{
			m_cameraLimit = cameraLimit;
			
			// Passing null leaves the old m_bounds in place, but hasBounds turns false, so they go
			// unused.
			if(hasBounds)
				m_bounds = m_cameraLimit.bounds;
		}
	}
}
