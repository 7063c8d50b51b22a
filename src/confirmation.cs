/*
 * Drives a pop-up confirmation panel: showMsg sets the message, adds callbacks to the buttons and
 * shows the panel, while closePanel hides it and removes every button listener. Without a
 * closePanel between two showMsg calls, listeners pile up and one confirm press runs both
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[Serializable] public class confirmation : MonoBehaviour {
public Text confirmMsg;
public Button btnConfirm, btnCancel;
 private Text labelConfirm, labelCancel;
public virtual void closePanel() {
		this.gameObject.SetActive(false);
		this.btnConfirm.onClick.RemoveAllListeners();
		if (this.btnCancel != null) this.btnCancel.onClick.RemoveAllListeners();
	}
public virtual void showMsg(string msg, UnityEngine.Events.UnityAction action) {
		confirmMsg.text = msg;
		if (action != null) this.btnConfirm.onClick.AddListener(action);
		// Hiding cancel here undoes an earlier two-button call that left it active.
		if (this.btnCancel != null) this.btnCancel.gameObject.SetActive(false);
		this.gameObject.SetActive(true);
	}
public virtual void showMsg(string msg, UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction cancel) {
		confirmMsg.text = msg;
		if (action != null) this.btnConfirm.onClick.AddListener(action);
		if (cancel != null) this.btnCancel.onClick.AddListener(cancel);
		this.btnCancel.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
	}
public virtual void setLabelConfirm(string lbl) {
		// Looks up the first Text under the button once and caches it; a null lbl keeps the
		// current text.
		if (this.labelConfirm == null) this.labelConfirm = btnConfirm.gameObject.GetComponentInChildren<Text>();
		if (lbl != null) this.labelConfirm.text = lbl;
	}
public virtual void setLabelCancel(string lbl) {
		if (this.labelCancel == null) this.labelCancel = btnCancel.gameObject.GetComponentInChildren<Text>();
		if (lbl != null) this.labelCancel.text = lbl;
	}
public virtual void Main() {}
}
