/*
 * Shows one JSON item as a labelled toggle in an EnhancedScroller list. SetData stores the item
 * and the click callback, and onClick_Cell hands the item back.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using SimpleJSON;

public delegate void cbClick(JSONNode item);

[System.Serializable]
public class ScrollerCell : EnhancedScrollerCellView
{
	public Text label;
	public Toggle isChecked;
	public cbClick clickCB;

	[System.NonSerialized]
	public JSONNode data;//item data (NAME, VALUE)

	private Toggle.ToggleEvent emptyToggleEvent;

	public ScrollerCell ()
	{
		emptyToggleEvent = new Toggle.ToggleEvent();
	}

	public void SetData(JSONNode item, string nameKey, cbClick cb)
	{
		this.data = item;
		this.clickCB = cb;

		label.text = item[nameKey];
		RefreshCellView();
	}

	public override void RefreshCellView()
	{
		Toggle.ToggleEvent te = isChecked.onValueChanged;
		// An empty event is swapped in while isOn is set, so the refresh doesn't fire the toggle's
		// listeners. The original event is restored afterwards.
		isChecked.onValueChanged = emptyToggleEvent;

		isChecked.isOn = (data["isOn"]!=null?bool.Parse(data["isOn"]):false);

		isChecked.onValueChanged = te;
	}

	public void onClick_Cell(){
		clickCB (this.data);
	}

}
