/*
 * Retry popup that registers itself with GameView on Awake and holds the Response passed to
 * setResponse. onBuild plays a pop-in scale tween. onRetry shows loading, hides the popup, clears
 * Comm.isReturnProc and resends the stored response through Comm.requestRetry. onTitle hides the
 * popup and calls Comm.returnTitle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RetryAlet : MonoBehaviour {
	public Text textTitle;
	public Text textDetail;
	private Response res;

	private void OnEnable() {

	}

	private void Awake() {
		GameView.registerRetryPopup (this);
	}

	public void setResponse(Response res) {
		this.res = res;
	}

	/** 만들어지기  */
	public void onBuild() {
		StartCoroutine (this.onStartPopupTween(0));
	}

	/** 만들어지기 실제 트윈 */
	IEnumerator onStartPopupTween(int mode) {
		// In phase one the scale grows from 0.5 by 0.7 over about 0.2 seconds (factor 5) and is
		// capped at 1.2. In phase two it shrinks from 1.2 by 0.2 over about 0.14 seconds (factor
		// 7) and stops at 1.
		RectTransform trans = this.gameObject.GetComponent<RectTransform> ();
		float incValue = 0.7f;

		float tmpNum = 0;
		float factor = 5f;

		Vector3 curVector = new Vector3 (0.5f, 0.5f, 0.5f);
		trans.localScale = curVector;
		float lastX = trans.localScale.x;
		float lastY = trans.localScale.y;
		float curValue = 0.5f;

		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * factor;
			curValue += Time.deltaTime * incValue * factor;

			if (curValue >= 1.2f) {
				curValue = 1.2f;
			}

			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;
			trans.localScale = curVector;

			yield return null;
		}

		// Each phase ends by assigning its exact target, so frame-time steps cannot leave the
		// scale short of it or past it.
		curVector.x = 1.2f;
		curVector.y = 1.2f;
		curVector.z = 1.2f;
		trans.localScale = curVector;

		tmpNum = 0;
		incValue = 0.2f;
		curValue = 1.2f;
		factor = 7f;

		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * factor;
			curValue -= Time.deltaTime * incValue * factor;

			if (curValue <= 1f) {
				curValue = 1f;
			}

			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;
			trans.localScale = curVector;

			yield return null;
		}

		curVector.x = 1f;
		curVector.y = 1f;
		curVector.z = 1f;
		trans.localScale = curVector;
		yield return null;
	}

	/** 다시하기!! */
	public void onRetry() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		GameView.addLoading ();
		this.closePopup ();

		// The popup is hidden and loading is shown before the stored response is resent.
		Comm.isReturnProc = false;
		Comm.requestRetry (res);
	}

	/** 타이틀로..  */
	public void onTitle() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		this.closePopup ();
		Comm.returnTitle ();
	}

	/** 완료하고... */
	public void closePopup() {
		gameObject.SetActive (false);
	}
}
