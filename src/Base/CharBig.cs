using UnityEngine;
using UnityEngine.UI;

public class CharBig : MonoBehaviour
{
    public RawImage imgChar;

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
    public void setData(string imgPath)
    {
        // Hidden until procImgMain assigns the loaded texture, so the old picture never shows
        // meanwhile.
        imgChar.enabled = false;
        TextureLoader.request("Character", imgPath + "_full", procImgMain, imgChar, "png");
    }

    // Proc Img Make Main Character 
    private void procImgMain(Texture2D texture, System.Object imgCharMain)
    {
        // The RawImage passed to request comes back here as the state object.
        RawImage _imgChar = imgCharMain as RawImage;

        _imgChar.texture = texture;
        _imgChar.enabled = true;
    }
}
