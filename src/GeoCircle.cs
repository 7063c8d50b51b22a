/*
 * Shows one map marker as a circle with an icon, and its worksheet card with rating stars.
 * setMarker and setParentMap must run before updatePositionOnView, which places the circle and
 * sizes it from the marker's radius in meters. A pointer press fetches the worksheet ratings,
 * fills the card and raises the circle above its siblings behind a blocker. onClick_blocker hides
 * the card again. Once the worksheet is activated, the circle's collider is switched off and the
 * label turns into a green button that opens the questions scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[System.Serializable]
public class GeoCircle : MonoBehaviour, IPointerDownHandler {

    public Image circleImage;
    private CircleCollider2D circleCollider;
    public Image markerImage;
    public GameObject fichaLabel;
    public GameObject rateStars;
    public GameObject userComment;
    public Button btn_openQuestions;
    public GameObject blocker;

    private GeoCircleResize resizeScript;
    private Text fichaText;
    private StaticMap parentMap;
    private MapMarker marker;
    private WorksheetRate wsRate;
    private int estrela_actual;

    public virtual void Awake()
    {
        this.wsRate = this.GetComponent<WorksheetRate>();
        this.fichaText = fichaLabel.GetComponentInChildren<Text>();
        this.circleCollider = gameObject.GetComponent<CircleCollider2D>();

        this.blocker.SetActive(false);

    }
	// Use this for initialization
    public virtual void Start () {
	
	}
	
	// Update is called once per frame
    public virtual void Update () {	
	}



    public virtual void OnPointerDown(PointerEventData @event)
    {
        // Old comments are removed before this worksheet's ratings are downloaded. marker is read
        // here, so setMarker must already have run.
        this.wsRate.destroyComments();
        StartCoroutine(this.wsRate.worksheetRate_download(this.marker.idWorkSheet));
        this.fichaText.text = this.marker.label;

        this.setRateStars();

        // The card, stars and comment box appear only for a marker with a label, and the questions
        // button only when its worksheet is activated.
        if (this.fichaText != null && this.fichaText.text != string.Empty)
        {
            this.fichaLabel.SetActive(true);
            this.rateStars.SetActive(true);
            userComment.SetActive(true);
            this.btn_openQuestions.gameObject.SetActive(this.marker.worksheet_activated);
        }

        // The blocker is shown and the circle moved to the last sibling so it draws above the
        // other circles; onClick_blocker undoes both.
        this.blocker.SetActive(true);
        this.transform.SetAsLastSibling();
    }

    public virtual void onClick_blocker(){
        this.fichaLabel.SetActive(false);
        this.rateStars.SetActive(false);
        this.userComment.SetActive(false);

        this.blocker.SetActive(false);
        this.transform.SetAsFirstSibling();
    }

    public virtual void setRateStars()
    {
        // Each star slider holds 0..20, so the rating is scaled by 20. An average of 3.5 gives 70:
        // stars 0, 1 and 2 are set to 20 and star 3 to 10. A value landing exactly on 20 takes the
        // else branch and ends the loop.
        int rate = 20;
        this.estrela_actual = 0;

        this.clearStars();
        int marker_stars = (int) (this.marker.average_rating*rate);
        for(int i = marker_stars; i > 0; i -= 20){
            if(i > 20){
                this.rateStars.transform.GetChild(0).GetChild(estrela_actual).gameObject.GetComponent<Slider>().value = 20;
                estrela_actual += 1;
            } else {
                this.rateStars.transform.GetChild(0).GetChild(estrela_actual).gameObject.GetComponent<Slider>().value = i;
                marker_stars -= 20;
            }
        }
    }

    public virtual void clearStars(){
        // Resets the five sliders under the first child of rateStars, indices 4 down to 0.
        for(int i = 4; i >= 0; i--){
            this.rateStars.transform.GetChild(0).GetChild(i).gameObject.GetComponent<Slider>().value = 0;
        }
    }

    public virtual void allowResize()
    {
        // Reuses a GeoCircleResize on the circle image or adds one, then leaves it disabled.
        if (resizeScript == null) resizeScript = circleImage.GetComponent<GeoCircleResize>();
        if (resizeScript == null) resizeScript = circleImage.gameObject.AddComponent<GeoCircleResize>();
        resizeScript.activate(false);
    }

    public virtual void setParentMap(StaticMap m) { parentMap = m; }

    public virtual void setMarker(MapMarker m)
    {
        marker = m;
        circleImage.color = m.color;
        // Adding 1 to alpha makes the icon opaque while the circle keeps the marker's translucent
        // color.
        markerImage.color = m.color + new Color(0, 0, 0, 1);
        this.updateColider();
    }
    public virtual MapMarker getMarker() { return marker; }

    public virtual void updatePositionOnView()
    {
        if (parentMap == null) return;
        gameObject.transform.localPosition = parentMap.XYAtLocation(marker.location);

        // The marker radius in meters is added to the center's projected X and turned back into
        // longitude, which gives the circle's east edge. Twice that edge's view distance from the
        // center is the diameter; a 1000 m radius puts the edge about 0.009 degrees east.
        double lonW = MapLocation.XToLon(MapLocation.LonToX(marker.location.longitude) + marker.radius);
        double vx = 2.0f * (parentMap.LonToViewX(lonW) - gameObject.transform.localPosition.x);

        (circleImage.gameObject.transform as RectTransform).sizeDelta = new Vector2((float)vx, (float)vx);

        if (circleCollider != null) circleCollider.radius = (float)(vx / 2.0f);

        this.updateColider();
    }

    public virtual void updateColider()
    {
        // After activation the collider is disabled so GeoPerson's trigger no longer fires for
        // this circle. Nothing is reversed for a marker that is not activated.
        if (this.marker.worksheet_activated){
            if (circleCollider != null) circleCollider.enabled = false;
            fichaLabel.GetComponentInChildren<Button>().enabled = true;
            fichaLabel.GetComponent<Image>().color = Color.green;
        }
    }

    public virtual void updateMarkerScale(float invScale)
    {
        // Marker, label and blocker get the given scale; the circle image is left to follow the
        // map.
        markerImage.transform.localScale = new Vector3(invScale, invScale, 1);
        fichaLabel.transform.localScale = new Vector3(invScale, invScale, 1);
        blocker.transform.localScale = new Vector3(invScale, invScale, 1);
    }
    
    public virtual void showHideCircle(bool flag) { circleImage.gameObject.SetActive(flag); }
    public virtual void showHideMarker(bool flag) { markerImage.gameObject.SetActive(flag); }

    public virtual void onClick_openQuestions()
    {
        this.loadScene_with_worksheet(this.marker.idWorkSheet);
    }

    public virtual void loadScene_with_worksheet(int idWSheet)
    {
        // The worksheet id reaches the next scene through PlayerPrefs as text, so it is written
        // before the load.
        PlayerPrefs.SetString("current_id_worksheet", "" + idWSheet);
        SceneManager.LoadScene("play_questions");
        play_questions.resetScene();
    }
}
