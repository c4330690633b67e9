// Stand-in for UnityEngine rendering types (Texture2D with pixel arrays and real PNG encoding, RenderTexture, Sprite, Material, Renderer, SpriteRenderer, Camera, TextMesh): plain data, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Texture2D keeps its pixels in a managed array that reads, writes, ReadPixels and EncodeToPNG
	/// all use directly, and a RenderTexture holds colours only after a Camera is given it as a
	/// target.
	/// </summary>
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB565 = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		readonly TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			m_Format = textureFormat;
			m_Pixels = new Color[m_Width * m_Height];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color(0.8f, 0.8f, 0.8f, 1f);
		}

		public TextureFormat format { get { return m_Format; } }

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode says, unlike Unity,
		/// which repeats them when wrapMode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		/// <summary>
		/// The mip level is ignored and the full-size pixels are returned, unlike Unity, which
		/// returns that mip level's pixels.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels needs one colour per pixel");
			Array.Copy(colors, m_Pixels, m_Pixels.Length);
		}
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color a = Sample(x0, y0), b = Sample(x0 + 1, y0), c = Sample(x0, y0 + 1), d = Sample(x0 + 1, y0 + 1);
			return Color.LerpUnclamped(Color.LerpUnclamped(a, b, fx), Color.LerpUnclamped(c, d, fx), fy);
		}
		Color Sample(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			return GetPixel(x, y);
		}
		/// <summary>
		/// Both Apply overloads do nothing, unlike Unity, which uploads changes to the GPU; here
		/// SetPixel changes are seen at once by GetPixel and EncodeToPNG.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		// copies from RenderTexture.active (its pixels) into this texture at (destX, destY)
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					// With no active RenderTexture this stub writes black, unlike Unity, which
					// then reads from the screen.
					Color c = (object)rt != null ? rt.GetPixelInternal((int)source.x + x, (int)source.y + y) : Color.black;
					SetPixel(destX + x, destY + y, c);
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, m_Pixels, m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565); }
	}

	// minimal PNG writer (8-bit RGB/RGBA, no filtering) for EncodeToPNG
	internal static class Png
	{
		static uint[] s_Crc;

		static uint Crc(byte[] buf, int off, int len)
		{
			if (s_Crc == null)
			{
				s_Crc = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					s_Crc[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = off; i < off + len; i++) crc = s_Crc[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteBE(s, (uint)data.Length);
			byte[] buf = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
			Array.Copy(data, 0, buf, 4, data.Length);
			s.Write(buf, 0, buf.Length);
			WriteBE(s, Crc(buf, 0, buf.Length));
		}

		internal static byte[] Encode(int w, int h, Color[] pixels, bool alpha)
		{
			int bpp = alpha ? 4 : 3;
			byte[] raw = new byte[h * (w * bpp + 1)];
			int p = 0;
			for (int y = h - 1; y >= 0; y--) // PNG rows go top-down, Unity textures bottom-up
			{
				raw[p++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b;
					if (alpha) raw[p++] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
			ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
			Chunk(ms, "IHDR", ihdr.ToArray());
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		Color[] m_Pixels;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}

		public void DiscardContents() { m_Pixels = null; }

		// nothing is rendered: a camera "rendering" into it leaves the clear colour
		internal Color GetPixelInternal(int x, int y)
		{
			if (m_Pixels == null) return Color.black;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		internal void Clear(Color c)
		{
			m_Pixels = new Color[Math.Max(1, m_Width * m_Height)];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		/// <summary>
		/// pixelsPerUnit is ignored and the sprite keeps no such value, unlike Unity, which stores
		/// it on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.name = (object)texture != null ? texture.name : "";
			return s;
		}

		// host-facing: a blank placeholder sprite with a name
		public static Sprite CreatePlaceholder(string name, int width = 16, int height = 16)
		{
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			Sprite s = Create(t, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 16f);
			s.name = name;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
	}

	public class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Renderer m_Owner;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
			name = source.name;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
	}

	public class Renderer : Component
	{
		Material m_Material;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// This counts an enabled renderer on an active object as visible, unlike Unity, where
		/// isVisible means some camera actually sees it.
		/// </summary>
		public bool isVisible { get { return m_Enabled && (object)gameObject != null && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		// like Unity: `material` gives this renderer its own copy on first use, `sharedMaterial` the shared one
		public Material material
		{
			get
			{
				if ((object)m_Material == null || (object)m_Material.m_Owner != (object)this)
				{
					m_Material = (object)m_Material == null ? new Material((Shader)null) : new Material(m_Material);
					m_Material.m_Owner = this;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();

		public Camera() { s_All.Add(this); }

		// the first enabled camera tagged "MainCamera" on an active object
		public static Camera main
		{
			get
			{
				s_All.RemoveAll(c => c.m_Destroyed);
				foreach (Camera c in s_All)
					if (c.enabled && (object)c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		RenderTexture m_Target;

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int pixelWidth { get { return (object)m_Target != null ? m_Target.width : Screen.width; } }
		public int pixelHeight { get { return (object)m_Target != null ? m_Target.height : Screen.height; } }
		/// <summary>
		/// The setter ignores its value, unlike Unity, which stores an aspect override, so aspect
		/// is always pixel width over height.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }

		// nothing is drawn; a target texture gets the background colour
		public RenderTexture targetTexture
		{
			get { return m_Target; }
			// The target is filled once, when it is assigned, so a later change of backgroundColor
			// does not reach it.
			set { m_Target = value; if ((object)value != null) value.Clear(backgroundColor); }
		}

		// orthographic mapping: screen centre = camera position, orthographicSize = half the view height in world units
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// Camera rotation and the orthographic flag are ignored, unlike Unity, which uses the
			// full projection.
			float unitsPerPixel = orthographicSize * 2f / pixelHeight;
			Vector3 cam = transform.position;
			return new Vector3((position.x - cam.x) / unitsPerPixel + pixelWidth / 2f, (position.y - cam.y) / unitsPerPixel + pixelHeight / 2f, position.z - cam.z);
		}
	}
}
