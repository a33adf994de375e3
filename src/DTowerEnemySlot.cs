/*
 * One slot in the enemy list: it shows the art of a spawn group's first card and how many of that
 * group remain, and it dims the slot when the count runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class DTowerEnemySlot : MonoBehaviour 
{
	public GenGroup genGroup;
	public string armyImage;
	public RawImage enemyTexture;
	public GameObject coverBlack;
	public Text textCount;
	public int enemyCount;
	
	public void initEnemySlot (GenGroup gg) {

		this.genGroup = gg;
		ArmyModel army = CardData.getArmyModel (gg.getCardList()[0].targetId);
		
		this.armyImage = army.image;
		
		TextureLoader.request("CardBase", this.armyImage, this.imageLoaded, enemyTexture.gameObject, "png");
		
		this.enemyCount = gg.entryStock;
		
		// A negative entryStock means unlimited: it is shown as ∞ and never counted down.
		if(this.enemyCount >= 0)
		{
			this.textCount.text = "x" + enemyCount.ToString();
		}
		else
		{
			this.textCount.text = "∞";
		}
		this.coverBlack.SetActive(false);
		this.gameObject.SetActive(true);
	}

	public void imageLoaded(Texture2D tex, object identifier)
	{
		enemyTexture.texture = tex;
	}

	public void updateEnemyCount()
	{
		if(enemyCount < 0)
		{
			return;
		}
		enemyCount -- ;
		
		this.textCount.text = "x" + enemyCount.ToString();
		// For example, a count of 1 becomes 0, shows x0 and turns on the dark cover.
		if(enemyCount <= 0)
		{
			this.coverBlack.SetActive(true);
		}
	}
}
