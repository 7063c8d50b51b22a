using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UMP;


/// <summary>
/// The video panel of play_questions (panel_videoPlayer, which play_questions hides at start):
/// startVideo shows the panel and plays the URL through the UMP media player onto videoScreen, as
/// AudioController does for audio; close stops it and hides the panel.
/// </summary>
[Serializable]
public class VideoController : MonoBehaviour, IMediaListener, IPlayerTimeChangedListener {

	public RawImage videoScreen;
	public Text _timeText;

	public string videoPath;

	private MediaPlayer _mediaPlayer;

	public virtual void Awake()
	{
		_mediaPlayer = new MediaPlayer(this, new GameObject[] { videoScreen.gameObject });
		_mediaPlayer.Mute = false;
		AddListeners ();
	}

	// Shows the panel (which runs Awake the first time) and plays the video at url.
	public virtual void startVideo (string url)
	{
		gameObject.SetActive (true);

		// a new data source stops what was playing
		videoPath = url;
		print ("URL DO VIDEO: " + videoPath);
		if (!string.IsNullOrEmpty (videoPath))
			_mediaPlayer.DataSource = new Uri (videoPath);
		_mediaPlayer.Play ();
	}

	// UI: the panel's close button
	public virtual void close ()
	{
		_mediaPlayer.Stop ();
		gameObject.SetActive (false);
	}

	// UI: the play/pause button
	public virtual void OnPlayClick ()
	{
		if (_mediaPlayer.IsPlaying)
			_mediaPlayer.Pause ();
		else
			_mediaPlayer.Play ();
	}

	public virtual void OnDestroy()
	{
		if (_mediaPlayer != null) {
			RemoveListeners();
			_mediaPlayer.Release();
		}
	}

	private void AddListeners() {
		_mediaPlayer.AddMediaListener(this);
		_mediaPlayer.EventManager.PlayerTimeChangedListener += OnPlayerTimeChanged;
	}

	private void RemoveListeners() {
		_mediaPlayer.EventManager.PlayerTimeChangedListener -= OnPlayerTimeChanged;
		_mediaPlayer.RemoveMediaListener(this);
	}

	public virtual void SetPlayerTime(long playedTime)
	{
		_timeText.text = milis2mmss(playedTime) + " / " + milis2mmss(_mediaPlayer.Length);
	}

	public virtual string milis2mmss (long time)
	{
		int ss = (int)(time/1000);
		int mm = ss / 60;
		ss %= 60;
		return string.Format ("{0:#0}:{1:00}", mm, ss);
	}

	public virtual void OnPlayerOpening()
	{
		SetPlayerTime(0);
		Debug.Log("Video opening");
	}

	public virtual void OnPlayerPlaying()
	{
		Debug.Log("Video playing");
	}

	public virtual void OnPlayerPaused()
	{
		Debug.Log("Video paused");
	}

	public virtual void OnPlayerStopped()
	{
		Debug.Log("Video stopped");
	}

	public virtual void OnPlayerEndReached()
	{
		SetPlayerTime(0);
		Debug.Log("Video end reached");
	}

	public virtual void OnPlayerEncounteredError()
	{
		SetPlayerTime(0);
		Debug.Log("Video error: " + videoPath);
	}

	public virtual void OnPlayerTimeChanged(long time)
	{
		SetPlayerTime(time);
	}
}
