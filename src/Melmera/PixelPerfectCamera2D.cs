using UnityEngine;

namespace Melmera
{
	[AddComponentMenu("Melmera/Camera/2D Pixel Perfect Camera")]
	[RequireComponent(typeof(Camera))]
	public class PixelPerfectCamera2D : MonoBehaviour
	{
		public enum BasedOn
		{
			height = 0,
			width
		}
		
		/// <summary>
		/// The chosen screen axis drives the scale. The other axis shows as much as the aspect
		/// ratio allows.
		/// </summary>
		[SerializeField] BasedOn m_basedOn = BasedOn.height;
		[SerializeField] Vector2 m_nativeResolution = new Vector2(240, 160);
		[SerializeField] float m_scale = 1f;
		[SerializeField] float m_pixelsToUnits = 1f;
		
		/// <summary>
		/// Set by Awake and cleared by OnDestroy; main falls back to a scene search while it is
		/// null.
		/// </summary>
		static PixelPerfectCamera2D m_main;
		
		/// <summary>
		/// Pixel Perfect camera resizing based on
		/// </summary>
		/// <value>The based on.</value>
		public BasedOn basedOn{ get{ return m_basedOn; } set { m_basedOn = value; } }
		
		/// <summary>
		/// The camera initial/native resolution;
		/// </summary>
		/// <value>The native resolution.</value>
		public Vector2 nativeResolution{ get{ return m_nativeResolution; } set { m_nativeResolution = value; } }
		
		/// <summary>
		/// The original pixel to unit value;
		/// </summary>
		/// <value>The base pixel to.</value>
		public float basePixelToUnits{ get{ return m_pixelsToUnits; } set { m_pixelsToUnits = value; } }
		
		/// <summary>
		/// The camera current pixels to unit based on pixel perfect size;
		/// </summary>
		/// <value>The pixels to units.</value>
		public float pixelsToUnits{ get{ return m_pixelsToUnits * m_scale; } }
		
		/// <summary>
		/// The current camera scale;
		/// </summary>
		/// <value>The scale.</value>
		public float scale{ get{ return m_scale; } }
		
		/// <summary>
		/// Find the main instantiated PixelPerfectCamera2D;
		/// </summary>
		/// <value>The main.</value>
		public static PixelPerfectCamera2D main
		{
			get
			{
				if(m_main == null)
					m_main = FindObjectOfType<PixelPerfectCamera2D>();
				
				if(m_main == null)
					Debug.LogWarning("No PixelPerfectCamera2D found in the scene");
				
				return m_main;
			}
		}
		
		void Awake()
		{
			m_main = this;
			Resize();
		}
		
		/// <summary>
		/// Resize the camera based on the current screen resolution and based on parameter;
		/// </summary>
		public void Resize()
		{
			Camera camera = GetComponent<Camera>();
			
			// Perspective cameras are left untouched, and m_scale keeps its last value.
			if(camera.orthographic)
			{
				int w = Screen.width;
				int h = Screen.height;
				
				switch(m_basedOn)
				{
					// Example: a height of 640 with native 160 gives scale 4. With m_pixelsToUnits
					// 1, orthographicSize = 320 / 4 = 80, half the native height. The scale is not
					// rounded, so a height of 700 gives 4.375.
					case BasedOn.height: m_scale = h / m_nativeResolution.y; camera.orthographicSize = ((h / 2f) / pixelsToUnits); break;
					// orthographicSize is always half the height, so the half-width is divided by
					// the aspect.
					case BasedOn.width: m_scale = w / m_nativeResolution.x; camera.orthographicSize = (((w / 2f) / pixelsToUnits) / camera.aspect); break;
				}
			}
		}
		
		void OnDestroy()
		{
			m_main = null;
		}
	}	
}
