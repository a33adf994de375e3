/*
 * Shows a numbered character CG with an optional lock icon: setData picks the texture name and
 * lock state and asks TextureLoader for the image, and procImgMain later puts the loaded texture
 * on the RawImage it was handed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharCG : MonoBehaviour
{
    public RawImage imgCharCG;
    public Image imgLock;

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
    public void setData(string imgPath, int idx, bool flag = true)
    {
        // A zero or negative index hides both images and requests nothing.
        if(0 >= idx)
        {
            imgCharCG.enabled = false;
            imgLock.enabled = false;
            return;
        }

        if(true == flag)
        {
            imgLock.enabled = true;
        }
        else
        {
            imgLock.enabled = false;
        }

        // For example, imgPath "a" and idx 2 request "a_cg2".
        TextureLoader.request("CharacterCG", imgPath + "_cg" + idx, procImgMain, imgCharCG, "png");

        // The image is shown at once, before the callback sets its texture.
        imgCharCG.enabled = true;
    }

    // Proc Img Make Main Character 
    private void procImgMain(Texture2D texture, System.Object imgCharMain)
    {
        RawImage _imgCharCG = imgCharMain as RawImage;

        _imgCharCG.texture = texture;
    }
}
