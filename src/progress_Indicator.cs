/*
 * Shows a progress panel. openPanel sets an optional title, resets progress to zero and activates
 * the object, setProgress moves the scrollbar and percent label, and closePanel hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class progress_Indicator : MonoBehaviour
{
	public Text title;

	public Text percento;

	public Scrollbar barra;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void openPanel()
	{
		openPanel(string.Empty);
	}

	public virtual void openPanel(string name)
	{
		setTitle(name);
		setProgress(0);
		gameObject.SetActive(true);
	}

	public virtual void closePanel()
	{
		gameObject.SetActive(false);
	}

	public virtual void setTitle(string name)
	{
		// An empty name keeps the previous title.
		if (!string.IsNullOrEmpty(name))
		{
			title.text = name;
		}
	}

	public virtual void setProgress(float val)
	{
		barra.size = val;
		// val is a 0–1 fraction, so 0.5 shows 50%.
		percento.text = UnityBuiltins.parseInt(val * 100) + "%";
	}

	public virtual void Main()
	{
	}
}
