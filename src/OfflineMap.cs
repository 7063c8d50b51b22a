/*
 * Saves the map view that targetMap currently shows into a folder under the app's persistent data
 * path, and drives a panel and progress UI while doing so. onClick_Save starts the saveMap
 * coroutine. It wipes and recreates the cache folder, clears the PlayerPrefs descriptor key,
 * clones targetMap, downloads one image for the visible center and zoom, writes it as a PNG
 * through writeFile, and then derives four child bounds one zoom level deeper. isSaveCanceled, set
 * by onClick_Cancel, is checked only once the download has finished. readFile builds its path the
 * same way writeFile does.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
 
[System.Serializable]
public class OfflineMap : MonoBehaviour{
 
/// <summary>
/// Both names start with a slash because they are appended directly to
/// Application.persistentDataPath and to each other, giving ".../MapCache/map".
/// </summary>
private string mapFolder="/MapCache";
private string baseMapName="/map";
[System.NonSerialized]
public bool isPresent=false;
 
[System.NonSerialized]
public bool isSaveCanceled=false;
public StaticMap targetMap;
 
public Dropdown extraZoomDepth;
public GameObject blockerPanel;
public GameObject saveMapPanel;
public progress_Indicator progressScript;
 
public virtual void  Awake (){
   // The flag reflects the key only as it stood at Awake; saveMap deletes the key but does not
   // update this field.
   isPresent=PlayerPrefs.HasKey("OfflineMap_Descriptor");
}
 
public virtual void  Start (){
   blockerPanel.SetActive(false);
}
 
public virtual void  Update (){
}
 
public virtual void  onClick_openPanel (){
   openPanel();  
}
 
public virtual void  onClick_closePanel (){
   blockerPanel.SetActive(false);
}
 
public virtual void  onClick_Save (){
   isSaveCanceled=false;
   StartCoroutine(saveMap());
}
 
public virtual void  onClick_Cancel (){
   isSaveCanceled=true;
}
 
 
/// <summary>
/// Shows the save options, hides the progress indicator and raises the blocker that covers the rest
/// of the UI.
/// </summary>
public virtual void  openPanel (){
      saveMapPanel.SetActive(true);
      progressScript.gameObject.SetActive(false);
      blockerPanel.SetActive(true);
}
 
public virtual void  closePanel (){
    saveMapPanel.SetActive(true);
    progressScript.gameObject.SetActive(false);
    blockerPanel.SetActive(false);
}
 
 
public virtual IEnumerator  saveMap (){
   var basePath= Application.persistentDataPath+mapFolder;
   saveMapPanel.SetActive(false);
   progressScript.gameObject.SetActive(true);
   progressScript.setProgress(0.01f);
 
   try
   {
      if(System.IO.Directory.Exists(basePath))
      {
         // The recursive delete removes every previously saved image before the new set is
         // written.
         System.IO.Directory.Delete(basePath,true);
         print("Deleted folder:"+basePath);
      }
      System.IO.Directory.CreateDirectory(basePath);
      print("Created folder:"+basePath);
      //Clear OfflineMap Keys
      PlayerPrefs.DeleteKey("OfflineMap_Descriptor");
   }
   catch(System.Exception e) {
      print("error on folder "+basePath+" "+e.ToString());
      // If the folder cannot be reset, the blocker is hidden and the coroutine ends before
      // anything is downloaded.
      blockerPanel.SetActive(false);
      yield break;
   }
 
 
   // The clone does the download, so targetMap's own centerLocation and zoom are not altered.
   var hiddenMapObj=Instantiate(targetMap);
 
   var hiddenMap=hiddenMapObj.GetComponent<StaticMap>();
   // Each extra zoom level splits every image into four, so a dropdown value of 2 gives 4^2 = 16.
   var totalImages = System.Math.Pow(4,extraZoomDepth.value);
print("totalImages:"+totalImages);
 
   // Uses the live view center rather than targetMap.centerLocation, so panning done since the
   // last refresh is included.
   hiddenMap.centerLocation.Set(targetMap.getViewCenter());
   hiddenMap.zoom = targetMap.zoom;
   var www = new WWW(hiddenMap.getURL());
   yield return www;//Wait until image has been downloaded
   var path0=mapFolder+baseMapName;
   // Short-circuit order matters: writeFile runs only if the save was not canceled and the
   // download reported no error.
   if(isSaveCanceled || www.error!=null || !writeFile(path0,www.bytes)){
      Destroy(hiddenMapObj.gameObject);
      closePanel();
      yield break;
   }
 
   //Create a descriptor of this Map view
   var mapState = new StaticMap.MapBounds(targetMap.getViewCenter(),targetMap.zoom);
 
   // getChildren reads the clone's scroll content rect and projection, so it must run before the
   // clone is destroyed; it yields four bounds at zoom+1, or none at zoom 20.
   var children = mapState.getChildren(hiddenMap);
   Destroy(hiddenMapObj.gameObject);

   print("chLen"+children.Count);

   if(children.Count>0)
      print( "ct:"+mapState.center+" p1:"+children[0].center);

   closePanel();
 
}
 
public virtual  bool  writeFile ( string subPath ,  byte  [] data   )
{
        // The ".png" extension is added here, so callers pass paths without it.
        var writePath = Application.persistentDataPath+subPath+".png";
        print("writePath:"+writePath);
             try {
               System.IO.File.WriteAllBytes(writePath,data);
               return true;         
             }
             catch(System.Exception e){
               // Write errors are logged and reported as false instead of propagating to saveMap.
               print("IO.WriteFailed:"+e);
               return false;
             }
}
 
public virtual  byte[] readFile ( string subPath  )
{
 
        var readPath = Application.persistentDataPath+subPath+".png";
        // Spaces become %20 only in the logged text; the read itself uses the raw path.
        print("readPath:"+readPath.Replace(" ","%20"));
        byte[] bytes=null;
         try {
            bytes=System.IO.File.ReadAllBytes(readPath);
         }
         catch(System.Exception e){
            print("IO.ReadFailed:"+e);
            // Any read failure yields null, so callers must check for it.
            return null;            
         }
         return bytes;
}
 
}
