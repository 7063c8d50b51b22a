using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// The privacy-policy panel: shows the policy text of a language, as the server gives it. In login
/// it is on panelPrivacyUpdate, whose accept button calls login.onClick_SubmitPrivacy; in
/// registration it shows the policy of the chosen language. The accept button can be pressed once
/// the text is there.
/// </summary>
[Serializable]
public class Privacy : MonoBehaviour
{
		public Text txtPolicy;
		public Button btnAccept;

		private string URL_main_address = string.Empty;

		// the language asked for last, and the one whose text is shown
		private string policyLanguage = string.Empty;
		private string shownLanguage = string.Empty;


		public virtual void OnEnable()
		{
			// setLang may come while the panel is hidden, when nothing can run on it: the text is
			// fetched once the panel shows.
			if (policyLanguage != string.Empty && policyLanguage != shownLanguage)
				StartCoroutine(getPolicy(policyLanguage));
		}


		public virtual void setLang(string lang)
		{
			policyLanguage = lang;

			if (gameObject.activeInHierarchy)
				StartCoroutine(getPolicy(lang));
		}


		public virtual IEnumerator getPolicy(string lang)
		{
			URL_main_address = PlayerPrefs.GetString("url_main_address");

			btnAccept.interactable = false;

			string url = URL_main_address + "privacy_policy?what_todo=GET&language=" + WWW.EscapeURL(lang);
			print("privacy_policy:" + url);
			WWW w = new WWW(url);
			yield return w;

			// a later setLang wins over this reply
			if (lang != policyLanguage)
			{
				w.Dispose();
				yield break;
			}

			if (w.error != null || w.text == string.Empty)
			{
				print("privacy_policy erro:" + w.error);
				w.Dispose();
				yield break;
			}

			JSONNode data = JSON.Parse(w.text);
			w.Dispose();
			w = null;

			if (data == null || data["privacy_policy"] == null)
			{
				print("privacy_policy: no policy text");
				yield break;
			}

			txtPolicy.text = data["privacy_policy"];
			shownLanguage = lang;
			btnAccept.interactable = true;
		}


		// UI: opening and closing the panel where it is shown on demand (registration)
		public virtual void onClick_open()
		{
			gameObject.SetActive(true);
		}

		public virtual void onClick_close()
		{
			gameObject.SetActive(false);
		}

}
