using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// The geocaching scene's controller (tag GameController, with appConstants, language and filtros
/// on its object). It puts a GeoCircle with its MapMarker on the map for each geocaching worksheet
/// that the filters load, places the person (GeoPerson) at the device location and follows it,
/// and sends the server a worksheet's activation and the person's radius.
/// </summary>
[System.Serializable]
public class static_maps_control : MonoBehaviour {

	public StaticMap map;
	public GeoPerson person;
	// template of a worksheet's circle and marker; hidden, each worksheet gets a copy
	public GameObject geoCirclePrefab;

	private string URL_main_address = string.Empty;
	private appConstants GLOBALS;
	private filtros filtrosScript;

	private List<GeoCircle> circles = new List<GeoCircle>();

	// whether the location service has given a position yet, and the last one it gave
	private bool hasDeviceLocation = false;
	private float lastLat;
	private float lastLon;


	public virtual void Awake () {
		GLOBALS = GetComponent<appConstants>();
		URL_main_address = GLOBALS.ServerAddress();

		geoCirclePrefab.SetActive(false);

		filtrosScript = GetComponent<filtros>();
		filtrosScript.setOnChangeFiltros_CallBack(onChangeFiltros);

		person.setController(this);
		person.setParentMap(map);
		int idUser = 0;
		int.TryParse(filtrosScript.getIdUser(), out idUser);
		person.setIdUser(idUser);

		if (Input.location.isEnabledByUser)
			Input.location.Start();

		// The map opens where the person is: the device location when the location service
		// already has one, else the last one known (the splash's GPS reading, or the address
		// located by IP at sign-in).
		MapLocation here;
		if (Input.location.status == LocationServiceStatus.Running) {
			hasDeviceLocation = true;
			lastLat = Input.location.lastData.latitude;
			lastLon = Input.location.lastData.longitude;
			here = new MapLocation(lastLat, lastLon);
		} else
			here = getKnownLocation();

		map.centerLocation.Set(here);
		setPersonLocation(here);
	}


	public virtual void Start () {
		PlayerPrefs.SetString("prevScene", SceneManager.GetActiveScene().name);

		person.updatePositionOnView();
	}


	public virtual void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
			onClick_btnBack();

		if (Input.location.status != LocationServiceStatus.Running)
			return;

		float lat = Input.location.lastData.latitude;
		float lon = Input.location.lastData.longitude;
		if (hasDeviceLocation && lat == lastLat && lon == lastLon)
			return;

		lastLat = lat;
		lastLon = lon;
		MapLocation here = new MapLocation(lat, lon);
		setPersonLocation(here);
		person.updatePositionOnView();

		// the first device location also brings the map there
		if (!hasDeviceLocation) {
			hasDeviceLocation = true;
			map.centerLocation.Set(here);
			StartCoroutine(map.RefreshImage());
		}
	}


	public virtual void OnDestroy () {
		Input.location.Stop();
	}


	// "lat,lon" of the splash's GPS reading ("-,-" without GPS), else of the sign-in's IP location
	public virtual MapLocation getKnownLocation () {
		MapLocation loc = parseLocation(PlayerPrefs.GetString("gpsLocation"));
		if (loc == null)
			loc = parseLocation(PlayerPrefs.GetString("gpsAddress"));
		if (loc == null)
			loc = new MapLocation();
		return loc;
	}

	public virtual MapLocation parseLocation (string latLon) {
		string[] parts = latLon.Split(',');
		double lat, lon;
		if (parts.Length != 2
			|| !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
			|| !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
			return null;
		return new MapLocation(lat, lon);
	}

	// moves the person and keeps myLat/myLon (GotoAddress' home) on it
	public virtual void setPersonLocation (MapLocation loc) {
		person.getLocation().Set(loc);
		PlayerPrefs.SetString("myLat", loc.latitude.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.SetString("myLon", loc.longitude.ToString(CultureInfo.InvariantCulture));
	}


	// filtros: the worksheets of the chosen year/chapter/theme; the geocaching ones go on the map
	public virtual void onChangeFiltros (JSONNode worksheets) {
		clearCircles();

		if (worksheets == null)
			return;

		for (int i = 0; i < worksheets.Count; i++) {
			JSONNode ws = worksheets[i];

			int difficulty = -1;
			int.TryParse((string)ws["difficulty"], out difficulty);
			if (difficulty != appConstants.WORKSHEET_DIFF_GEOCACHING)
				continue;

			MapMarker marker = new MapMarker(
				(string)ws["color"],
				(string)ws["id_worksheet"],
				(string)ws["average_rating"],
				(string)ws["worksheet_activated"],
				(string)ws["worksheet_description"],
				new MapLocation((string)ws["latitude"], (string)ws["longitude"]),
				(string)ws["radius"]);

			addCircle(marker);
		}
	}

	public virtual GeoCircle addCircle (MapMarker marker) {
		GameObject go = (GameObject)Instantiate(geoCirclePrefab);
		go.transform.SetParent(map.scrollView.content, false);
		// below the person and the map's other marks
		go.transform.SetAsFirstSibling();
		go.name = marker.label;
		go.SetActive(true);

		GeoCircle circle = go.GetComponent<GeoCircle>();
		circle.setParentMap(map);
		circle.setMarker(marker);
		circle.updatePositionOnView();
		circle.updateMarkerScale(1f / map.scrollView.content.localScale.x);

		circles.Add(circle);
		return circle;
	}

	public virtual void clearCircles () {
		foreach (GeoCircle circle in circles)
			Destroy(circle.gameObject);
		circles.Clear();
	}


	// GeoPerson: the person walked into the worksheet's circle
	public virtual IEnumerator upload_isActivatedWS (int idWorksheet, int idUser) {
		return upload("upload_isActivatedWS", URL_main_address + "upload_worksheet_activated?id_worksheet=" + idWorksheet + "&id_user=" + idUser);
	}

	// CalibrarRadius: the radius chosen for the person
	public virtual IEnumerator upload_radius (string radius) {
		return upload("upload_radius", URL_main_address + "upload_radius?id_user=" + filtrosScript.getIdUser() + "&radius=" + WWW.EscapeURL(radius));
	}

	// a GET whose reply is only logged
	private IEnumerator upload (string what, string url) {
		print(what + ":" + url);
		WWW w = new WWW(url);
		yield return w;
		if (w.error != null)
			print(what + " erro:" + w.error);
		else
			print(what + " reply:" + w.text);
		w.Dispose();
	}

	// UI: back to the worksheet screen
	public virtual void onClick_btnBack () {
		SceneManager.LoadScene("choose_worksheet");
	}
}
