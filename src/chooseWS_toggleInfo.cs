/*
 * Hover toggle: while the pointer is over this element, the second child of prefab_worksheet_lvl
 * is shown, but only while its third child is active in the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class chooseWS_toggleInfo : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler{

	public GameObject prefab_worksheet_lvl;
	public Button btnOldMsgs;

	public void OnPointerEnter (PointerEventData eventData)
	{
		// prefab_worksheet_lvl must have at least three children.
		if (prefab_worksheet_lvl.transform.GetChild (2).gameObject.activeInHierarchy)
			prefab_worksheet_lvl.transform.GetChild (1).gameObject.SetActive (true);
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		// This uses the same guard as OnPointerEnter, so if the third child becomes inactive
		// during a hover, the second child keeps its current state.
		if (prefab_worksheet_lvl.transform.GetChild (2).gameObject.activeInHierarchy)
			prefab_worksheet_lvl.transform.GetChild (1).gameObject.SetActive (false);
	}
	
}
