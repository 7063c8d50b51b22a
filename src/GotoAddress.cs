/*
 * Geocodes typed addresses with the Google Maps geocoding service and lists up to five results as
 * rows cloned from a template. Clicking a row recenters the map there and closes the panel. Home
 * recenters the map on the position saved in PlayerPrefs. Searches run as coroutines sharing one
 * request field, so only the latest search fills the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

[System.Serializable]
public class GotoAddress : MonoBehaviour {

	public GameObject panelGoto;
	public Button btnHome;
	public InputField inputAddr;
	public GameObject templateDestino;
	StaticMap map;
	WWW w;
	/// <summary>
	/// Last searched text; a repeated search is skipped until openPanel clears it.
	/// </summary>
	string prevAddr = string.Empty;
    public LoadingEffect loadingEffect;

	// Use this for initialization
    public virtual void Start () {
		this.templateDestino.SetActive(false);
		this.map = this.GetComponentInParent<StaticMap>();
		this.closePanel();
	}
	
	// Update is called once per frame
    public virtual void Update () {
		
	}

	public virtual void openPanel(){
		this.clearDestinos();
		this.inputAddr.text = string.Empty;
		this.prevAddr = string.Empty;
		this.panelGoto.SetActive(true);
		this.inputAddr.Select();
	}
	public virtual void closePanel(){
		this.panelGoto.SetActive(false);	
	}
	
	public virtual void onClick_btnHome(){
		this.map.centerLocation.Set(PlayerPrefs.GetString("myLat"), PlayerPrefs.GetString("myLon"));
		StartCoroutine(this.map.RefreshImage());
	}
	public virtual void onClick_btnSearch(){
		if(this.inputAddr.text == this.prevAddr) return;
		this.prevAddr = this.inputAddr.text;
		
		StartCoroutine(this.getLocationsFromAddress(this.inputAddr.text));
	}
	
	public virtual void onValueChanged_Address(string val){
	}
	public virtual void onEndEdit_Address(string val){
		this.onClick_btnSearch();
	}
	
	public virtual IEnumerator getLocationsFromAddress(string addr){
		string geoCodingURL = "https://maps.googleapis.com/maps/api/geocode/json";
		string url = geoCodingURL + "?address=" + WWW.EscapeURL(addr);
		// Only one request is held in w; a new search disposes the previous one.
		if(w != null)
			w.Dispose();

        loadingEffect.isLoading = true;
		WWW req = w = new WWW(url);
		print("searchAddress:" + url);
		yield return req;
		// If a newer search replaced w while this one waited, this coroutine quits, so older
		// results never overwrite newer ones.
		if(req != w) yield break;

        loadingEffect.isLoading = false;
		// A failed request just closes the panel with no rows.
		if(w.error != null){
			this.closePanel();
			yield break;
		}
		print("Destinos:" + w.text);
		JSONNode reply = JSON.Parse(w.text);
		this.fillDestinos(reply);
	}

	public virtual void clearDestinos(){
		// GetComponentsInChildren skips inactive objects by default, so a hidden template under
		// the panel survives this sweep.
		Destino[] ds = this.panelGoto.GetComponentsInChildren<Destino>();
		foreach(Destino d in ds)
			Destroy(d.gameObject);
	}
	public virtual void fillDestinos(JSONNode reply){
		this.clearDestinos();
		// At most five results are listed: eight results give five rows, three give three, and
		// none leaves the panel empty.
		int count = (reply["results"].Count<=5)? reply["results"].Count : 5;
		for(int i=0; i<count; i++){
			this.createDestino(i, reply["results"][i]);
		}
	}
	
	public virtual void createDestino(int val, JSONNode data){
		GameObject go = Instantiate(this.templateDestino, this.panelGoto.transform);
		go.SetActive(true);
		Destino d = go.GetComponent<Destino>();
		d.label.text = data["formatted_address"];
		JSONNode ml = data["geometry"]["location"];
		// Each listener captures its own result's location. MapLocation.Set parses the strings
		// with the invariant culture, then the map reloads and the panel closes.
		d.button.onClick.AddListener( delegate{ 
				this.map.centerLocation.Set((string)ml["lat"], (string)ml["lng"]);
				StartCoroutine(this.map.RefreshImage());
				this.closePanel();
		});	
	}
}
