/*
 * Plays audio from a URL through a UMP MediaPlayer created in Awake and keeps a set of UI controls
 * in step with it. Button and slider handlers push play/pause, volume, rate and seek position into
 * the player. Listeners registered in AddListeners feed time and position back into the seek
 * slider and the m:ss time text. OnDestroy removes those listeners before calling Release. Volume
 * carries over between sessions through PlayerPrefs: close writes it and startAudio reads it back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UMP;


[Serializable]
public class AudioController : MonoBehaviour, IMediaListener, IPlayerTimeChangedListener, IPlayerPositionChangedListener {
	
	private string BUFFERING = "BUFFERING";
	public GameObject[] renderTarget;
	public string audioPath;
	public Text _playButtonText;
	public Slider _volume;
	public Slider _rate;
	public Text _timeText;
	public Slider seek;
	public Text _debug;
	public Button _snapshot;
	public Sprite PlayOnSprite;
	public Sprite PlayOffSprite;
	public Button playbut;
	
	private MediaPlayer _mediaPlayer;
	private long _mediaLength = 0;
	/// <summary>
	/// Set by pointerDown and cleared by pointerUp. While it is true, the player's time and
	/// position events leave the seek slider and time text alone, so they don't fight the user's
	/// drag.
	/// </summary>
	private bool isDraggingSeek = false;
	
	public void Awake()
	{
		_mediaPlayer = new MediaPlayer(this, renderTarget);
		_mediaPlayer.Mute = false;
		_mediaPlayer.Volume = (int)(_volume.value);
		AddListeners ();
	}
	
	public void Start()
	{
	}
	
	public void Update()
	{
		// Polled every frame so the time text and seek math use the player's latest length.
		// OnPlayerStopped zeroes it, and OnPlayerPlaying refills it if it is still zero.
		_mediaLength = _mediaPlayer.Length;
	}

	//Chama audio para tocar passando url
	public IEnumerator startAudio (string url)
	{
		//verifica se ja mexeu na barrinha
		if(PlayerPrefs.HasKey ("AudioPlayerVolume"))
			_volume.value = PlayerPrefs.GetInt ("AudioPlayerVolume");
		else
			_volume.value = 50f;

		audioPath = url;
		
		if (!string.IsNullOrEmpty (audioPath))
			_mediaPlayer.DataSource = new Uri (audioPath);
		print ("URL DO AUDIO: " + audioPath);
		// Toggles play, then toggles again half a second later. Each call pauses if IsPlaying is
		// true at that moment and plays otherwise.
		OnPlayClick ();
		yield return new WaitForSeconds (.5f);
		OnPlayClick ();
	}

	public void close (){
		_mediaPlayer.Stop ();
		// Saves the volume under the same key that startAudio reads, so the next call restores it.
		PlayerPrefs.SetInt ("AudioPlayerVolume", (int)_volume.value);
		gameObject.SetActive (false);
	}
	
	public void onClickSeek()
	{
		_mediaPlayer.Position = seek.value;
	}
	
	public void pointerDown()
	{
		isDraggingSeek = true;
	}
	
	public void pointerUp()
	{
		isDraggingSeek = false;
	}
	
	public void OnPlayClick()
	{
		if (_mediaPlayer != null) {

			_mediaPlayer.Volume = (int)(_volume.value);
			print ("Entrei");
			if (_mediaPlayer.IsPlaying) {
				print("PAUSA");
				_mediaPlayer.Pause();
				playbut.image.sprite = PlayOffSprite;
			} else {
				_mediaPlayer.Play();
				print("TOCA");
				playbut.image.sprite = PlayOnSprite;
			}
		}
	}
	
	public void OnVolumeChanged()
	{
		_mediaPlayer.Volume = (int)(_volume.value);
	}
	
	public void OnRateChanged()
	{
		_mediaPlayer.PlaybackRate = _rate.value;
	}
	
	public void OnPositionChanged()
	{
		// seek.value is a 0–1 fraction of the length, so 0.5 on a 180000 ms track gives 90000,
		// shown as 1:30 / 3:00.
		SetPlayerTime((long)(seek.value * _mediaLength));
	}
	
	public void OnStopClick()
	{
		print ("PASSEI NO STOP CLICK");
		SetPlayerTime(0);
		seek.value = 0;
	}
	
	public void OnSnapshotClick()
	{
		if (!_mediaPlayer.AbleToPlay)
			return;
		if (_mediaPlayer.GetType() == typeof(MediaPlayerStandalone))
			(_mediaPlayer as MediaPlayerStandalone).TakeSnapShot(Application.persistentDataPath);
	}
	
	public void OnDestroy()
	{
		if (_mediaPlayer != null) {
			print("DESTROYYYYY");
			RemoveListeners();
			// Hay siempre que llamar a Release si queremos liberar el MediaPlayer.
			_mediaPlayer.Release();
		}
	}
	
	private void AddListeners() {
		_mediaPlayer.AddMediaListener(this);
		_mediaPlayer.EventManager.PlayerTimeChangedListener += OnPlayerTimeChanged;
		_mediaPlayer.EventManager.PlayerPositionChangedListener += OnPlayerPositionChanged;
	}
	
	private void RemoveListeners() {
		_mediaPlayer.EventManager.PlayerTimeChangedListener -= OnPlayerTimeChanged;
		_mediaPlayer.EventManager.PlayerPositionChangedListener -= OnPlayerPositionChanged;
		_mediaPlayer.RemoveMediaListener(this);
	}

	
	public void SetPlayerTime(long playedTime)
	{
		_timeText.text = milis2mmss(playedTime) + " / " + milis2mmss(_mediaLength);
	}

	/// <summary>
	/// Converts milliseconds to m:ss by integer division. For example, 125000 becomes 125 s, then 2
	/// min and 5 s, giving 2:05. Minutes are not capped at 60.
	/// </summary>
	public string milis2mmss (long time)
	{
		int mm;
		int ss = (int)(time/1000);
		mm = ss / 60;
		ss %= 60;

		return string.Format ("{0:#0}:{1:00}",
		                          Mathf.Floor (mm),
		                          Mathf.Floor (ss)
		);
	}
	
	public void OnPlayerOpening()
	{
		seek.value = 0;
		Debug.Log("Opening");
	}
	
	public void OnPlayerBuffering(float percentage)
	{
	}
	
	public void OnPlayerPrepared(Texture2D videoTexture)
	{
	}
	
	public void OnPlayerPlaying()
	{
		if ((int)_mediaLength == 0)
			_mediaLength = _mediaPlayer.Length;
		Debug.Log("Playing");
	}
	
	public void OnPlayerPaused()
	{
		Debug.Log("Paused");
	}
	
	public void OnPlayerStopped()
	{
		_mediaLength = 0;
		Debug.Log("Stopped");
	}

	public void OnPlayerEndReached()
	{
		playbut.image.sprite = PlayOffSprite;
		// Restarting through startAudio reloads the same path, so playback loops when it reaches
		// the end.
		StartCoroutine(startAudio(audioPath));
		Debug.Log("OnPlayerEndReached");
	}
	
	public void OnPlayerEncounteredError()
	{
		OnStopClick();
		if (_mediaPlayer.GetType() == typeof(MediaPlayerStandalone))
			Debug.Log((_mediaPlayer as MediaPlayerStandalone).GetLastError());
	}
	
	public void OnPlayerTimeChanged(long time)
	{
		if (!isDraggingSeek)
			SetPlayerTime(time);
	}
	
	public void OnPlayerPositionChanged(float position)
	{
		if (!isDraggingSeek)
			seek.value = position;
	}
	
	public void OnPlayerBuffering ()
	{
	}
}
