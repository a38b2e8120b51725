// Stand-in for the Unity engine's rendering and sound, kept plain: renderers and materials keep
// what they are given, a camera renders its background colour into its target texture, the screen
// is blank, PNG files are real (StbImageWriteSharp), and audio sources only keep their state.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>A named blank placeholder for art.</summary>
	public class Texture : Object
	{
		public Texture() { }
		public Texture(string name) { this.name = name; }
	}

	/// <summary>A named blank placeholder for a sound.</summary>
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetTexture(string property, Texture texture) => textures[property] = texture;
		public void SetColor(string property, Color color) => colors[property] = color;
		public Texture GetTexture(string property) => textures.TryGetValue(property, out var t) ? t : null;
		public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : default;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material own;
		public Material material => own ??= new Material();
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public RenderTexture targetTexture;

		/// <summary>Fills the target texture with the background colour: there is no scene renderer.</summary>
		public void Render() { if (targetTexture) targetTexture.fill = backgroundColor; }

		/// <summary>An orthographic mapping: the screen's height spans two world units.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float half = Screen.height / 2f;
			return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) / half, (p.y - half) / half, p.z));
		}
	}

	public enum TextureFormat { RGB24 }
	public enum RenderTextureFormat { RGB565 }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal Color fill;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
	}

	public class Texture2D : Texture
	{
		public readonly int width, height;
		readonly byte[] pixels;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; pixels = new byte[width * height * 3]; }

		/// <summary>Copies from the active render texture, or from the screen, which is blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			var c = RenderTexture.active ? RenderTexture.active.fill : Color.black;
			var rgb = new[] { Byte(c.r), Byte(c.g), Byte(c.b) };
			for (int y = destY; y < System.Math.Min(height, destY + (int)source.height); y++)
				for (int x = destX; x < System.Math.Min(width, destX + (int)source.width); x++)
					System.Array.Copy(rgb, 0, pixels, (y * width + x) * 3, 3);
		}
		static byte Byte(float f) => (byte)(Mathf.Clamp01(f) * 255);

		public byte[] EncodeToPNG()
		{
			using var stream = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
			return stream.ToArray();
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}
}
