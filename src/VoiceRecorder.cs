using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The script of the VoiceRecorder scene that play_questions opens for a voice answer. It records
/// from the microphone, and sends the recording as a WAV (16-bit PCM) to upload_problem_resolution
/// with the answer's fields that play_questions left in the Id* preferences. After a good upload it
/// sets "Upload Voice" to 1, which makes play_questions mark the sub-question answered, and goes
/// back to play_questions; cancel goes back without sending.
/// </summary>
[Serializable]
public class VoiceRecorder : MonoBehaviour
{
	public Button btnRecord;
	public Button btnStop;
	public Button btnSend;
	public Button btnCancel;
	// the recording's length, or the message of a failed upload
	public Text txtStatus;

	public int maxRecordSeconds = 120;
	public int frequency = 16000;

	private string URL_main_address = string.Empty;
	private appConstants GLOBALS;
	private language LANG_SETTINGS;

	private AudioClip recording;
	private bool isRecording = false;
	private float recordStartTime;
	private byte[] wavData;
	private bool isSending = false;


	public virtual void Awake()
	{
		GLOBALS = GetComponent<appConstants>();
		URL_main_address = GLOBALS.ServerAddress();
		LANG_SETTINGS = GetComponent<language>();
	}

	public virtual void Start()
	{
		// as the camera does: play_questions reopens on the same sub-question
		play_questions.returnFromCamera = true;
		txtStatus.text = milis2mmss(0);
		updateButtons();
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			cancel();

		if (isRecording) {
			float elapsed = Time.time - recordStartTime;
			txtStatus.text = milis2mmss((long)(elapsed * 1000));
			// The microphone stops by itself at the clip's end.
			if (elapsed >= maxRecordSeconds)
				stop();
		}
	}


	// UI: record button
	public virtual void startRecording()
	{
		if (isRecording || isSending)
			return;

		wavData = null;
		if (recording != null)
			Destroy(recording);

		recording = Microphone.Start(null, false, maxRecordSeconds, frequency);
		recordStartTime = Time.time;
		isRecording = true;
		print("VoiceRecorder: recording");
		updateButtons();
	}

	// UI: stop button
	public virtual void stop()
	{
		if (!isRecording)
			return;

		float elapsed = Time.time - recordStartTime;
		Microphone.End(null);
		isRecording = false;

		// Only the part recorded before stop; the clip itself has room for maxRecordSeconds.
		int samples = Math.Max(0, Math.Min((int)(elapsed * recording.frequency), recording.samples));
		float[] data = new float[samples * recording.channels];
		if (samples > 0)
			recording.GetData(data, 0);

		wavData = encodeWav(data, recording.channels, recording.frequency);
		txtStatus.text = milis2mmss((long)samples * 1000 / recording.frequency);
		print("VoiceRecorder: recorded " + samples + " samples, wav " + wavData.Length + " bytes");
		updateButtons();
	}

	// UI: send button
	public virtual void send()
	{
		if (wavData == null || isRecording || isSending)
			return;
		StartCoroutine(uploadVoice());
	}

	// UI: cancel button, back to the question without sending
	public virtual void cancel()
	{
		if (isRecording) {
			Microphone.End(null);
			isRecording = false;
		}
		SceneManager.LoadScene("play_questions");
	}


	public virtual IEnumerator uploadVoice()
	{
		isSending = true;
		updateButtons();

		string url = URL_main_address + "upload_problem_resolution";
		WWWForm form = new WWWForm();
		form.AddField("idyear", PlayerPrefs.GetString("IdYear"));
		form.AddField("idchapter", PlayerPrefs.GetString("IdChapter"));
		form.AddField("idtheme", PlayerPrefs.GetString("IdTheme"));
		form.AddField("idworksheet", PlayerPrefs.GetString("IdWorksheet"));
		form.AddField("idquestion", PlayerPrefs.GetString("IdQuestionData"));
		form.AddField("idalinea", PlayerPrefs.GetString("IdAlinea"));
		form.AddField("iduser", PlayerPrefs.GetString("IdUser"));
		form.AddField("ip_address", PlayerPrefs.GetString("ipAddress"));
		form.AddField("gps_address", PlayerPrefs.GetString("gpsAddress"));
		form.AddField("gps_location", PlayerPrefs.GetString("gpsLocation"));
		form.AddField("timestamp", PlayerPrefs.GetString("IdTimestamp"));
		form.AddField("what_todo", PlayerPrefs.GetString("IdWhatToDo"));
		form.AddField("worksheet_completed", PlayerPrefs.GetString("IdWorksheetCompleted"));
		form.AddField("multiplechoicevalue", PlayerPrefs.GetString("IdMultipleChoiceValue"));
		form.AddField("what_type_open_answer", "RECORD_SOUND");
		form.AddBinaryData("imageAnswer", wavData, "voiceAnswer.wav", "audio/wav");

		print("uploadVoiceAnswer:" + url + " wav:" + wavData.Length + " bytes");
		WWW w = new WWW(url, form);
		yield return w;

		if (w.error != null || w.text == string.Empty) {
			print("uploadVoiceAnswer erro: " + w.error);
			txtStatus.text = LANG_SETTINGS.getText("txt_confirm_internet");
			w.Dispose();
			w = null;
			isSending = false;
			updateButtons();
			yield break;
		}

		print("reply:" + w.text);
		w.Dispose();
		w = null;

		PlayerPrefs.SetInt("Upload Voice", 1);
		SceneManager.LoadScene("play_questions");
	}


	private void updateButtons()
	{
		btnRecord.interactable = !isRecording && !isSending;
		btnStop.interactable = isRecording;
		btnSend.interactable = wavData != null && !isRecording && !isSending;
		btnCancel.interactable = !isSending;
	}

	public virtual string milis2mmss(long time)
	{
		int ss = (int)(time / 1000);
		int mm = ss / 60;
		ss %= 60;
		return string.Format("{0:#0}:{1:00}", mm, ss);
	}


	// A WAV file: RIFF header, then the samples as 16-bit little-endian PCM.
	public static byte[] encodeWav(float[] samples, int channels, int frequency)
	{
		int dataLength = samples.Length * 2;
		MemoryStream stream = new MemoryStream(44 + dataLength);
		BinaryWriter writer = new BinaryWriter(stream);

		writer.Write(new char[] { 'R', 'I', 'F', 'F' });
		writer.Write(36 + dataLength);
		writer.Write(new char[] { 'W', 'A', 'V', 'E' });

		writer.Write(new char[] { 'f', 'm', 't', ' ' });
		writer.Write(16);                                // fmt chunk size
		writer.Write((short)1);                          // PCM
		writer.Write((short)channels);
		writer.Write(frequency);
		writer.Write(frequency * channels * 2);          // byte rate
		writer.Write((short)(channels * 2));             // block align
		writer.Write((short)16);                         // bits per sample

		writer.Write(new char[] { 'd', 'a', 't', 'a' });
		writer.Write(dataLength);
		foreach (float sample in samples) {
			float s = sample < -1f ? -1f : (sample > 1f ? 1f : sample);
			writer.Write((short)Math.Round(s * short.MaxValue));
		}

		writer.Flush();
		byte[] bytes = stream.ToArray();
		writer.Close();
		return bytes;
	}
}
