// Stand-in of the Unity engine: textures (decoding and encoding handed on to SkiaSharp), the camera
// (one rear camera with a plain grey frame), microphone and audio clips (silence), GUI drawing
// (no-op), Camera, Canvas and the 2D colliders the trigger check reads.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	// Pixels as Color32, row by row from the bottom, as Unity keeps them.
	public class Texture2D : Texture
	{
		internal Color32[] pixels;
		int w, h;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			Allocate(width, height);
			Fill(new Color32(205, 205, 205, 205));
		}

		void Allocate(int width, int height)
		{
			w = Math.Max(1, width);
			h = Math.Max(1, height);
			pixels = new Color32[w * h];
		}
		void Fill(Color32 c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }

		public override int width => w;
		public override int height => h;

		static Texture2D white;
		public static Texture2D whiteTexture { get { if (white == null) { white = new Texture2D(4, 4); white.Fill(new Color32(255, 255, 255, 255)); } return white; } }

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

		public void Apply(bool updateMipmaps) { }

		// Copies from the screen: the camera's grey frame where a camera plays, else black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color32 c = WebCamTexture.playing.Count > 0 ? WebCamTexture.Grey : new Color32(0, 0, 0, 255);
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x < w && destY + y < h) pixels[(destY + y) * w + destX + x] = c;
		}

		// Decodes PNG or JPEG bytes and takes the image's size; false (texture unchanged) when they are no image.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			using SKCodec codec = SKCodec.Create(new SKMemoryStream(data));
			if (codec == null) return false;
			using SKBitmap rgba = SKBitmap.Decode(codec, new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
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

		public byte[] EncodeToJPG() => Encode(SKEncodedImageFormat.Jpeg, 75);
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

	public class Sprite : Object { }

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	// One rear camera; its frame is plain grey.
	public class WebCamTexture : Texture
	{
		internal static readonly HashSet<WebCamTexture> playing = new HashSet<WebCamTexture>();
		internal static readonly Color32 Grey = new Color32(128, 128, 128, 255);
		public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera 0", isFrontFacing = false } };

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			width = requestedWidth;
			height = requestedHeight;
		}

		public bool isPlaying => playing.Contains(this);
		public int videoRotationAngle => 0;
		public void Play() => playing.Add(this);
		public void Stop() => playing.Remove(this);
	}

	// Silence: every sample is zero.
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

		public bool GetData(float[] buffer, int offsetSamples)
		{
			Array.Clear(buffer);
			return true;
		}
	}

	// One microphone; it records silence into a clip of the asked length.
	public static class Microphone
	{
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) =>
			AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
		public static void End(string deviceName) { }
	}

	// Nothing is drawn.
	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	// The camera of a screen-space canvas: screen and world points are the same.
	public class Camera : Behaviour
	{
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>() ?? GameObject.Find("Main Camera")?.GetComponent<Camera>();
	}

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
		public bool overrideSorting { get; set; }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	// Overlaps are checked every frame at transform.position (plus the offset), radius × the object's scale.
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal Vector2 WorldCenter => transform.TransformPoint(offset);
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
	}
}
