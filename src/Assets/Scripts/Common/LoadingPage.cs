/*
 * Page-wide loading cover: addLoading shows it over either an opaque black or a fully transparent
 * cover, and a single removeLoading hides it regardless of how many adds came before.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPage : MonoBehaviour {
    public RawImage imgCover;

    public GameObject objLoading;

    private void Awake() {
		GameView.registerPageLoading(this);
	}

	public void addLoading(bool chkBlack = true) {
        if (chkBlack) {
            imgCover.color = new Color(0f, 0f, 0f, 1f);
        } else {
            imgCover.color = new Color(0f, 0f, 0f, 0f);
        }
		gameObject.SetActive(true);
	}

	public void removeLoading() {
		gameObject.SetActive(false);
	}

	private void updateActive() {
	}
}
