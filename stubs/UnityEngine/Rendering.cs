// Stand-in for the Unity engine's cameras, GUI elements and drawing, written from what the project's
// scripts call. Nothing is drawn: materials, meshes and particles hold their state, GL, Debug.DrawLine and
// Graphics.DrawMesh keep what was drawn in the last frame, and cameras turn screen points into rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		bool customProjection;
		Matrix4x4 projection;
		float ownAspect;

		// The screen's, until one is set.
		public float aspect { get { return ownAspect > 0 ? ownAspect : (float)Screen.width / Screen.height; } set { ownAspect = value; } }
		public Matrix4x4 projectionMatrix {
			get {
				if (customProjection) return projection;
				if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				float f = 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
				Matrix4x4 m = new Matrix4x4();
				m[0, 0] = f / aspect; m[1, 1] = f;
				m[2, 2] = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
				m[2, 3] = -2 * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
				m[3, 2] = -1;
				return m;
			}
			set { projection = value; customProjection = true; }
		}
		internal static IEnumerable<Camera> Enabled() {
			return Engine.Live().Where(g => g.activeSelf).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled && !c.destroyed).OrderBy(c => c.depth).ToArray();
		}
		public static Camera main { get { return Enabled().FirstOrDefault(c => c.tag == "MainCamera"); } }

		// Takes the other camera's settings and its place.
		public void CopyFrom(Camera other) {
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth; cullingMask = other.cullingMask;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}
		/// <summary>
		/// Empty in this stub, unlike Unity, which renders the camera's view right away; here
		/// nothing is drawn and targetTexture is never written.
		/// </summary>
		public void Render() { }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		// A ray from the near plane through a screen point.
		public Ray ScreenPointToRay(Vector3 p) {
			float nx = 2 * p.x / Screen.width - 1, ny = 2 * p.y / Screen.height - 1;
			if (orthographic) {
				Vector3 o = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(transform.position + transform.rotation * o, transform.rotation * Vector3.forward);
			}
			float ty = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 d = new Vector3(nx * ty * aspect, ny * ty, 1);
			return new Ray(transform.position + transform.rotation * (d * nearClipPlane), transform.rotation * d);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (orthographic)
				return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
			float ty = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector3((l.x / (l.z * ty * aspect) + 1) / 2, (l.y / (l.z * ty) + 1) / 2, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	// Placed by the transform's x and y as a viewport point, sized by its scale as a share of the screen,
	// plus the pixel inset.
	public class GUIElement : Behaviour {
		internal virtual Rect Inset { get { return new Rect(); } }
		public Rect GetScreenRect() {
			Vector3 p = transform.position, s = transform.localScale;
			Rect i = Inset;
			float w = Screen.width, h = Screen.height;
			return new Rect(p.x * w - s.x * w / 2 + i.x, p.y * h - s.y * h / 2 + i.y, s.x * w + i.width, s.y * h + i.height);
		}
	}
	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		internal override Rect Inset { get { return pixelInset; } }
	}
	public class GUIText : GUIElement {
		public string text = "";
		internal override Rect Inset {
			get {
				string[] lines = text.Split('\n');
				// Sizes the text at a fixed eight by sixteen pixels per character, with lines
				// split on '\n'. Unity measures the text with the element's font, so screen rects
				// here only roughly match it.
				return new Rect(0, -16 * lines.Length, 8 * lines.Max(l => l.Length), 16 * lines.Length);
			}
		}
	}

	// Sends the mouse messages: to the enabled GUI texture under the pointer (highest z first), else to
	// the collider that the highest enabled camera sees there.
	internal static class MouseEvents {
		static GameObject hover, pressed;
		static GameObject Under() {
			Vector3 m = Input.mousePosition;
			GUITexture g = Engine.Live().Where(o => o.activeSelf).SelectMany(o => o.components.OfType<GUITexture>())
				.Where(t => t.enabled && !t.destroyed && t.GetScreenRect().Contains(m)).OrderByDescending(t => t.transform.position.z).FirstOrDefault();
			if (g != null) return g.go;
			foreach (Camera c in Camera.Enabled().Reverse()) {
				RaycastHit hit;
				if (Physics.Raycast(c.ScreenPointToRay(m), out hit, c.farClipPlane, c.cullingMask & ~(1 << 2))) return hit.collider.go;
			}
			return null;
		}
		internal static void Step() {
			GameObject now = Under();
			if (now != hover) {
				if (hover) Engine.Message(hover, "OnMouseExit", null);
				hover = now;
				if (hover) Engine.Message(hover, "OnMouseEnter", null);
			}
			if (hover) Engine.Message(hover, "OnMouseOver", null);
			if (Input.GetMouseButtonDown(0)) {
				pressed = hover;
				if (pressed) Engine.Message(pressed, "OnMouseDown", null);
			} else if (Input.GetMouseButton(0) && pressed) Engine.Message(pressed, "OnMouseDrag", null);
			if (Input.GetMouseButtonUp(0) && pressed) {
				Engine.Message(pressed, "OnMouseUp", null);
				pressed = null;
			}
		}
	}

	public class Shader : Object {
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalTexture(string propertyName, Texture tex) { globals[propertyName] = tex; }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { globals[propertyName] = mat; }
	}

	public class Material : Object {
		public Shader shader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Vector2 mainTextureOffset;
		/// <summary>
		/// The shader source in contents is ignored, and each such material gets a blank Shader.
		/// Unity builds the material's shader from that source.
		/// </summary>
		public Material(string contents) { shader = new Shader(); name = "Material"; }
		public Material(Material source) {
			shader = source.shader; name = source.name; mainTextureOffset = source.mainTextureOffset;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		/// <summary>
		/// Always reports success without setting up a pass, unlike Unity, which makes the pass
		/// current for the GL drawing that follows.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	// Each renderer gets its own copy of its shared material on first use of material.
	public class Renderer : Component {
		public Material sharedMaterial;
		Material own;
		public Material material {
			get { if (own == null) own = sharedMaterial != null ? new Material(sharedMaterial) : new Material(""); return own; }
			set { own = value; sharedMaterial = value; }
		}
		internal override Component CloneTo(GameObject target) {
			Renderer r = (Renderer)base.CloneTo(target);
			if (own != null && own != sharedMaterial) r.own = new Material(own);
			return r;
		}
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer {
		/// <summary>
		/// Ignored in this stub: the count is not kept, while Unity resizes the line's point list
		/// to it.
		/// </summary>
		public void SetVertexCount(int count) { }
	}

	public class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		int[] tris = new int[0];
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public Bounds bounds {
			get {
				if (verts.Length == 0) return new Bounds();
				Bounds b = new Bounds(verts[0], Vector3.zero);
				foreach (Vector3 v in verts) b.Encapsulate(v);
				return b;
			}
		}
		public void Clear() { verts = new Vector3[0]; tris = new int[0]; }
	}
	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public struct Particle {
		public Vector3 position, velocity;
		public float size, energy;
		public Color color;
	}
	// Particles don't move; each loses energy as time passes and is gone when it has none left.
	public class ParticleEmitter : Component {
		public float minSize = 0.1f, maxSize = 0.1f;
		List<Particle> list = new List<Particle>();
		float aged;
		List<Particle> Live() {
			float dt = Time.time - aged;
			aged = Time.time;
			if (dt > 0) list = list.Select(p => { p.energy -= dt; return p; }).Where(p => p.energy > 0).ToList();
			return list;
		}
		public Particle[] particles { get { return Live().ToArray(); } set { Live(); list = new List<Particle>(value); } }
		public int particleCount { get { return Live().Count; } }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) {
			Live().Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, color = color });
		}
		internal override Component CloneTo(GameObject target) {
			ParticleEmitter p = (ParticleEmitter)base.CloneTo(target);
			p.list = new List<Particle>(list);
			return p;
		}
	}

	internal struct Line {
		public Vector3 from, to;
		public Color color;
		public override string ToString() { return from.ToString("F2") + " -> " + to.ToString("F2") + " " + color; }
	}
	// Keeps the lines drawn in the last frame, until the next begins.
	public static class GL {
		public const int LINES = 1;
		static UnityEngine.Color current = UnityEngine.Color.white;
		static readonly List<Vector3> open = new List<Vector3>();
		internal static readonly List<Line> lines = new List<Line>();
		internal static readonly List<Mesh> meshes = new List<Mesh>();
		internal static void NewFrame() {
			lines.Clear(); meshes.Clear(); Debug.lines.Clear();
		}
		/// <summary>
		/// The mode is ignored, so every two vertices become one line whatever was asked for. Unity
		/// also draws triangles and quads.
		/// </summary>
		public static void Begin(int mode) { open.Clear(); }
		public static void End() { open.Clear(); }
		public static void Color(UnityEngine.Color c) { current = c; }
		public static void Vertex3(float x, float y, float z) {
			open.Add(new Vector3(x, y, z));
			if (open.Count == 2) { lines.Add(new Line { from = open[0], to = open[1], color = current }); open.Clear(); }
		}
	}
	public static class Graphics {
		/// <summary>
		/// Only the mesh is recorded; position, rotation, material, layer and camera are dropped,
		/// while Unity draws the mesh with all of them.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { GL.meshes.Add(mesh); }
	}
	public static class Gizmos {
		public static Color color;
		/// <summary>
		/// Empty in this stub: nothing is kept, unlike Unity, which draws a wire box in the scene
		/// view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
