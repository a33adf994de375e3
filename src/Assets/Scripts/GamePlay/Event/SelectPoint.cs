/*
 * Indicator dot: Clear fetches the on and off sprites from the main atlas once and hides the
 * button, and Build shows it with the on sprite for values of 10 or more, so Clear must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectPoint : MonoBehaviour {

	private Sprite imgSelected = null;
	private Sprite imgNormal = null;

	public Button btnPoint;

	public void Clear() {
		if (imgSelected == null) {
			imgSelected = AtlasMgr.getAtlasSprite ("main", "Main-Circle-On");
		}

		if (imgNormal == null) {
			imgNormal = AtlasMgr.getAtlasSprite ("main", "Main-Circle-Off");
		}

		btnPoint.gameObject.SetActive (false);
	}

	public void Build(int value) {
		btnPoint.gameObject.SetActive (true);

		if (value >= 10) {
			btnPoint.gameObject.GetComponent<Image> ().sprite = imgSelected;
		} else {
			btnPoint.gameObject.GetComponent<Image> ().sprite = imgNormal;
		}		
	}
}
