/*
 * Battle stage marker. Clear hides the flag, animation, light and glow objects and the sword
 * image. startAni shows the animation object, rebinds its Animator and, 0.6 seconds later, shows
 * the sword, light and glow while setting the canvas group alpha to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageBattle : MonoBehaviour {
	public GameObject objFlag;
	public GameObject objAni;
	public GameObject objLight;
	public GameObject objGrow;

	public RawImage imgSword;
	public CanvasGroup canvasGroup;

	public void Build() {
	}

	public void setDisable() {
	}

	/**초기화 */
	public void Clear() {
		objFlag.SetActive (false);
		objAni.SetActive (false);
		objLight.SetActive (false);
		objGrow.SetActive (false);

		imgSword.enabled = false;
	}

	public void startAni() {
		objAni.SetActive (true);
		imgSword.enabled = false;

		Animator animator = objAni.GetComponent<Animator>();
		// Rebind resets the Animator, so the animation starts again from its beginning on every
		// call.
		animator.Rebind();

		StartCoroutine (this.onFadein (3));
	}

	IEnumerator onFadein(float time) {
		// The sword, light and glow appear 0.6 seconds after the animation is started.
		yield return new WaitForSeconds (0.6f);

		RectTransform trFlag = objFlag.GetComponent<RectTransform>();
		imgSword.enabled = true;
		canvasGroup.alpha = 0f;

		objLight.SetActive (true);
		objGrow.SetActive (true);

	}
}
