/*
 * Loads a character's main image by id and keeps the RawImage hidden until procImgMain assigns the
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharMid : MonoBehaviour
{
    public RawImage imgChar;

    private string[] imageMainChars =
    {
        "cao_cao_main", "dong_zhuo_main", "guan_yu_main", "li_ru_main", "liu_bei_main", "sun_ce_main", "sun_quan_main"
    };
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
    public void setData(string imgId)
    {
        imgChar.enabled = false;
        // TextureLoader.reqCount counts pending requests; this increment pairs with the decrement
        // in procImgMain.
        TextureLoader.reqCount++;
        // For example, imgId "x" requests "x_main" from "CharacterMain".
        TextureLoader.request("CharacterMain", imgId + "_main", procImgMain, imgChar, "png");
    }

    // Proc Img Make Main Character 
    private void procImgMain(Texture2D texture, System.Object imgCharMain)
    {
        RawImage _imgChar = imgCharMain as RawImage;

        _imgChar.texture = texture;
        _imgChar.enabled = true;
        // If a request never calls back, the count stays raised.
        TextureLoader.reqCount--;
    }
}
