/*
 * Initializes each character card in the list through its CharMain initCard, logging and skipping
 * null entries.
 */
using UnityEngine;

public class CharListMain : MonoBehaviour {
    public GameObject[] charCards;
    void Start () {
    }

    public void init(){        
        foreach(var chars in this.charCards){
            if(chars == null){
                Debug.Log("null");
                continue;
            }
            CharMain charm = chars.GetComponent<CharMain>();
            charm.initCard();
        }
    }
}
