/*
 * Hides the icon, then requests the COMMON texture named by type into it through
 * ImageLoader.procImgMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyIcon : MonoBehaviour
{
    public RawImage imgIcon;

    public void clear()
    {
        this.imgIcon.enabled = false;
    }

    public void setData(string type)
    {
        this.clear();

        TextureLoader.request("COMMON", type, ImageLoader.procImgMain, this.imgIcon);
    }
}
