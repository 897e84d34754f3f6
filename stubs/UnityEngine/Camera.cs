// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity 4.x API). Nothing is rendered through
// the camera here; it keeps its settings and converts screen points to world points.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float fieldOfView { get; set; } = 60f;
		/// <summary>Unity 4 name of "orthographic".</summary>
		public bool isOrthoGraphic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		/// <summary>Viewport rectangle, normalised to the screen (0..1).</summary>
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		/// <summary>The first camera created that is still alive.</summary>
		public static Camera main
		{
			get { return EngineHost.cameras_.Count > 0 ? EngineHost.cameras_[0] : null; }
		}

		/// <summary>Screen pixel (bottom-left origin) plus distance z in front of the camera, to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = rect;
			float pw = r.width * Screen.width, ph = r.height * Screen.height;
			float vx = (position.x - r.x * Screen.width) / pw * 2f - 1f;
			float vy = (position.y - r.y * Screen.height) / ph * 2f - 1f;
			float halfHeight = isOrthoGraphic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			Vector3 p = transform.localPosition;
			return new Vector3(p.x + vx * halfHeight * pw / ph, p.y + vy * halfHeight, p.z + position.z);
		}
	}
}
