/*
 * An empty MonoBehaviour with an empty constructor, Start and Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResult : MonoBehaviour {
    public BattleResult() {

	}
	void Start () {
	}
	
	void Update () {
	
	}
}
