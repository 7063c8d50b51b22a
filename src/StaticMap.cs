/*
 * Shows one Google Static Maps image inside a ScrollRect and turns panning and zooming into new
 * image requests. Awake finds or adds the ScrollRect, ZoomView, RawImage, camera, EventTrigger and
 * Button, and wires their events to onDrag, onStartDrag/onEndDrag, onZoom and on_ClickMap. When a
 * drag passes the content edge by more than a margin, or ZoomView's scale reaches a limit,
 * centerLocation and/or zoom are recomputed and RefreshImage starts. RefreshImage downloads
 * getURL(), recenters and rescales through resetCenterUpdateContent, and fires the receive
 * callback. Conversions between content-local pixels and latitude/longitude depend on the current
 * centerLocation, zoom and content rect, with Mercator for latitude.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[System.Serializable]
public class StaticMap : MonoBehaviour
{
private string GoogleURL = "https://maps.googleapis.com/maps/api/staticmap";
 
public GameObject timeoutPanel;
public Camera currCamera;
[System.NonSerialized]
public RawImage rawImage;
[System.NonSerialized]
public ScrollRect scrollView;
[System.NonSerialized]
public ZoomView zoomView;
[System.NonSerialized]
public bool isUpdateRawImageOnRefresh = true; //used to update our image only on the original view.
 
[System.Serializable]
public class MapBounds{
   public MapLocation center;
   public int zoom;
   public MapBounds(MapLocation ct,int z){center=new MapLocation(ct);zoom=z;}
   
   /// <summary>
   /// Samples the map's content rect at its four quarter points and converts each to a location
   /// with LocationAtXY. The order is (0.25,0.25), (0.25,0.75), (0.75,0.25), (0.75,0.75). At zoom
   /// 20 the list stays empty, matching the top zoom that setZoom allows.
   /// </summary>
   public virtual List<MapBounds> getChildren(StaticMap map){
      //final mapbounds to render at a higher zoom
      //Meant to be passed to children
      var lis =  new List<MapBounds>();
      if(zoom==20)
         return lis;
      var childZoom=zoom+1;
            Vector2 p1;
// For a 640x640 rect centered on its pivot, (0.25,0.25) maps to (-160,-160), halfway from the
// center to the lower-left corner.
p1=Rect.NormalizedToPoint((map.scrollView.content.transform as RectTransform).rect,new Vector2(0.25f,0.25f));
MonoBehaviour.print("p1:"+p1);
            lis.Add(new MapBounds(new MapLocation(map.LocationAtXY(p1)),childZoom));
            p1=Rect.NormalizedToPoint((map.scrollView.content.transform as RectTransform).rect,new Vector2(0.25f,0.75f));
MonoBehaviour.print("p2:"+p1);
            lis.Add(new MapBounds(new MapLocation(map.LocationAtXY(p1)),childZoom));
            p1=Rect.NormalizedToPoint((map.scrollView.content.transform as RectTransform).rect,new Vector2(0.75f,0.25f));
MonoBehaviour.print("p3:"+p1);
            lis.Add(new MapBounds(new MapLocation(map.LocationAtXY(p1)),childZoom));
            p1=Rect.NormalizedToPoint((map.scrollView.content.transform as RectTransform).rect,new Vector2(0.75f,0.75f));
MonoBehaviour.print("p4:"+p1);
            lis.Add(new MapBounds(new MapLocation(map.LocationAtXY(p1)),childZoom));
            return lis;
   }
}
[NonSerialized]
public static int GoogleSizeConst = 256;
 
[NonSerialized]
public MapLocation centerLocation = new MapLocation();
[NonSerialized]
public int zoom = 5;
[NonSerialized]
public Vector2 tileSize = new Vector2 (640, 640);
[NonSerialized]
public static double PIOVER180=Math.PI/180;
[NonSerialized]
public bool isFirstLoad = true;
public float OutOfBoundsMargin = 0.1f; //Dist from edge of one map to the edge of another
public float alphaOnLoad=0.3f;
[NonSerialized]
public static double EPERIMETER=40.007501668557849E6;
 
private Action<bool> onReceiveImage_CB;
public virtual void setOnReceiveImage_CallBack(Action<bool> func){
   onReceiveImage_CB=func;
}
private Action<MapLocation> onClick_CB;
public virtual void setOnClick_CallBack(Action<MapLocation> func){
   onClick_CB=func;
}
 
private Action<MapLocation,int> onOutOfBounds_CB;
public virtual void setOnOutOfBounds_CallBack(Action<MapLocation,int> func){
   onOutOfBounds_CB=func;
}
public virtual void Awake()
{
   // The ScrollRect is looked up on this object first, then in its children; if none is found,
   // Awake returns and nothing else is hooked up.
   if (!scrollView) scrollView = GetComponent<ScrollRect>();
   if (!scrollView) //If we're attached to the GameObject, go down...Rect.LocalPointInRectangle
      scrollView = GetComponentInChildren<ScrollRect>();
   if (!scrollView) return;
   if (!zoomView) zoomView = GetComponent<ZoomView>();
 
   if (!zoomView) zoomView = GetComponentInChildren<ZoomView>();
   // The minimum is the reciprocal, 1/1.75 ≈ 0.571, so zooming in and out switch map levels at
   // symmetric scale ratios.
   zoomView.maxScale=1.75f;
   zoomView.minScale=1/zoomView.maxScale;
   zoomView.zoomFactor=0.1f;
   zoomView.setOnZoom_CallBack(this.onZoom);
   //we're expecting some components so lets do some autodetection
   if (!rawImage)
   rawImage = scrollView.content.GetComponent<RawImage>();
   if(!currCamera)
      currCamera = GameObject.Find("/Main Camera").GetComponent<Camera>();
   //sets up the fact that we PAN
   scrollView.onValueChanged.AddListener(onDrag);
   // Drag start and end come from an EventTrigger, because onValueChanged reports only positions.
   var eventTrigger = scrollView.GetComponent<EventTrigger>();
   if (eventTrigger == null)
      eventTrigger = scrollView.gameObject.AddComponent<EventTrigger>();
   var entry_OnStartDrag = new EventTrigger.Entry();
   entry_OnStartDrag.eventID = EventTriggerType.BeginDrag;
   entry_OnStartDrag.callback.AddListener(data => onStartDrag());
   eventTrigger.triggers.Add(entry_OnStartDrag);
   var entry_OnEndDrag = new EventTrigger.Entry();
   entry_OnEndDrag.eventID = EventTriggerType.EndDrag;
   entry_OnEndDrag.callback.AddListener(onEndDrag);
   eventTrigger.triggers.Add(entry_OnEndDrag);
   
   // A Button on the content routes taps to on_ClickMap; its transition is set to None so the map
   // does not tint.
   var myButt = scrollView.content.GetComponent<Button>();
   if(myButt==null){
      myButt = scrollView.content.gameObject.AddComponent<Button>();
      myButt.transition=Selectable.Transition.None;
   }
   myButt.onClick.AddListener(on_ClickMap);
   if (timeoutPanel != null)
      timeoutPanel.SetActive(false);
}
 
 
public virtual void Start ()
{
   if(isUpdateRawImageOnRefresh)
      StartCoroutine(RefreshImage());
}
 
/// <summary>
/// Accumulates the shift applied at each out-of-bounds recenter so that the ongoing drag continues
/// from the new content position.
/// </summary>
private Vector2 dragOffset = Vector2.zero; //For precise drags
private bool skipOffset=false;
private bool isDragging=false;
public virtual void onStartDrag()
{
   isDragging = true;
}
 
public virtual void onDrag(Vector2 pos)
{
   //skip because we set scroll value below, dont skip because user set it
   if (skipOffset)
   {
      skipOffset = false;
      return;
   }
   var scale = scrollView.content.localScale.x;
   // With a margin of 0.1 at scale 1, offset is 0.05; a combined x below -0.05 shifts dragOffset.x
   // by +0.55 and triggers a refresh. Because of the else-if chain, only one axis is handled per
   // call.
   var offset = OutOfBoundsMargin/(scale*2);
   if(pos.x+dragOffset.x < 0-offset){
     
      dragOffset.Set(dragOffset.x+offset+0.5f,dragOffset.y);
      sendOOBSignal();
   }
   else if(pos.x+dragOffset.x > 1+offset){
      dragOffset.Set(dragOffset.x-offset-0.5f,dragOffset.y);
      sendOOBSignal();
   }
   else if(pos.y+dragOffset.y < 0-offset){
      dragOffset.Set(dragOffset.x,dragOffset.y+offset+0.5f);
      sendOOBSignal();
   }
   else if(pos.y+dragOffset.y > 1+offset){
      dragOffset.Set(dragOffset.x,dragOffset.y-offset-0.5f);
      sendOOBSignal();
   }
   else
      scrollView.normalizedPosition = new Vector2(pos.x+dragOffset.x, pos.y+dragOffset.y);
}
//Function that gets called when we see out of bounds
public virtual void sendOOBSignal ()
{
   // Scrolling stays frozen until onEndDrag, and zoom stays disabled until
   // resetCenterUpdateContent re-enables it.
   if(isDragging)
   {
      scrollView.horizontal = false;
      scrollView.vertical = false;
}
   zoomView.isEnabled = false;
   //place in view bounds for center;
   Vector2 screenLoc = scrollView.transform.TransformPoint(Vector2.zero);
   Vector2 localPos = scrollView.content.InverseTransformPoint(screenLoc);
   centerLocation.Set(LocationAtXY(localPos));
   
   StartCoroutine(RefreshImage());
   // The callback fires immediately with the new center, before the new image has arrived.
   if(onOutOfBounds_CB!=null)
      onOutOfBounds_CB(centerLocation,zoom);
}
public virtual void onEndDrag(BaseEventData @event)
{
   isDragging = false;
   dragOffset = Vector2.zero;
   scrollView.horizontal = true;
   scrollView.vertical = true;
}
 
//Events
public virtual void onZoom(float currScrollZoom)
{
   // The inverse of the content scale is broadcast so markers can counter-scale; for example, a
   // scale of 1.25 sends 0.8.
   var newScale =1/scrollView.content.localScale.x;
   BroadcastMessage("updateMarkerScale",newScale,SendMessageOptions.DontRequireReceiver);
   if(currScrollZoom>=zoomView.maxScale)
      setZoom(zoom+1);
   if(currScrollZoom<=zoomView.minScale)
      setZoom(zoom-1);
}
public virtual void setZoom(int z){
   // Only map zooms 1 through 20 are accepted; other values are ignored silently.
   if(z>=21 || z<=0) return;
   zoomView.isEnabled = false;
   centerLocation.Set(getViewCenter());
   zoom = z;
   StartCoroutine(RefreshImage());
   if(onOutOfBounds_CB!=null)
      onOutOfBounds_CB(centerLocation,zoom);
}
 
 
public virtual void on_ClickMap()
{
      Vector2 localPosM;
 
   // Converts the mouse position into content-local coordinates through currCamera, matching the
   // space that LocationAtXY expects.
   RectTransformUtility.ScreenPointToLocalPointInRectangle(scrollView.content, Input.mousePosition, currCamera, out localPosM); 
   print("localPosM:"+localPosM+"onClick:"+LocationAtXY(localPosM).dbgPrint());
if(onClick_CB!=null)
   onClick_CB(LocationAtXY(localPosM));
}
 
//We define our URL here
public virtual string getURL()
{
   //AHA a way to make a url string
   string query = "?";
   query += "center=" + WWW.EscapeURL(centerLocation.ToString());
   query += "&zoom=" + zoom;
   query += "&size=" + String.Format("{0}x{1}", tileSize.x, tileSize.y);
   // scale=2 requests double-resolution pixels for the same map area.
   query += "&scale=" + 2;
   var temp = GoogleURL+query;
   print("url Len:"+temp.Length+" "+"Query:"+query);
   return temp;
}
public virtual void onClick_Retry ()
{
   timeoutPanel.SetActive(false);
   StartCoroutine(RefreshImage());
}
 
public virtual IEnumerator RefreshImage()
{
   //we'll attempt to download from URL
   if (rawImage != null){
      var tempColor = rawImage.color;
      // The image is dimmed while loading; resetCenterUpdateContent restores full white.
      tempColor.a = alphaOnLoad;
      rawImage.color=tempColor;
   }
   var req = new WWW(getURL());
   yield return req;
   if (req.error != null)
   {
      Debug.Log(req.error);
      //Show connection not found Popup
      if (timeoutPanel != null)
         timeoutPanel.SetActive(true);
      req.Dispose();
      yield break;
   }
   resetCenterUpdateContent(req.texture);
   req.Dispose();
   //otherwise we've succesfully loaded; send the call back.
   if(onReceiveImage_CB!=null)
      onReceiveImage_CB(isFirstLoad);
   isFirstLoad = false;
}
 
public virtual void resetCenterUpdateContent(Texture2D mapTex)
{
   // skipOffset makes onDrag ignore the value change caused by recentering.
   skipOffset = true;
   scrollView.normalizedPosition = new Vector2(0.5f,0.5f);
   skipOffset = true;
   if (scrollView.content.localScale.x >= zoomView.maxScale && zoom < 20){
      // Compensates for the new map zoom. With max 1.75, factor 0.1 and scale 1.75, the step is
      // -5, so the scale becomes 1.75*(1+0.1*-5) = 0.875.
      zoomView.zoomImage(Vector2.zero, -zoomView.maxScale/2 / zoomView.zoomFactor / scrollView.content.localScale.x); // zoomImage scales by scale*(1+factor*step)
   }
   if (scrollView.content.localScale.x <= zoomView.minScale && zoom > 1)
   {
      // From the minimum 0.571, the step is 10, so the scale becomes 0.571*(1+0.1*10) ≈ 1.143.
      zoomView.zoomImage(Vector2.zero, zoomView.minScale / zoomView.zoomFactor / scrollView.content.localScale.x);
 
   }
   
   if (rawImage != null){
      rawImage.color=Color.white;
      rawImage.texture = mapTex;
   }
   //Resume zoom now that we've regenerated.
   zoomView.isEnabled = true;
   
   // Markers reposition against the new centerLocation once the image is in place.
   BroadcastMessage("updatePositionOnView",SendMessageOptions.DontRequireReceiver);
}
 
//Map Projection Functions
//Match how much a world map takes up, the perimter 
 
//how to convert meters per pixel to latitude or longitude
public virtual double TileLenX(){ return (EPERIMETER/((double)(1 << zoom)))*tileSize.x/GoogleSizeConst;}
public virtual double TileLenY(){ return (EPERIMETER/((double)(1 << zoom)))*tileSize.y/GoogleSizeConst;}
 
 //Sometimes X =0 ,sometimes starts with Y, whatever
//Convert a Vector2 (x of scaledView(longitude),y of scaled view(latitude) (projection of the lat/lon)
//  into a Longitude and latitude
public virtual MapLocation getViewCenter(){
   Vector2 screenLoc = scrollView.transform.TransformPoint(Vector2.zero);
   //highcenter is 0,+1 latitude, lowcenter is 0,-1 latitude.
   //View 0,0 : 0/0/6 in Zoom 6
   Vector2 localPos = scrollView.content.InverseTransformPoint(screenLoc);
   return LocationAtXY(localPos);
}
 
/// <summary>
/// x maps linearly to longitude and y through the Mercator transform, both relative to
/// centerLocation at local (0,0).
/// </summary>
public virtual MapLocation LocationAtXY(Vector2 localPos)
{
   return new MapLocation(ViewYToLat(localPos.y),
            ViewXToLon(localPos.x));
}
 
//Convert Map Location into a vector in view space
public virtual Vector2 XYAtLocation(MapLocation loc)
{
   return new Vector2((float)LonToViewX(loc.longitude),
                           (float)LatToViewY(loc.latitude));
}
 
public virtual double LonToViewX(double lon) {
    // The content's full width spans the longitude that MapLocation.XToLon gives for TileLenX().
    return (lon-centerLocation.longitude)*scrollView.content.rect.width/MapLocation.XToLon(TileLenX());
}
public virtual double ViewXToLon(double x){
      return centerLocation.longitude +x/(scrollView.content.rect.width/MapLocation.XToLon(TileLenX()));
}
//This follows from how mercator projection works
public virtual double LatToViewY(double lat){
// Pixels per unit of projected y: the content height over the image's latitude span converted to
// radians.
double radPerY= (scrollView.content.rect.height/(MapLocation.YToLat(TileLenY())*PIOVER180));
   return(radPerY*(LatToProjY(lat)-LatToProjY(centerLocation.latitude)));
}
public virtual double ViewYToLat(double y){
   double radPerY= (scrollView.content.rect.height/(MapLocation.YToLat(TileLenY())*PIOVER180));
   return(ProjYToLat((y/radPerY)+LatToProjY(centerLocation.latitude)));
}
//Transform that Y Value from Projection to location
public virtual double LatToProjY(double lat) {
    // Mercator y = 0.5*ln((1+sin φ)/(1-sin φ)); the equator maps to 0.
    var sinLat = Math.Sin(lat*PIOVER180);
    return 0.5*Math.Log((1+sinLat)/(1-sinLat));
}
 
public virtual double ProjYToLat (double y) {
    // Inverse Mercator, 2*atan(e^y) - π/2, converted to degrees; y = 0 gives latitude 0.
    return(2*Math.Atan(Math.Exp(y))-(Math.PI/2))*180/Math.PI;
}
}
