/*
 * At start, activates the five hand zoom icons and hides the five magnifier counterparts, so only
 * the hand set is visible until other code switches them.
 */
using System;
using UnityEngine;

[Serializable]
public class ZoomIcons : MonoBehaviour
{
		public GameObject leftZoomHand;
		public GameObject rightZoomHand;
		public GameObject centerZoomHand;
		public GameObject bigZoomHand;
		public GameObject bigZoomHandLeft;

		public GameObject leftZoomLupa;
		public GameObject rightZoomLupa;
		public GameObject centerZoomLupa;
		public GameObject bigZoomLupa;
		public GameObject bigZoomLupaLeft;

		public virtual void Start(){

			leftZoomHand.SetActive(true);
			rightZoomHand.SetActive(true);
			centerZoomHand.SetActive(true);
			bigZoomHand.SetActive(true);
			bigZoomHandLeft.SetActive(true);

			leftZoomLupa.SetActive(false);
			rightZoomLupa.SetActive(false);
			centerZoomLupa.SetActive(false);
			bigZoomLupa.SetActive(false);
			bigZoomLupaLeft.SetActive(false);
		}


}
