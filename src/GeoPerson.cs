/*
 * Draws the user's position and detection circle on the map and reacts when the circle's trigger
 * collider meets a marker circle. setController, setParentMap and setIdUser are needed before use.
 * geoRadius, in meters, is set from outside and applied on the next updatePositionOnView.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

[System.Serializable]
public class GeoPerson : MonoBehaviour{

	public Image personImage;
	public Image personCircle;
	private CircleCollider2D personCollider;
	[System.NonSerialized] public int geoRadius = 10;
	private int idUser;

    private static_maps_control parentController;
    private StaticMap parentMap;
	private MapLocation loc = new MapLocation();
	
	public virtual void Awake(){
		personCollider = gameObject.GetComponent<CircleCollider2D>();
	}
	// Use this for initialization
	public virtual void Start () {
	
	}

	public virtual void setController(static_maps_control c){
		parentController = c;
	}
	
	public virtual void setParentMap(StaticMap m) { this.parentMap = m; }

	public virtual void setIdUser(int id){
		this.idUser = id;
	}
	
    public virtual MapLocation getLocation() { return loc; }

    public virtual void updatePositionOnView()
    {
        if (parentMap == null) return;
        print("personLoc:" + this.loc);
        gameObject.transform.localPosition = parentMap.XYAtLocation(loc);
        // The collider radius is in view units: own view X is converted to longitude, then to
        // projected meters, plus geoRadius, then back to longitude and view X, minus own X. The
        // circle image gets twice that value as its size.
        personCollider.radius = (float)(parentMap.LonToViewX(MapLocation.XToLon(MapLocation.LonToX(parentMap.ViewXToLon(gameObject.transform.localPosition.x)) + geoRadius)) - gameObject.transform.localPosition.x);

        float diametro = 2.0f * personCollider.radius;
        (personCircle.gameObject.transform as RectTransform).sizeDelta = new Vector2(diametro, diametro);
    }

    public virtual void updateMarkerScale(float invScale)
    {
        personImage.transform.localScale = new Vector3(invScale, invScale, 1);
    }

    public virtual void OnTriggerEnter2D(Collider2D circle){
		// The other collider is expected to carry a GeoCircle whose marker is set.
		MapMarker mark = circle.GetComponent<GeoCircle>().getMarker();
		print("colidedWithMarker:" + mark.label);
		
		// Only contact with a marker not yet activated counts: the marker is flagged locally,
		// reported with the user id, and the questions scene is loaded with its worksheet id.
		if(!mark.worksheet_activated){
			mark.worksheet_activated = true;
			StartCoroutine(this.parentController.upload_isActivatedWS(mark.idWorkSheet, idUser)); 
			PlayerPrefs.SetString("current_id_worksheet", "" + mark.idWorkSheet);
			SceneManager.LoadScene("play_questions", LoadSceneMode.Single);
            play_questions.resetScene();
        }
	}
}
