// Part of the stand-in for the Unity engine: a camera. Nothing is drawn, but the projections are real
// (orthographic and perspective, OpenGL conventions as Unity's): the view comes from the camera
// transform's position and rotation, the viewport from rect and the Screen size (or the target texture).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
		private bool m_customProjection;
		private double[,] m_projection;

		internal override void AfterClone(Object original, Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			double[,] p = ((Camera)original).m_projection;
			m_projection = p != null ? (double[,])p.Clone() : null;
		}

		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }

		// The enabled cameras of active scene objects, by depth (then in order of creation).
		public static Camera[] allCameras {
			get {
				List<Camera> cams = new List<Camera>();
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera))) {
					Camera c = o as Camera;
					if (c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy) cams.Add(c);
				}
				Camera[] result = cams.ToArray();
				float[] keys = new float[result.Length];
				for (int i = 0; i < keys.Length; i++) keys[i] = result[i].depth;
				bool[] offscreen = new bool[result.Length];
				for (int i = 0; i < offscreen.Length; i++) offscreen[i] = result[i].targetTexture != null;
				// the screen's cameras by depth, then those that render into a texture; a stable sort: equal depths
				// keep their order
				int[] order = new int[result.Length];
				for (int i = 0; i < order.Length; i++) order[i] = i;
				Array.Sort(order, (a, b) => offscreen[a] != offscreen[b] ? offscreen[a].CompareTo(offscreen[b]) : keys[a] != keys[b] ? keys[a].CompareTo(keys[b]) : a.CompareTo(b));
				Camera[] sorted = new Camera[result.Length];
				for (int i = 0; i < order.Length; i++) sorted[i] = result[order[i]];
				return sorted;
			}
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Camera c in allCameras) {
					if (c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public Rect rect {
			get { return m_rect; }
			set {
				float x = Mathf.Clamp01(value.x), y = Mathf.Clamp01(value.y);
				float xMax = Mathf.Clamp01(value.x + value.width), yMax = Mathf.Clamp01(value.y + value.height);
				m_rect = new Rect(x, y, xMax - x, yMax - y);
			}
		}

		private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect {
			get { return new Rect(m_rect.x * TargetWidth, m_rect.y * TargetHeight, m_rect.width * TargetWidth, m_rect.height * TargetHeight); }
		}

		// width / height of the viewport
		public float aspect {
			get {
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		public Matrix4x4 projectionMatrix {
			get { return CameraMath.ToMatrix(Projection()); }
			set {
				m_projection = CameraMath.FromMatrix(value);
				m_customProjection = true;
			}
		}

		public void ResetProjectionMatrix() {
			m_customProjection = false;
			m_projection = null;
		}

		private double[,] Projection() {
			if (m_customProjection) return m_projection;
			if (orthographic) return CameraMath.Ortho(orthographicSize, aspect, nearClipPlane, farClipPlane);
			return CameraMath.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
		}

		// camera space (OpenGL: looks down -z) to world: columns right, up, -forward, position
		private double[,] CameraToWorld() {
			Transform t = transform;
			Vector3 pos = t != null ? t.position : Vector3.zero;
			Quaternion rot = t != null ? t.rotation : Quaternion.identity;
			return CameraMath.Frame(rot * Vector3.right, rot * Vector3.up, -(rot * Vector3.forward), pos);
		}

		private double[,] WorldToCamera() {
			return CameraMath.Inverse(CameraToWorld());
		}

		// projection * view, for the frustum planes
		internal double[,] WorldToClip() {
			double[,] p = Projection(), v = WorldToCamera();
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++) r[i, j] += p[i, k] * v[k, j];
			return r;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			double[] view = CameraMath.Apply(WorldToCamera(), position.x, position.y, position.z, 1.0);
			double[] clip = CameraMath.Apply(Projection(), view[0], view[1], view[2], 1.0);
			double w = clip[3] != 0.0 ? clip[3] : 1e-20;
			return new Vector3((float)(clip[0] / w * 0.5 + 0.5), (float)(clip[1] / w * 0.5 + 0.5), (float)-view[2]);
		}

		private Vector3 ViewportToScreenPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// The camera-space points that the viewport point meets on the near and far clip planes.
		private void Unproject(Vector3 viewport, out double[] near, out double[] far) {
			double[,] inv = CameraMath.Inverse(Projection());
			double nx = viewport.x * 2.0 - 1.0, ny = viewport.y * 2.0 - 1.0;
			near = CameraMath.ApplyProjective(inv, nx, ny, -1.0);
			far = CameraMath.ApplyProjective(inv, nx, ny, 1.0);
		}

		// The world point at distance viewport.z in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			double[] near, far;
			Unproject(position, out near, out far);
			double dz = far[2] - near[2];
			double t = dz != 0.0 ? (-position.z - near[2]) / dz : 0.0;
			double[] p = { near[0] + t * (far[0] - near[0]), near[1] + t * (far[1] - near[1]), near[2] + t * dz };
			double[] w = CameraMath.Apply(CameraToWorld(), p[0], p[1], p[2], 1.0);
			return new Vector3((float)w[0], (float)w[1], (float)w[2]);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// From the near plane, through the viewport point (along the view direction when orthographic).
		public Ray ViewportPointToRay(Vector3 position) {
			double[] near, far;
			Unproject(position, out near, out far);
			double[,] c = CameraToWorld();
			double[] wn = CameraMath.Apply(c, near[0], near[1], near[2], 1.0);
			double[] wf = CameraMath.Apply(c, far[0], far[1], far[2], 1.0);
			Vector3 origin = new Vector3((float)wn[0], (float)wn[1], (float)wn[2]);
			Vector3 direction = new Vector3((float)(wf[0] - wn[0]), (float)(wf[1] - wn[1]), (float)(wf[2] - wn[2]));
			return new Ray(origin, direction.normalized);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
