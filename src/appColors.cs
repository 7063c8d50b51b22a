/*
 * Sets fixed colors on the two background images when the object wakes; Start and Update do
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class appColors : MonoBehaviour
{
		public RawImage background_bottom;
		public RawImage background_top;
		
		public virtual void Awake()
		{
			
			background_bottom.gameObject.GetComponent<RawImage>().color = new Color(0.227f, 0.647f, 0.862f);
			background_top.gameObject.GetComponent<RawImage>().color = new Color(0.023f, 0.478f, 0.705f);
			
		}
		
		public virtual void Start()
		{
			
		}
		
		public virtual void Update()
		{
			
		}
		




}
