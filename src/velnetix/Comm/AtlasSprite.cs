/*
 * When it wakes, sets the Image on its own GameObject to the atlas sprite named by key and
 * imgName. It does nothing if either field is empty or there is no Image.
 */
using UnityEngine;
using UnityEngine.UI;

internal class AtlasSprite : MonoBehaviour
{
	public string key;
	public string imgName;
	
	void Awake() {
		if (key == null || key.Length <= 0)
			return;
		
		if (imgName == null || imgName.Length <= 0)
			return;
					
		Image img = this.gameObject.GetComponent<Image> ();
		if (img == null)
			return;
		
		// This runs in Awake, so AtlasMgr.init must already have loaded the atlas or the result is
		// null.
		img.sprite = AtlasMgr.getAtlasSprite (key, imgName);
	}
}
