/*
 * Shows one side's portrait and HP gauge. init picks the gauge colour by side and requests the
 * army portrait, and the update methods scale the gauge to the remaining HP fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefencePlayerHpBar : MonoBehaviour {

    public RawImage imgCharBg;
    public RawImage imgCharFace;
    public Transform hpBar;


	void Start () {
	    	
	}

    /// <summary>
    /// Left bases keep the green gauge and right bases the red one. An id of 0 falls back to a
    /// fixed army card id.
    /// </summary>
    public void init(DMBase player, int id = 0)
    {
        if (player.isLeft)
        {
            hpBar.Find("적색체력").gameObject.SetActive(false);
        }
        else
        {
            hpBar.Find("녹색체력").gameObject.SetActive(false);
        }

        if (id == 0)
            id = 1060;

        ArmyModel am = CardData.getArmyModel(id);
        // The portrait loads asynchronously, and imageLoaded assigns the texture when the request
        // completes.
        TextureLoader.request("CardBase", am.image, imageLoaded, imgCharFace, "png");

    }

    public void imageLoaded(Texture2D tex, object identifier)
    {
        imgCharFace.texture = tex;
    }
	
	void Update () {
	
	}

    /// <summary>
    /// The fraction is clamped at 0, so negative HP never gives the gauge a negative scale.
    /// </summary>
    public void updateHp(DUnit castle)
    {
        float hpScale = Mathf.Max(castle.hp / castle.maxHp, 0);

        if (hpScale <= 0)
        {
            hpBar.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            hpBar.localScale = new Vector3(hpScale, 1, 1);
        }
    }

    public void updatePvpHp(DMBase targetBase)
    {
        float hpScale = Mathf.Max(targetBase.pvpHp / targetBase.pvpMaxHp, 0);

        if (hpScale <= 0)
        {
            hpBar.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            hpBar.localScale = new Vector3(hpScale, 1, 1);
        }
    }
}
