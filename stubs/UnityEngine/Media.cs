// Stand-in of the Unity engine: textures (decoding and encoding handed on to SkiaSharp), the camera
// (one rear camera with a plain grey frame), microphone and audio clips (silence), GUI drawing
// (no-op), Camera, Canvas and the 2D colliders the trigger check reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	// Pixels as Color32, row by row from the bottom, as Unity keeps them.
	public class Texture2D : Texture
	{
		internal Color32[] pixels;
		int w, h;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.format = format;
			Allocate(width, height);
			Fill(new Color32(205, 205, 205, 205));
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

		void Allocate(int width, int height)
		{
			w = Math.Max(1, width);
			h = Math.Max(1, height);
			pixels = new Color32[w * h];
		}
		void Fill(Color32 c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }

		public override int width { get => w; set { } }
		public override int height { get => h; set { } }
		public bool isReadable => true;
		public int mipmapCount => 1;

		static Texture2D white, black;
		public static Texture2D whiteTexture => white ??= Solid(new Color32(255, 255, 255, 255));
		public static Texture2D blackTexture => black ??= Solid(new Color32(0, 0, 0, 255));
		static Texture2D Solid(Color32 c) { Texture2D t = new Texture2D(4, 4); t.Fill(c); return t; }

		// Unity's texture for bytes that are no image: 8×8, a red "?" on white.
		internal static Texture2D QuestionMark()
		{
			Texture2D t = new Texture2D(8, 8);
			t.Fill(new Color32(255, 255, 255, 255));
			string[] rows = { "..####..", ".##..##.", ".....##.", "....##..", "...##...", "...##...", "........", "...##..." };
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 8; x++)
					if (rows[y][x] == '#') t.pixels[(7 - y) * 8 + x] = new Color32(255, 0, 0, 255);
			return t;
		}

		internal void CopyFrom(Texture2D o)
		{
			w = o.w;
			h = o.h;
			pixels = (Color32[])o.pixels.Clone();
		}
		internal override Object CloneObject()
		{
			Texture2D t = (Texture2D)base.CloneObject();
			t.pixels = (Color32[])pixels.Clone();
			return t;
		}

		public Color32[] GetPixels32() => (Color32[])pixels.Clone();
		public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * w + x + i];
			return block;
		}
		public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { Allocate(width, height); return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		public bool Reinitialize(int width, int height) => Resize(width, height);

		// Copies from the screen: the camera's grey frame where a camera plays, else black.
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, false);
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Color32 c = WebCamTexture.playing > 0 ? WebCamTexture.Grey : new Color32(0, 0, 0, 255);
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x < w && destY + y < h) pixels[(destY + y) * w + destX + x] = c;
		}

		// Decodes PNG or JPEG bytes and takes the image's size; false (texture unchanged) when they are no image.
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
			SKBitmap decoded;
			try { decoded = SKBitmap.Decode(data); }
			catch (ArgumentException) { return false; }
			if (decoded == null) return false;
			using SKBitmap owned = decoded;
			using SKBitmap rgba = decoded.Copy(SKColorType.Rgba8888);
			if (rgba == null) return false;
			byte[] b = rgba.Bytes;
			int stride = rgba.RowBytes;
			Allocate(rgba.Width, rgba.Height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = (h - 1 - y) * stride + x * 4;
					pixels[y * w + x] = new Color32(b[i], b[i + 1], b[i + 2], b[i + 3]);
				}
			return true;
		}

		public byte[] EncodeToPNG() => Encode(SKEncodedImageFormat.Png, 100);
		public byte[] EncodeToJPG() => Encode(SKEncodedImageFormat.Jpeg, 75);
		public byte[] EncodeToJPG(int quality) => Encode(SKEncodedImageFormat.Jpeg, quality);
		byte[] Encode(SKEncodedImageFormat format, int quality)
		{
			byte[] b = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 p = pixels[(h - 1 - y) * w + x];
					int i = (y * w + x) * 4;
					b[i] = p.r; b[i + 1] = p.g; b[i + 2] = p.b; b[i + 3] = p.a;
				}
			using SKBitmap bmp = new SKBitmap(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul));
			Marshal.Copy(b, 0, bmp.GetPixels(), b.Length);
			using SKImage image = SKImage.FromBitmap(bmp);
			using SKData encoded = image.Encode(format, quality);
			return encoded.ToArray();
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	// One rear camera; its frame is plain grey.
	public class WebCamTexture : Texture
	{
		internal static int playing;
		internal static readonly Color32 Grey = new Color32(128, 128, 128, 255);
		public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera 0", isFrontFacing = false } };

		public WebCamTexture() : this(null, 640, 480, 30) { }
		public WebCamTexture(string deviceName) : this(deviceName, 640, 480, 30) { }
		public WebCamTexture(int requestedWidth, int requestedHeight) : this(null, requestedWidth, requestedHeight, 30) { }
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 30) { }
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			this.deviceName = deviceName ?? devices[0].name;
			width = requestedWidth;
			height = requestedHeight;
		}

		public string deviceName { get; set; }
		public bool isPlaying { get; private set; }
		public int videoRotationAngle => 0;
		public bool videoVerticallyMirrored => false;
		public bool didUpdateThisFrame => isPlaying;
		public void Play() { if (!isPlaying) { isPlaying = true; playing++; } }
		public void Stop() { if (isPlaying) { isPlaying = false; playing--; } }
		public void Pause() => Stop();
		public Color[] GetPixels() => Enumerable.Repeat((Color)Grey, width * height).ToArray();
		public Color32[] GetPixels32() => Enumerable.Repeat(Grey, width * height).ToArray();
	}

	// Silence: a clip keeps the samples it is given, zeros otherwise.
	public class AudioClip : Object
	{
		float[] data;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency == 0 ? 0 : samples / (float)frequency;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

		public bool GetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length; i++) buffer[i] = data.Length == 0 ? 0 : data[(offsetSamples * channels + i) % data.Length];
			return true;
		}
		public bool SetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length && data.Length > 0; i++) data[(offsetSamples * channels + i) % data.Length] = buffer[i];
			return true;
		}
	}

	// One microphone; it records silence into a clip of the asked length.
	public static class Microphone
	{
		sealed class Recording { public AudioClip clip; public double start; public bool loop; }
		static readonly Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();
		public static string[] devices => new[] { "Microphone" };
		static string Key(string device) => string.IsNullOrEmpty(device) ? devices[0] : device;

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			recordings[Key(deviceName)] = new Recording { clip = clip, start = Engine.time, loop = loop };
			return clip;
		}
		public static void End(string deviceName) => recordings.Remove(Key(deviceName));
		public static bool IsRecording(string deviceName) =>
			recordings.TryGetValue(Key(deviceName), out Recording r) && (r.loop || Position(r) < r.clip.samples);
		public static int GetPosition(string deviceName) => recordings.TryGetValue(Key(deviceName), out Recording r) ? Position(r) : 0;
		static int Position(Recording r)
		{
			int p = (int)((Engine.time - r.start) * r.clip.frequency);
			return r.loop ? p % Math.Max(1, r.clip.samples) : Math.Min(p, r.clip.samples);
		}
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}

	public class GUIStyle { }
	public class GUISkin { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
	}
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public struct Matrix4x4 { }

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}

	// Plain math: screen, world and viewport points are the same.
	public class Camera : Behaviour
	{
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>() ?? GameObject.Find("Main Camera")?.GetComponent<Camera>();
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float fieldOfView { get; set; } = 60;
		public Color backgroundColor { get; set; }
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
		public Vector3 WorldToScreenPoint(Vector3 p) => p;
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1;
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => RectangleContainsScreenPoint(rect, screenPoint);
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
	}

	// Overlaps are checked every frame at transform.position (plus the offset), radius × the object's scale.
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal Vector2 WorldCenter => transform.TransformPoint(offset);
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		public float gravityScale { get; set; } = 1;
		public bool simulated { get; set; } = true;
		public Vector2 velocity { get; set; }
	}
}
