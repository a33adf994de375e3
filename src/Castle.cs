/*
 * Shows a castle marker in one of two forms: an ordinary castle sprite with a name label, or a
 * bare red or green image. Build always clears first, so each call starts from a hidden state with
 * no materials. showGray and showRed then alter a marker that is already built. show fades the
 * whole canvas group in from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Castle : MonoBehaviour {
	public CanvasGroup canvasGroup;
	public Sprite[] castleSprite;
	public Image imgCastle;
	public RawImage imgRed;
	public RawImage imgGreen;
	public Text textName;

	/** 초기화 */
	public void Clear() {
		canvasGroup.alpha = 0;
		this.imgCastle.enabled = false;
		this.textName.text = string.Empty;
		this.textName.enabled = false;
		this.imgRed.enabled = false;
		this.imgGreen.enabled = false;

		this.imgCastle.material = null;
		this.imgRed.material = null;
		this.imgGreen.material = null;
	}

	/** 만들기 */
	public void Build(int type, int flag, string name = "") {
		this.Clear ();

		// 일반 성
		if (type == 1) {
			int index = 0;

			// 우리편
			if (flag > 0) {
				index = 0;
			} 
			// 아니다
			else {
				// A flag of zero or below uses sprite index 15, so castleSprite must hold at least
				// 16 entries.
				index = 15;
			}

			this.imgCastle.sprite = castleSprite[index];
			this.imgCastle.enabled = true;

			this.textName.text = name;
			this.textName.enabled = true;

		} 
		// 레이드 성
		else {
			// Any type other than 1 lands here. A positive flag shows the red image, and zero or a
			// negative flag shows the green one.
			if (flag > 0) {
				this.imgRed.enabled = true;
			} else {
				this.imgGreen.enabled = true;
			}
		}
	}

	/** 회색으로 보여주기  */
	public void showGray() {
		this.imgCastle.material = ImageLoader.grayMaterial;
		this.imgRed.material = ImageLoader.grayMaterial;
		this.imgGreen.material = ImageLoader.grayMaterial;
	}

	/** 빨간색으로 이미지 변경 */
	public void showRed() {
		// The swap happens only while green is showing, so a raid marker that is hidden stays
		// hidden. The castle sprite is reset to index 0 in either case.
		if (this.imgGreen.enabled) {
			this.imgGreen.enabled = false;
			this.imgRed.enabled = true;
		}
		imgCastle.sprite = castleSprite [0];
	}

	/** FadeIn 보여지기  */
	public void show(float time) {
		StartCoroutine (this.onFadein (time));
	}

	IEnumerator onFadein(float time) {
		canvasGroup.alpha = 0f;
		float tmpNum = 0;

		// Alpha rises at the same rate as tmpNum, so time acts as a speed: a time of 2 finishes
		// the fade in about half a second.
		while (tmpNum < 1f) {
			tmpNum += Time.deltaTime * time;
			canvasGroup.alpha += Time.deltaTime * 1f * time;
			yield return null;
		}
	}
}
