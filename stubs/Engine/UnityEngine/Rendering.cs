// Stand-in for Unity's 2D rendering types (nothing is drawn): textures, sprites and their bounds, renderers, TextMesh, cameras, screen, colliders, animators.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		Rect m_rect;
		Vector2 m_pivot;
		float m_pixelsPerUnit = 100f;

		// pivot is normalized (0.5, 0.5 = centre); the sprite is named after its texture.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_rect = rect;
			s.m_pivot = pivot;
			s.m_pixelsPerUnit = pixelsPerUnit;
			s.name = texture.name;
			return s;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0);
				return new Bounds(new Vector3(size.x * (0.5f - m_pivot.x), size.y * (0.5f - m_pivot.y), 0), size);
			}
		}
	}

	public sealed class Shader : Object
	{
		Shader() { }
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { name = shader.name; }
		public Material(Material source) { name = source.name; }
		// Nothing is drawn and nothing reads shader values back, so they are not kept.
		public void SetFloat(string propertyName, float value) { }
	}

	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		Material m_material;
		[NonSerialized] bool m_ownMaterial;

		// Like Unity, reading material gives this renderer its own copy.
		public Material material
		{
			get
			{
				if (!m_ownMaterial) { m_material = m_material == null ? new Material() : new Material(m_material); m_ownMaterial = true; }
				return m_material;
			}
			set { m_material = value; m_ownMaterial = false; }
		}
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
		public bool receiveShadows { get; set; }
		public bool useLightProbes { get; set; }
		public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		// The sprite's size times the lossy scale, at the object's position.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				Vector3 s = transform.lossyScale;
				Vector3 scale = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				return new Bounds(transform.position + new Vector3(b.center.x * s.x, b.center.y * s.y, 0),
					new Vector3(b.size.x * scale.x, b.size.y * scale.y, b.size.z * scale.z));
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class Mesh : Object
	{
		Color[] m_colors = new Color[0];
		// A copy each way, as in Unity.
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		[NonSerialized] bool m_ownMesh;

		// Like Unity, reading mesh gives this filter its own copy (so copied objects don't share colours).
		public Mesh mesh
		{
			get
			{
				if (!m_ownMesh) { Mesh m = new Mesh(); if (m_mesh != null) { m.name = m_mesh.name; m.colors = m_mesh.colors; } m_mesh = m; m_ownMesh = true; }
				return m_mesh;
			}
		}
	}

	public enum TextAnchor { UpperLeft, MiddleCenter }
	public enum TextAlignment { Left, Center }

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public float tabSize { get; set; } = 4f;
		public float lineSpacing { get; set; } = 1f;
	}

	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;

		// The enabled cameras on active objects, in creation order ([0] background, [1] GUI in this game).
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cams = new List<Camera>();
				foreach (GameObject go in GameObject.s_all)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.isActiveAndEnabled) cams.Add(c);
				}
				return cams.ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main { get { foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c; return null; } }

		// Orthographic: the screen's centre is the camera's position, its height 2 * orthographicSize world units; z is the distance from the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 800; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public sealed class Canvas : Behaviour
	{
		// Nothing is laid out, so there is nothing to update.
		public static void ForceUpdateCanvases() { }
	}

	public sealed class BoxCollider2D : Behaviour { }

	public class RuntimeAnimatorController : Object { }

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off }
	public enum ReflectionProbeUsage { Off }
}
