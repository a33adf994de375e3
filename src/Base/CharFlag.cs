using UnityEngine;
using UnityEngine.UI;

public class CharFLag : MonoBehaviour
{
    public Sprite[] charFlagImages;
    public Image imgFlag;

	// Use this for initialization
	private void init()
    {

    }

    // Use this for awake use
    void Awake()
    {
        init();
    }

    // Public setData Func
    public void setData(int imgId)
    {
        int idx = 0;
        // Ids at or past the array length hide the flag instead of indexing out of range.
        if(imgId >= charFlagImages.Length)
        {
            imgFlag.enabled = false;
            return;
        }

        idx = imgId;
        
        imgFlag.sprite = charFlagImages[idx];
        imgFlag.enabled = true;
    }
}
