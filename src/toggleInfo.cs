/*
 * Runs a help overlay. At start it hides the blocker and help panels. It then shows each help icon
 * and label pair only when TeacherData reports that feature as used. The trigger button shows both
 * panels and the blocker button hides them again.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class toggleInfo : MonoBehaviour
{
	public GameObject panel_blocker;
	public GameObject panel_ajuda;
	public Image iconExamsAjuda;
	public Text lblExamsAjuda;
	public GameObject iconGeoCacheAjuda;
	public Text lblGeoCacheAjuda;
	public GameObject iconRepeatAjuda;
	public Text lblRepeatAjuda;
	private TeacherData teacherData;
	
	public virtual void Awake()
	{
		teacherData = GetComponent<TeacherData>();
		// If TeacherData is missing, it is added here so that Start can always call getText.
		if (teacherData == null)
		{
			teacherData = gameObject.AddComponent<TeacherData>();
		}
	}
	
	public virtual void Start()
	{
		// This reuses the blocker handler so the overlay starts hidden.
		OnClick_btn_blocker();
		// bool.Parse accepts only "true" or "false" (case-insensitive, surrounding whitespace
		// ignored). Any other text throws, and Start stops before the remaining toggles.
		bool examsUsed = bool.Parse(teacherData.getText("exams"));
		// Each element is checked separately, so a scene can leave any icon or label unassigned.
		if (iconExamsAjuda != null)
		{
			iconExamsAjuda.gameObject.SetActive(examsUsed);
		}
		if (lblExamsAjuda != null)
		{
			lblExamsAjuda.gameObject.SetActive(examsUsed);
		}
		bool geocachingUsed = bool.Parse(teacherData.getText("geocaching"));
		if (iconGeoCacheAjuda != null)
		{
			iconGeoCacheAjuda.gameObject.SetActive(geocachingUsed);
		}
		if (lblGeoCacheAjuda != null)
		{
			lblGeoCacheAjuda.gameObject.SetActive(geocachingUsed);
		}
		bool repeatWorksheetUsed = bool.Parse(teacherData.getText("revision_worksheet"));
		if (iconRepeatAjuda != null)
		{
			iconRepeatAjuda.gameObject.SetActive(repeatWorksheetUsed);
		}
		if (lblRepeatAjuda != null)
		{
			lblRepeatAjuda.gameObject.SetActive(repeatWorksheetUsed);
		}
	}
	
	public virtual void OnClick_btn_blocker()
	{
		panel_blocker.SetActive(false);
		panel_ajuda.SetActive(false);
	}
	
	public virtual void OnClick_btn_trigger()
	{
		panel_blocker.gameObject.SetActive(true);
		panel_ajuda.gameObject.SetActive(true);
	}
	
	public virtual void Main()
	{
	}
	
}
