/*
 * Animates a "LOADING" label with a dot count that changes every frame. In each 100-frame cycle,
 * frames 1–24 show no dots, 25–49 one dot, 50–74 two and 75–99 three; at 100 the count resets.
 * Enabling the object restarts the cycle from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

class LoadingMsg : MonoBehaviour {
	private Text text;
	private bool isActive;
	private int count;

    private string baseText = "LOADING";

	private void Awake() {
		text = gameObject.GetComponent<Text>();
	}

	private void OnEnable() {
		isActive = true;

		count = 0;

		StartCoroutine(startLoading());
	}

	private void OnDisable() {
		isActive = false;
	}

	private IEnumerator startLoading() {
		while(isActive) {
			count++;

			int chkCount = count / 25;

			string plus = string.Empty;
			if (chkCount <= 3) {
				for (int i = 0; i < chkCount; i++) {
					plus += ".";
				}

			} else {
				count = 0;
			}

			text.text = baseText + plus;

			yield return null;
		}
	}
}
