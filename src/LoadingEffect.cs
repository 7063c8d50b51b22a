/*
 * Draws a spinning texture in the centre of the screen and enables the blocker whenever
 * numImagesLoading is positive or isLoading is set; otherwise it disables the blocker.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class LoadingEffect : MonoBehaviour
{
	public Texture loadingTexture;
	public float size = 70;
	public float rotSpeed = 300.0f;
	[System.NonSerialized]
	public int numImagesLoading;
	[System.NonSerialized]
	public bool isLoading;
	public GameObject blocker;
	private float rotAngle;

	public void OnGUI(){
		if( numImagesLoading > 0 || isLoading)
		{
			rotAngle += rotSpeed * Time.deltaTime;
			Vector2 pivot = new Vector2( Screen.width / 2, Screen.height / 2);
			// Only the remainder modulo 360 is used for the rotation, so rotAngle itself may keep
			// growing without bound.
			GUIUtility.RotateAroundPivot( rotAngle % 360, pivot);
			GUI.DrawTexture( new Rect( (Screen.width - size) / 2, (Screen.height - size) / 2, size, size), loadingTexture); 
			blocker.SetActive(true);
		}
		else
		{
			blocker.SetActive(false);
	
		}
	}
}
