/*
 * Shows one of two images for a point value: 10 or more enables imgSelected, and anything lower,
 * such as 9, enables imgNormal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CharPoint : MonoBehaviour {
    public RawImage imgSelected;
    public RawImage imgNormal;

    public void Clear() {
        imgSelected.enabled = false;
        imgNormal.enabled = false;
    }

    public void Build(int value) {
        Clear();

        if (value >= 10) {
            imgSelected.enabled = true;
        } else {
            imgNormal.enabled = true;
        }
    }
}
