/*
 * On Awake, registers this GameObject with GameView under its key and group.
 */
using UnityEngine;

public class Page : MonoBehaviour {
	public string key;
	public int group;

	private void Awake() {
		GameView.registerPage(gameObject, key, group);
	}
}
