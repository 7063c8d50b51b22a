/*
 * Picks the app's first scene and prepares login state. If offline worksheets are stored, it goes
 * straight to "choose_worksheet". Otherwise it waits for the server address, downloads the current
 * school's logo into a RawImage when a saved login exists, and then runs Restart. Restart tries to
 * store a GPS fix under "gpsLocation", waits two seconds and loads "login". The gpsValidated flag
 * is the only state testGPSPermission passes back to Restart.
 */
using UnityScript.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class splashScreen : MonoBehaviour
{
	public GameObject panelValidateGPSPermission;
	private bool gpsValidated;
	public Button btn_gpsClose;
	public RawImage selnenixLogo;
	private appConstants GLOBALS;
	
	public virtual void Awake()
	{
		// Start depends on this component from the same GameObject for setupServerAddress and
		// ServerAddress.
		GLOBALS = GetComponent<appConstants>();
		print("AWAKE");
		panelValidateGPSPermission.SetActive(false);
	}
	
	public virtual IEnumerator Start()
	{
		// The key only has to exist; its value is not read, and the GPS check and login scene are
		// both skipped.
		if (PlayerPrefs.HasKey("FichasOffline"))
		{
			SceneManager.LoadScene("choose_worksheet");
			yield break;
		}
		print("START");
		// Every URL below is built from ServerAddress(), so this setup has to finish first.
		yield return StartCoroutine(GLOBALS.setupServerAddress());
		string saved_user_email = PlayerPrefs.GetString("user_email");
		string saved_password = PlayerPrefs.GetString("user_password");
		// GetString returns an empty string for a missing key, so an empty value and "logout" both
		// count as having no saved login.
		if (saved_user_email != "logout" && saved_password != "logout" && saved_user_email != string.Empty && saved_password != string.Empty)
		{
			string id_school = PlayerPrefs.GetString("current_id_school");
			string first_time_upload_logo_school = PlayerPrefs.GetString("first_time_upload_logo_school");
			string url = null;
			WWW w = null;
			if (first_time_upload_logo_school == "true")
			{
				// The flag is cleared before the request, so this branch runs once even if the
				// download fails.
				PlayerPrefs.SetString("first_time_upload_logo_school", "false");
				url = GLOBALS.ServerAddress() + "get_image_school?id_school=" + id_school;
				w = new WWW(url);
				yield return w;
				print("URL: " + url);
				if (w.error != null)
				{
					print("failGetImage:" + url + "\nerro:" + w.error);
				}
				else
				{
					// When the response body is "Empty", the logo for school id 5 is requested
					// instead, and that second response's texture is shown.
					if (w.text == "Empty")
					{
						id_school = "5";
						url = GLOBALS.ServerAddress() + "get_image_school?id_school=" + id_school;
						w = new WWW(url);
						yield return w;
					}
					selnenixLogo.texture = w.texture;
					selnenixLogo.gameObject.SetActive(true);
				}
			}
			else
			{
				print("upload logo from local file");
				url = GLOBALS.ServerAddress() + "get_image_school?id_school=" + id_school;
				w = new WWW(url);
				yield return w;
				print("URL: " + url);
				if (w.error != null)
				{
					print("failGetImage:" + url + "\nerro:" + w.error);
				}
				else
				{
					if (w.text == "Empty")
					{
						id_school = "5";
						url = GLOBALS.ServerAddress() + "get_image_school?id_school=" + id_school;
						w = new WWW(url);
						yield return w;
					}
					selnenixLogo.texture = w.texture;
					selnenixLogo.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			// This re-arms the flag so that the next start with a saved login takes the first-time
			// branch.
			PlayerPrefs.SetString("first_time_upload_logo_school", "true");
		}
		// This call is not awaited; Start ends here while Restart runs on its own.
		StartCoroutine(Restart());
	}
	
	public virtual void Update()
	{
	}
	
	public virtual IEnumerator Restart()
	{
		panelValidateGPSPermission.SetActive(false);
		yield return StartCoroutine(testGPSPermission());
		// testGPSPermission only ever sets gpsValidated to true, so after one successful fix, a
		// later retry also skips the placeholder.
		if (!gpsValidated)
		{
			// "-,-" keeps the "latitude,longitude" format when location is disabled, failed or timed out.
			PlayerPrefs.SetString("gpsLocation", "-,-");
		}
		yield return new WaitForSeconds(2f);
		SceneManager.LoadScene("login");
	}
	
	public virtual IEnumerator testGPSPermission()
	{
		if (!Input.location.isEnabledByUser)
		{
			yield break;
		}
		Input.location.Start();
		// The status is polled once a second, so initialization waits about 20 seconds at most.
		int maxWait = 20;
		while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1f);
			maxWait--;
		}
		if (maxWait < 1)
		{
			print("Timed out");
			Input.location.Stop();
			yield break;
		}
		if (Input.location.status == LocationServiceStatus.Failed)
		{
			print("Unable to determine device location");
			yield break;
		}
		// The value is stored as "latitude,longitude", for example "38.7,-9.1".
		PlayerPrefs.SetString("gpsLocation", Input.location.lastData.latitude + "," + Input.location.lastData.longitude);
		Input.location.Stop();
		gpsValidated = true;
	}
	
	public virtual void onClick_GPSRetry()
	{
		// This reruns the whole GPS check, the two-second wait and the load of "login".
		StartCoroutine(Restart());
	}
	
	public virtual void onClick_GPSClose()
	{
		Application.Quit();
	}
	
	public virtual void Main()
	{
	}
	
}
