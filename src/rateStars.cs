/*
 * Highlights stars in a rating row. Hovering paints this star and every earlier sibling yellow in
 * backgroundStars, clicking sets the static rateWorksheet.isRated flag, and leaving resets the
 * stars to white only when no click set it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class rateStars : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
	public GameObject backgroundStars;

	private rateWorksheet datascript;

	public virtual void Awake()
	{
		datascript = GetComponent<rateWorksheet>();
	}

	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		rateWorksheet.isRated = false;
		setStarsColorWhite();
		int siblingIndex = transform.GetSiblingIndex();
		// The sibling index is used as the child index in backgroundStars, so index 2 colours
		// children 2, 1 and 0.
		for (int i = siblingIndex; i >= 0; i--)
		{
			backgroundStars.transform.GetChild(i).gameObject.GetComponent<RawImage>().color = Color.yellow;
		}
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if (!rateWorksheet.isRated)
		{
			setStarsColorWhite();
		}
	}

	public virtual void OnPointerDown(PointerEventData data)
	{
		rateWorksheet.isRated = true;
	}

	public virtual void setStarsColorWhite()
	{
		// backgroundStars needs at least five children.
		for (int i = 4; i >= 0; i--)
		{
			backgroundStars.transform.GetChild(i).gameObject.GetComponent<RawImage>().color = Color.white;
		}
	}

	public virtual void Main()
	{
	}
}
