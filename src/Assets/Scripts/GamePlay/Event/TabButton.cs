/*
 * Tab showing an event's name, with a selection image that turnOn and turnOff toggle and that
 * Build leaves off. Clicks play a sound and pass the tab's idx to the callback only once Build has
 * set an event; Clear drops the event, so clicks are ignored until the next Build.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


class TabButton : MonoBehaviour {

	public Button btnClick;
	public Image imgSelect;
	public Text textClick;
	public Text textSelect;
	public Action<int> clickCallback;

	private GameEvent curEvent = null;

	private int idx = 0;

	public void Clear() {
		imgSelect.enabled = false;
		textClick.text = string.Empty;
		textSelect.text = string.Empty;

		curEvent = null;
	}

	public void Build(int idx, GameEvent gameEvent, Action<int> callback) {
		Clear ();
		

        this.idx = idx;
		textClick.text = gameEvent.name;
		textSelect.text = gameEvent.name;

		curEvent = gameEvent;
		clickCallback = callback;

		turnOff ();
	}

	public void turnOn() {
		imgSelect.enabled = true;
	}

	public void turnOff() {
		imgSelect.enabled = false;
	}

	public void onClick() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		if (clickCallback != null && curEvent != null) {
			this.clickCallback (idx);
		}
	}
}
