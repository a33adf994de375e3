/*
 * Generic notice popup: on enable it takes a title, detail text and optional callback from the
 * popup data, and the OK button closes the popup and then runs that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BasePopup : MonoBehaviour {
    public Text title;
    public Text detail;
    public Button btnOk;

    private Popup basePopup;
    private System.Action callback;

    private void Awake() {
        basePopup = this.GetComponent<Popup>();
        // The listener is added once in Awake, so re-enabling does not stack handlers.
        btnOk.onClick.AddListener(() => {
            onYes();
        });
    }

    private void Start() {

    }

    private void OnEnable() {
        object[] data = basePopup.getData().data;
        // notice title
        string notice = data[0] as string;
        // notice detail
        string detail = data[1] as string;

        title.text = notice;
        this.detail.text = detail;
        // A value that is not a System.Action leaves callback null, so OK only closes the popup.
        callback = data[2] as System.Action;

        TextureLoader.loadComplete();
    }

    private void onYes() {

        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        // The popup is closed before the callback runs.
        basePopup.closePopup();

        if (callback != null) {
            callback();
        }
    }

}
