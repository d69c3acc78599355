using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// Also runs in the editor, so Start resizes the background outside play mode.
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("Melmera/Camera/2D Tiled Background")]
	public class TiledBg2D : MonoBehaviour
	{
		[SerializeField] Vector2 m_texSize = new Vector2(32, 32);
		[SerializeField] bool m_scaleHor = false;
		[SerializeField] bool m_scaleVer = false;

		/// <summary>
		/// The texture size;
		/// </summary>
		public Vector2 textureSize{ get{ return m_texSize; } set { m_texSize = value; } }
		
		/// <summary>
		/// Whether it should be tiled according to PixelPerfectCamera2D screen resizing horizontally;
		/// </summary>
		public bool scaleHor{ get{ return m_scaleHor; } set { m_scaleHor = value; } }
		
		/// <summary>
		/// Whether it should be tiled according to PixelPerfectCamera2D screen resizing vertically;
		/// </summary>
		public bool scaleVer{ get{ return m_scaleVer; } set { m_scaleVer = value; } }

		void Start()
		{
			Resize(Screen.width, Screen.height);
		}
		
		/// <summary>
		/// Resize the background;
		/// </summary>
		/// <param name="screenWidth">Screen new width;</param>
		/// <param name="screenHeight">Screen new height;</param>
		public void Resize(int screenWidth, int screenHeight)
		{
			if(PixelPerfectCamera2D.main == null)
			{
				Debug.LogWarning("[TiledBg2D] No PixelPerfectCamera2D instantiated;");
				return;
			}
			
			// Tiles needed to cover the screen at the camera scale, rounded up. A width of 1280
			// with texture 32 and scale 4 needs 10; a width of 1300 needs 11.
			float tileX = !m_scaleHor ? 1 : Mathf.Ceil(screenWidth / (m_texSize.x * PixelPerfectCamera2D.main.scale));
			float tileY = !m_scaleVer ? 1 : Mathf.Ceil(screenHeight / (m_texSize.y * PixelPerfectCamera2D.main.scale));
			// Scale grows with the tile count so each tile keeps the texture's size in units.
			transform.localScale = new Vector3(tileX * m_texSize.x, tileY * m_texSize.y, 1);
			// sharedMaterial is shared by every renderer that uses it, so they all take this
			// tiling.
			GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector3(tileX, tileY, 1);
		}
	}
}
