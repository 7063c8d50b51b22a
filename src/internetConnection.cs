/*
 * Checks internet access by fetching a Google page and records the result in the static w_error,
 * where an empty string means connected; when the PlayerPrefs key FichasOffline exists, the check
 * is skipped and counted as connected. The coroutines run that check and then run a callback, show
 * the blocker panel, or store in callOn_connect what the blocker's button does after its own
 * retest, such as reloading the scene.
 */
using UnityEngine;

public class internetConnection : MonoBehaviour 
{
	public GameObject blocker_connectionError;
	/// <summary>
	/// It is static, so every instance shares the last result, and it is null until a test has run.
	/// </summary>
	public static string w_error;
	public static bool loading_LoadingEffectScript = false;
	public System.Action callOn_connect;
	
	void Awake () 
	{
	}

	public virtual System.Collections.IEnumerator test_connection()
	{
		if(PlayerPrefs.HasKey("FichasOffline"))
		{
			w_error = string.Empty;
			yield break;
		}

		WWW w = new WWW("http://www.google.com");
        yield return w;

		if(w.error != null)
		{
			print("google errorCode:" + w.error);
			show_blocker_connectionError();
			w_error = w.error;
		}
		else
			w_error = string.Empty;
		
		print("test_connection");
		showHide_loadingEffect();
    }

	public virtual System.Collections.IEnumerator ifExistConnection(System.Action callback)
	{
		yield return StartCoroutine(showHide_blockerConnectionError());
		
		if(w_error == string.Empty)
			callback();
	}
    
	public virtual void onClick_btn_blocker_connectionError()
	{
		StartCoroutine(showHide_blocker_connectionError());
	}
	
	public virtual System.Collections.IEnumerator showHide_blocker_connectionError()
	{
		yield return StartCoroutine(test_connection());
		
		if(callOn_connect != null)
			callOn_connect();
	}	

	public virtual System.Collections.IEnumerator showHide_blockerConnectionError()
	{		
		yield return StartCoroutine(test_connection());

		if(w_error != string.Empty)
		{
			show_blocker_connectionError();
			callOn_connect = show_blocker_connectionError;
		}
	}

	public virtual System.Collections.IEnumerator reloadScene()
	{		
		yield return StartCoroutine(test_connection());

		if(w_error != string.Empty)
		{
			show_blocker_connectionError();
			callOn_connect = viewScene_reload;
		}
	}
	
	public virtual void show_blocker_connectionError()
	{
		blocker_connectionError.SetActive(w_error != string.Empty);
		print("W_error:" + w_error);
	}

	public virtual void viewScene_reload()
	{
		// The scene reloads only when the latest test succeeded and the blocker is still visible.
		if(w_error == string.Empty && blocker_connectionError.activeInHierarchy)    
	        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	public virtual void showHide_loadingEffect()
	{
		loading_LoadingEffectScript = w_error != string.Empty;
	}
}
