/*
 * Shows or hides a banner indicator dot; Build picks the selected texture for values of 10 or
 * more, otherwise the normal one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerPoint : MonoBehaviour {

	public Texture imgSelected;
	public Texture imgNormal;

	public RawImage imgPoint;

	public void Clear() {
		imgPoint.enabled = false;
	}

	public void Build(int value) {
		imgPoint.enabled = true;

		if (value >= 10) {
			imgPoint.texture = imgSelected;
		} else {
			imgPoint.texture = imgNormal;
		}		
	}
}
