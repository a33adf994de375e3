/*
 * Reference-counted overlay: it stays shown while adds outnumber removes, so two adds and one
 * remove keep it visible; extra removes stop the count at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour {
	private int count;

	private void Awake() {
		GameView.registerLoading(this);
	}

	public void addLoading() {
		count++;
		updateActive();
	}

	public void removeLoading() {
        count--;
        if(count < 0) {
            count = 0;
        }
		updateActive();
	}

	private void updateActive() {
		gameObject.SetActive(count > 0);
	}
}
