/*
 * Holds the label and button of one address result; GotoAddress fills both.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Destino : MonoBehaviour{
	
	public Text label;
	public Button button;
	
	public virtual void Start () {
		
	}
	
	public virtual void Update () {
		
	}
}
