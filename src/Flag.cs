/*
 * Marks a map spot as owned (flag object), unowned (-10, sword image) or enemy (sword object),
 * with an optional name label. Build and ChangeFlag make the same three-way choice. Only Build
 * writes and shows the name, so ChangeFlag updates the ownership of a flag that is already built
 * and leaves its label alone. Clear hides everything and zeroes alpha. show fades the canvas group
 * in from 0, and hide fades it out from 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Flag : MonoBehaviour {
	public CanvasGroup canvasGroup;
	public RawImage imgSword;
	public RawImage imgFlag;
	public Text textName;

	public GameObject objSword;
	public GameObject objFlag;

	/** 초기화 */
	public void Clear() {
		canvasGroup.alpha = 0;

		imgSword.enabled = false;
		imgFlag.enabled = false;

		objSword.SetActive (false);
		objFlag.SetActive (false);

		textName.text = string.Empty;
		textName.enabled = false;
	}

	/** 만들기 
	 * flag : 0(적), -10(무주지), 1(우리팀)
	 **/
	public void Build(int flag, string name = "") {
		imgSword.enabled = false;
		imgFlag.enabled = false;

		// A positive flag means our side. The -10 test comes before the final else, so any other
		// zero or negative value, such as 0 or -3, is treated as an enemy.
		if (flag > 0) {
			// 우리꺼
			objSword.SetActive (false);
			objFlag.SetActive (true);
		}
		// 무주지
		else if( flag == -10) {
			// 무주지 이런건 현재 없다. 추후를 위해서 만들어 놓기 
			imgSword.enabled = true;
			objSword.SetActive (false);
			objFlag.SetActive (false);
		}
		// 적
		else {
			objSword.SetActive (true);
			objFlag.SetActive (false);
		}

		this.textName.text = name;
		this.textName.enabled = true;
	}

	/// <summary>
	/// Applies the same branching as Build but leaves the name text and its visibility unchanged.
	/// </summary>
	public void ChangeFlag(int flag) {
		imgSword.enabled = false;
		imgFlag.enabled = false;

		if (flag > 0) {
			// 우리꺼
			objSword.SetActive (false);
			objFlag.SetActive (true);
		}
		// 무주지
		else if( flag == -10) {
			// 무주지 이런건 현재 없다. 추후를 위해서 만들어 놓기 
			imgSword.enabled = true;
			objSword.SetActive (false);
			objFlag.SetActive (false);
		}
		// 적
		else {
			objSword.SetActive (true);
			objFlag.SetActive (false);
		}
	}

	/** FadeIn 보여지기  */
	public void show(float time) {
		StartCoroutine (this.onFadein (time));
	}

	IEnumerator onFadein(float time) {
		canvasGroup.alpha = 0f;
		float tmpNum = 0;

		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * time;
			canvasGroup.alpha += Time.deltaTime * 1f * time;
			yield return null;
		}
	}

	/** fadeOut 보여지기 */
	public void hide(float time) {
		StartCoroutine (this.onFadeOut (time));
	}

	/// <summary>
	/// Starts from full alpha whatever the current value is. The loop ends after about 1/time
	/// seconds, for example 0.5 seconds when time is 2.
	/// </summary>
	IEnumerator onFadeOut(float time) {
		canvasGroup.alpha = 1;
		float tmpNum = 0;

		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * time;
			canvasGroup.alpha -= Time.deltaTime * 1f * time;
			yield return null;
		}
	}
}
