// Stand-in for the UMP media-player plug-in (namespace UMP): no decoding. Play opens the data source (a local file
// must exist; an http(s) URL is fetched through WWW; other sources are accepted as they are), then plays in game
// time, telling its listeners opening/playing/paused/stopped/end reached (or error), and time/position each frame.
// The length is read from a WAV header; for other data it is unknown (0) and playing never reaches the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UMP
{
	public interface IMediaListener
	{
		void OnPlayerOpening();
		void OnPlayerPlaying();
		void OnPlayerPaused();
		void OnPlayerStopped();
		void OnPlayerEndReached();
		void OnPlayerEncounteredError();
	}

	public interface IPlayerTimeChangedListener { void OnPlayerTimeChanged(long time); }
	public interface IPlayerPositionChangedListener { void OnPlayerPositionChanged(float position); }

	public enum MediaPlayerState { Empty, Opening, Playing, Paused, Stopped, Ended, Error }

	public class MediaPlayerEventManager
	{
		public event Action<long> PlayerTimeChangedListener;
		public event Action<float> PlayerPositionChangedListener;

		internal void Report(long time, float position)
		{
			if (PlayerTimeChangedListener != null) PlayerTimeChangedListener(time);
			if (PlayerPositionChangedListener != null) PlayerPositionChangedListener(position);
		}
	}

	public class MediaPlayer
	{
		readonly MonoBehaviour owner;
		readonly List<IMediaListener> listeners = new List<IMediaListener>();
		readonly MediaPlayerEventManager events = new MediaPlayerEventManager();
		object dataSource;
		bool opened;
		double time;   // milliseconds
		int run;       // the running clock coroutine; a new one ends the old
		protected string lastError = string.Empty;

		public MediaPlayer(MonoBehaviour monoObject, GameObject[] videoOutputObjects)
		{
			owner = monoObject;
			State = MediaPlayerState.Empty;
		}

		public MediaPlayerEventManager EventManager { get { return events; } }
		MediaPlayerState State { get; set; }

		/// <summary>A Uri or a string (URL or file path). Setting it stops what was playing.</summary>
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				if (State == MediaPlayerState.Playing || State == MediaPlayerState.Paused) Stop();
				dataSource = value; opened = false; Length = 0; time = 0;
				State = MediaPlayerState.Empty;
			}
		}

		public bool Mute { get; set; }
		public int Volume { get; set; }
		public float PlaybackRate { get; set; } = 1f;
		public bool IsPlaying { get { return State == MediaPlayerState.Playing; } }
		public bool AbleToPlay { get { return opened; } }
		/// <summary>Length in milliseconds, 0 when unknown.</summary>
		public long Length { get; private set; }
		/// <summary>Time played as a fraction of Length (0 when the length is unknown).</summary>
		public float Position
		{
			get { return Length > 0 ? (float)(time / Length) : 0f; }
			set { if (Length > 0) time = Mathf.Clamp01(value) * Length; ReportClock(); }
		}

		public void AddMediaListener(IMediaListener listener) { if (listener != null && !listeners.Contains(listener)) listeners.Add(listener); }
		public void RemoveMediaListener(IMediaListener listener) { listeners.Remove(listener); }

		public void Play()
		{
			if (State == MediaPlayerState.Playing || State == MediaPlayerState.Opening) return;
			if (dataSource == null) { Fail("no data source"); return; }
			if (State == MediaPlayerState.Ended) time = 0;
			if (opened) { StartPlaying(); return; }
			State = MediaPlayerState.Opening;
			Tell(l => l.OnPlayerOpening());
			owner.StartCoroutine(Open(++run));
		}

		public void Pause()
		{
			if (State != MediaPlayerState.Playing) return;
			State = MediaPlayerState.Paused;
			run++;
			Tell(l => l.OnPlayerPaused());
		}

		public void Stop()
		{
			MediaPlayerState was = State;
			run++;
			time = 0;
			if (was == MediaPlayerState.Empty || was == MediaPlayerState.Error) return;
			State = opened ? MediaPlayerState.Stopped : MediaPlayerState.Empty;
			Tell(l => l.OnPlayerStopped());
		}

		public void Release()
		{
			run++;
			listeners.Clear();
			opened = false; dataSource = null;
			State = MediaPlayerState.Empty;
		}

		public string GetLastError() { return lastError; }

		void StartPlaying()
		{
			State = MediaPlayerState.Playing;
			Tell(l => l.OnPlayerPlaying());
			owner.StartCoroutine(Clock(++run));
		}

		IEnumerator Open(int me)
		{
			string src = dataSource is Uri ? ((Uri)dataSource).OriginalString : dataSource.ToString();
			Uri uri;
			bool isUrl = Uri.TryCreate(src, UriKind.Absolute, out uri);
			byte[] data = null;
			if (isUrl && (uri.Scheme == "http" || uri.Scheme == "https"))
			{
				WWW w = new WWW(src);
				yield return w;
				if (me != run) yield break;
				if (w.error != null) { Fail(w.error); yield break; }
				data = w.bytes;
			}
			else if (!isUrl || uri.IsFile)
			{
				string path = isUrl ? uri.LocalPath : src;
				if (!File.Exists(path)) { Fail("file not found: " + path); yield break; }
				data = File.ReadAllBytes(path);
			}
			opened = true;
			Length = WavLength(data);
			time = 0;
			StartPlaying();
		}

		IEnumerator Clock(int me)
		{
			while (true)
			{
				yield return null;
				if (me != run || State != MediaPlayerState.Playing) yield break;
				time += UnityEngine.Time.deltaTime * 1000.0 * PlaybackRate;
				if (Length > 0 && time >= Length)
				{
					time = Length;
					ReportClock();
					State = MediaPlayerState.Ended;
					run++;
					Tell(l => l.OnPlayerEndReached());
					yield break;
				}
				ReportClock();
			}
		}

		void ReportClock() { events.Report((long)time, Position); }

		void Fail(string error)
		{
			run++;
			lastError = error;
			State = MediaPlayerState.Error;
			Debug.Log("MediaPlayer: " + error);
			Tell(l => l.OnPlayerEncounteredError());
		}

		void Tell(Action<IMediaListener> call) { foreach (IMediaListener l in listeners.ToArray()) call(l); }

		/// <summary>Milliseconds of sound in a RIFF/WAVE file (from its byte rate and data size); 0 for anything else.</summary>
		static long WavLength(byte[] b)
		{
			if (b == null || b.Length < 12 || Tag(b, 0) != "RIFF" || Tag(b, 8) != "WAVE") return 0;
			long byteRate = 0;
			for (int p = 12; p + 8 <= b.Length; )
			{
				string id = Tag(b, p);
				long size = BitConverter.ToUInt32(b, p + 4);
				if (id == "fmt " && p + 20 <= b.Length) byteRate = BitConverter.ToUInt32(b, p + 16);
				if (id == "data")
				{
					size = Math.Min(size, b.Length - p - 8);
					return byteRate > 0 ? size * 1000 / byteRate : 0;
				}
				p += 8 + (int)size + (int)(size & 1);
			}
			return 0;
		}

		static string Tag(byte[] b, int at) { return System.Text.Encoding.ASCII.GetString(b, at, 4); }
	}

	/// <summary>The desktop kind of player; here only so scripts can test for it.</summary>
	public class MediaPlayerStandalone : MediaPlayer
	{
		public MediaPlayerStandalone(MonoBehaviour monoObject, GameObject[] videoOutputObjects) : base(monoObject, videoOutputObjects) { }
		public void TakeSnapShot(string path) { }
	}
}
