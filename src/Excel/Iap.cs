/*
 * In-app purchase product row registered under "iap". procImageLoad fills imgSlot from the image
 * name; imgSlot itself is not in the registered list.
 */
using System.Collections.Generic;
using UnityEngine;

class Iap : Bean
{
    public int seq;
    public string code;
    public int type;
    public string key;
    public int order;
    public string title;
    public string image;
    public string sub_title;
    public string desc;
    public string warning;
    public string ccode;
    public int money;
    public int cash;
    public string reward;
    public Texture2D imgSlot;

    public static void init()
    {
        setBeanFieldData("iap", typeof(Iap),
            new List<string>() {"seq", "code", "type", "key", "order", "title", "sub_title", "image", "desc"
                , "warning", "ccode", "money", "cash", "reward" });
    }

    /// <summary>
    /// A null or empty image clears imgSlot. Otherwise the texture is requested from "/payment/"
    /// plus the name, and imgSlot changes only when the loader calls procImage.
    /// </summary>
    public void procImageLoad()
    {
        if (this.image == null || this.image.Length <= 0)
        {
            this.imgSlot = null;
        }
        else
        {
            ImageLoader.LoadTextureWebSet("/payment/" + this.image, procImage);
        }
    }

    private void procImage(Texture2D loadImg)
    {
        this.imgSlot = loadImg;
    }
}
