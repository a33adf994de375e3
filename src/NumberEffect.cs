/*
 * Builds a floating number from up to nine child images named num1 to num9, each showing a sprite
 * from ImageLoader.numSprite, and plays a rise-and-fade on it. The first time Clear runs, it calls
 * Init. Clear hides all slots, restores the start position, resets the slot cursor and zeroes
 * alpha. Build calls Clear and then hands out slots in order through getCurNum. EffectStart makes
 * the group visible and starts a coroutine that moves it upward while fading it out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberEffect : MonoBehaviour {
	/// <summary>
	/// Nine slots, filled in order by getCurNum. loopNumIdx is the index of the next free slot.
	/// </summary>
	private Image[] number;
	private CanvasGroup curGroup;
	private RectTransform curPos;
	private bool isSet;
	private int loopNumIdx;

	/// <summary>
	/// The anchored position captured in Init. Clear and the end of the effect move the object back
	/// here.
	/// </summary>
	private Vector2 firstPos = new Vector2();

	public void Init() {
		this.number = new Image[9];
		this.curGroup = this.gameObject.GetComponent<CanvasGroup>();
		this.curPos = this.gameObject.GetComponent<RectTransform>();

		this.firstPos.x = this.curPos.anchoredPosition.x;
		this.firstPos.y = this.curPos.anchoredPosition.y;

		this.number[0] = transform.Find("num1").gameObject.GetComponent<Image>();
		this.number[1] = transform.Find("num2").gameObject.GetComponent<Image>();
		this.number[2] = transform.Find("num3").gameObject.GetComponent<Image>();
		this.number[3] = transform.Find("num4").gameObject.GetComponent<Image>();
		this.number[4] = transform.Find("num5").gameObject.GetComponent<Image>();
		this.number[5] = transform.Find("num6").gameObject.GetComponent<Image>();
		this.number[6] = transform.Find("num7").gameObject.GetComponent<Image>();
		this.number[7] = transform.Find("num8").gameObject.GetComponent<Image>();
		this.number[8] = transform.Find("num9").gameObject.GetComponent<Image>();
	}


	public void Clear() {
		
		// Init must run before any slot or cached component is touched. isSet makes it run once
		// per instance.
		if (!this.isSet) {
			this.Init ();
			this.isSet = true;
		}

		for (int i = 0; i < 9; i++) {

			if (this.number[i].gameObject.activeSelf) {
				this.number [i].gameObject.SetActive (false);
			}
		}


		this.curPos.anchoredPosition = firstPos;

		this.loopNumIdx = 0;

		this.curGroup.alpha = 0f;
	}

	/// <summary>
	/// Returns the next unused slot and advances the cursor. Once all nine slots have been handed
	/// out, it returns null.
	/// </summary>
	public Image getCurNum() {
		if (this.loopNumIdx >= 9) {
			return null;
		}

		Image img = this.number [this.loopNumIdx];
		this.loopNumIdx++;

		return img;
	}

	/// <summary>
	/// When fl is 0, the default float format is used. Any other fl gives one decimal place, so
	/// 12.34 becomes "12.3". A negative number is shown as its absolute value.
	/// </summary>
	public void Build(float num, int fl = 0) {

		this.Clear ();

		//마이너스 값이면 플러스값으로
		if (num < 0) {
			num *= -1;
		}

		string numberStr = string.Empty;
		if (fl == 0) {
			numberStr = num.ToString ();
		} else {
			numberStr = num.ToString ("F1");
		}


		// The first slot always gets sprite 10, placed ahead of the digits. Digits map to sprites
		// 0 to 9 and the decimal point to sprite 11. For example, 3.5 with fl 1 fills four slots
		// with sprites 10, 3, 11 and 5.
		Image obj = this.getCurNum ();
		obj.sprite = ImageLoader.numSprite [10];
		obj.gameObject.SetActive (true);

		foreach (char ch in numberStr.ToCharArray()) {
			if (ch == '.') {
				Image objDot = this.getCurNum ();
				objDot.sprite = ImageLoader.numSprite [11];
				objDot.gameObject.SetActive (true);
			} else {
				// GetNumericValue returns the digit as a double (for example '7' gives 7.0), which
				// is converted to the sprite index.
				int idx = Convert.ToInt32(char.GetNumericValue(ch));
				Image objNum = this.getCurNum ();
				objNum.sprite = ImageLoader.numSprite [idx];
				objNum.gameObject.SetActive (true);
			}
		}
	}



	public void EffectStart(Text numberText, float prevValue, float afterValue,  float factorValue = 1.5f, float delay = 0f) {
		this.curGroup.alpha = 1f;
		StartCoroutine (playAndStop (numberText, prevValue, afterValue, factorValue, delay));
	}


	/// <summary>
	/// Negative inputs are made positive. Alpha falls from 1 as tmpNum climbs, and y rises 40 units
	/// over the whole run. With factor 1.5 the loop lasts about 0.67 seconds.
	/// </summary>
	IEnumerator playAndStop(Text numberText, float startValue, float endValue, float factorValue, float delay) {

		if( startValue < 0 ) {
			startValue *= -1;
		}

		if( endValue < 0 ) {
			endValue *= -1;
		}

		float incValue = endValue - startValue;
		float incPos = 40f;

		float tmpNum = 0f;
		float factor = factorValue;
		float lastX = curPos.anchoredPosition.x;
		float lastY = curPos.anchoredPosition.y;
		float curValue = startValue;


		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * factor;
			curGroup.alpha = 1f - tmpNum;

			lastY += Time.deltaTime * incPos * factor;
			curValue += Time.deltaTime * incValue * factor;

			// Once tmpNum passes 0.95, y snaps back to firstPos.y and alpha drops to 0, so the
			// final frames are hidden at the start spot.
			if (tmpNum > 0.95) {
				lastY = this.firstPos.y;
				curGroup.alpha = 0f;
			} 

			curPos.anchoredPosition = new Vector2(lastX, lastY);
			yield return null;
		}

	}


}
