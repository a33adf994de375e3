/*
 * Fills one shop or reward tile in a Unity UI from game data. Build shows a shop entry with its
 * price and a buy button, BuildSimple shows a shop entry with the button hidden, and
 * BuildEffectSimple shows a bare RewardItem. Each of these first hides or blanks the widgets. It
 * then switches on the reward type to turn on the matching widgets and to queue texture requests
 * through TextureLoader, passing ImageLoader.procImgMain and the target image. An unrecognised
 * type falls back to Clear. The stored shop, item, reward and click flag decide what onClickBuy
 * and onClickCard open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;

public class ShopListItem : MonoBehaviour
{
	/// <summary>
	/// Static cash artwork, turned on only for the "Cash" reward type, since that type requests no
	/// texture.
	/// </summary>
	public RawImage imgCashCard;
	public RawImage imgMain;
	public Button btnBuy;
	/// <summary>
	/// Cost-currency icons; in Build, the cost switch turns on exactly one of these four and turns
	/// the other three off.
	/// </summary>
	public Image imgCash;
	public Image imgSilver;
	public Image imgMedal;
	public Image imgTowerMedal;
	public Text textPrice;
	public Text textCount;
	public Text textName;
	public Text textDesc;
	/// <summary>
	/// Sold-out overlay, turned on when the shop item's count is zero or less.
	/// </summary>
	public RawImage imgSlodOut;
	public RawImage imgGrade;
	public RawImage imgArmyType;
	/// <summary>
	/// Card cost text: costs below 10 go here, and the other field is emptied so only one of the
	/// two shows.
	/// </summary>
	public Text textCost1;
	/// <summary>
	/// Card cost text used for costs of 10 or more.
	/// </summary>
	public Text textCost2;
	/// <summary>
	/// Frame for non-card rewards; "Card" turns on imgFrameBg instead, and Clear leaves this frame
	/// as it was.
	/// </summary>
	public RawImage imgFrame;
	public RawImage imgFrameBg;
	/// <summary>
	/// Scroll icons chosen by reward id 1, 2 or 3; any other id leaves all three off.
	/// </summary>
	public Image imgAtkScroll;
	public Image imgDefScroll;
	public Image imgSupportScroll;
	
	/// <summary>
	/// Set only by Build and handed to the "shop_buy" popup; nothing in this class resets it, so
	/// after BuildSimple it still holds the last shop given to Build.
	/// </summary>
	private Shop curShop;
	private ShopItem curItem;
	/// <summary>
	/// Reward shown by the tile; onClickCard reads it. Build and BuildEffectSimple assign it, and
	/// Clear nulls it.
	/// </summary>
	private RewardItem curRewarddItem;
	/// <summary>
	/// Optional reference: every use checks it for null, and only the "Silver" case of
	/// BuildEffectSimple turns it on.
	/// </summary>
	public RawImage imgIconSilver;
	
	/// <summary>
	/// Gate for onClickCard: Build sets it to true, and the two simple builders set it to false
	/// unless setClick changes it later.
	/// </summary>
	private bool onClick;
	
	/// <summary>
	/// Hides the visuals and forgets the item and reward, so both click handlers then do nothing.
	/// curShop, onClick, imgFrame, imgIconSilver and the buy button's active state are left
	/// unchanged.
	/// </summary>
	public void Clear()
	{
		imgCashCard.enabled			= false;
		imgMain.enabled				= false;
		imgMain.texture				= null;
		
		imgCash.enabled				= false;
		imgSilver.enabled			= false;
		imgMedal.enabled			= false;
		imgTowerMedal.enabled		= false;
		textPrice.enabled			= false;
		
		textCount.enabled			= false;
		textName.enabled			= false;
		textDesc.enabled			= false;
		imgSlodOut.enabled			= false;
		
		imgGrade.enabled			= false;
		imgArmyType.enabled			= false;
		textCost1.text 				= string.Empty;
		textCost2.text 				= string.Empty;
		imgFrameBg.enabled			= false;
		curItem                     = null;
        curRewarddItem              = null;
		imgAtkScroll.enabled        = false;
        imgDefScroll.enabled        = false;
        imgSupportScroll.enabled    = false;
	}
	
	/// <summary>
	/// Shows a purchasable entry. The reward part is handled first and the cost part second, and an
	/// unknown type in either part clears the whole tile. A null item just clears.
	/// </summary>
	public void Build(Shop shop, ShopItem item)
	{
		if (item != null)
		{
			// A tile built for buying also opens an info popup when tapped.
			onClick = true;
			
			curShop = shop;
			curItem = item;
			
			imgMain.enabled 			= false;
			imgSlodOut.enabled 			= false;
            imgAtkScroll.enabled        = false;
            imgDefScroll.enabled        = false;
            imgSupportScroll.enabled    = false;
            if (imgIconSilver != null)
            {
                imgIconSilver.enabled = false;
            }
			
			textDesc.text 				= item.name;
			textDesc.enabled 			= true;
			
			// A count above zero shows the buy button in its normal state and makes it clickable.
			// A count of 0 or below shows the sold-out overlay, turns the button gray and disables
			// it. For example, count 0 leads to the sold-out overlay and no purchase.
			if (item.count > 0)
			{
                textCount.enabled           = false;
				imgSlodOut.enabled          = false;
                // A null material returns the button image to its default look after a possible
                // earlier gray state.
                btnBuy.GetComponent<Image>().material = null;
                btnBuy.interactable         = true;
			}
			else
			{
                textCount.enabled           = false;
				imgSlodOut.enabled 			= true;
                btnBuy.GetComponent<Image>().material = ImageLoader.grayMaterial;
                btnBuy.interactable         = false;
            }
			
			// Stored before the switch, so the default branch's Clear undoes it for unknown types.
			var reward					= new RewardItem(item.reward);
			curRewarddItem              = reward;
			
			var sb 						= new StringBuilder();
			
			// Card and Gift request a grade texture for this image, but nothing in this class
			// turns it back on.
			imgGrade.enabled			= false;
			
			imgArmyType.enabled			= false;
			textCost1.text 				= string.Empty;
			textCost2.text 				= string.Empty;
			
			switch (reward.type)
			{
				case "Puzzle":
					imgCashCard.enabled	= false;
					var puzzle			= CollectionData.getPuzzle(reward.id);
					// The puzzle texture name is the puzzle's image name, an underscore, then the
					// reward amount; image "p" with amount 3 requests "p_3".
					sb.Append(puzzle.image).Append("_").Append(reward.amount.ToString());
					imgMain.texture 	= null;
					imgMain.enabled 	= false;
					// Every texture request in this class is preceded by one increment of this
					// counter.
					TextureLoader.reqCount++;
					TextureLoader.request("Puzzle", sb.ToString(), ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;
				case "Card":
					imgCashCard.enabled = false;
					imgMain.enabled 	= false;
					imgMain.texture 	= null;
					var card 			= CardData.getModel(reward.id);
					TextureLoader.reqCount++;
					TextureLoader.request("CardBase", card.getImage(0), ImageLoader.procImgMain, imgMain, "png");
					
					imgGrade.texture 	= null;
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", card.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					imgArmyType.texture = null;
					// Army type 0 uses the shared "skill" icon; any other type uses the icon named
					// by getArmyTypeStr.
					if (card.getArmyType() == 0)
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", "skill", ImageLoader.procImgMain, imgArmyType, "png");
					}
					else
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", card.getArmyTypeStr(), ImageLoader.procImgMain, imgArmyType, "png");
					}
					
					// Splits the display by digit count. A cost of 12 goes into textCost2 as "12"
					// wrapped in a white rich-text colour tag, and a cost of 7 goes into
					// textCost1.
					if (card.getCost() >= 10)
					{
						textCost2.text = "<color=#ffffff>" + card.getCost() + "</color>";
						textCost1.text = string.Empty;
					}
					else
					{
						textCost1.text = "<color=#ffffff>" + card.getCost().ToString() + "</color>";
						textCost2.text = string.Empty;
					}
					
					// Cards use the background frame; every other texture-based type uses
					// imgFrame.
					imgFrameBg.enabled 	= true;
					imgFrame.enabled 	= false;
					break;
				case "Gift":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					var gift			= RelationData.getGift(reward.id);
					
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", gift.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					TextureLoader.reqCount++;
					TextureLoader.request("Gift", gift.image, ImageLoader.procImgMain, imgMain, "png");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "MagicPowder":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "powder", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "InstantTicket":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "instant", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "AP":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "ap", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "Medal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "TowerMedal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "tower_medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "GachaPoint":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "gacha_point", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;
                // Cash needs no request; the static imgCashCard artwork is enough.
                case "Cash":
                    imgCashCard.enabled = true;
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
                case "Scroll":
                    // Ids other than 1, 2 and 3 keep all three scroll icons off, as set earlier in
                    // Build.
                    if(reward.id == 1)
                    {
                        imgAtkScroll.enabled = true;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = false;
                    }
                    else if(reward.id == 2)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = true;
                        imgSupportScroll.enabled = false;
                    }
                    else if(reward.id == 3)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = true;
                    }
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
				// An unknown reward type blanks the tile and returns before the cost section, so
				// no price is shown.
				default:
					Clear();
					return;
			}
			
			// The price is parsed from a separate reward string; its type picks the currency icon,
			// and its amount is written through Number.commaInt.
			var cost					= new RewardItem(item.cost);
			
			switch (cost.type)
			{
				case "Silver":
					imgCash.enabled 	= false;
					imgSilver.enabled 	= true;
					imgMedal.enabled 	= false;
					imgTowerMedal.enabled = false;
					textPrice.enabled	= true;
					textPrice.text 		= Number.commaInt(cost.amount);
					break;
				case "Cash":
					imgCash.enabled 	= true;
					imgSilver.enabled 	= false;
					imgMedal.enabled 	= false;
					imgTowerMedal.enabled = false;
					textPrice.enabled	= true;
					textPrice.text 		= Number.commaInt(cost.amount);
					break;
				case "Medal":
					imgCash.enabled 	= false;
					imgSilver.enabled 	= false;
					imgMedal.enabled 	= true;
					imgTowerMedal.enabled = false;
					textPrice.enabled	= true;
					textPrice.text 		= Number.commaInt(cost.amount);
					break;
				case "TowerMedal":
					imgCash.enabled 	= false;
					imgSilver.enabled 	= false;
					imgMedal.enabled 	= false;
					imgTowerMedal.enabled = true;
					textPrice.enabled	= true;
					textPrice.text 		= Number.commaInt(cost.amount);
					break;
				// An unknown currency also calls Clear, which hides the reward visuals set above
				// and nulls curItem and curRewarddItem.
				default:
					Clear();
					return;
			}
		}
		else
		{
			Clear();
		}
	}
	/// <summary>
	/// Shows a shop entry for display only. It hides the buy button and does not touch curShop,
	/// curRewarddItem or the cost icons.
	/// </summary>
	public void BuildSimple(ShopItem item)
	{
		if (item != null)
		{
			onClick = false;
			textDesc.text 				= item.name;
			textDesc.enabled 			= true;
            if (imgIconSilver != null)
            {
                imgIconSilver.enabled = false;
            }
			imgMain.enabled 			= false;
			
			imgGrade.enabled			= false;
			
			imgArmyType.enabled			= false;
			imgAtkScroll.enabled        = false;
            imgDefScroll.enabled        = false;
            imgSupportScroll.enabled    = false;
			textCost1.text 				= string.Empty;
			textCost2.text 				= string.Empty;
			
			// This deactivates the whole button object, and no method in this class reactivates
			// it.
			btnBuy.gameObject.SetActive(false);
			
			// Stored even though the button is hidden, so onClickBuy can still run if it is called
			// some other way.
			curItem                     = item;
			imgSlodOut.enabled 			= false;
			textCount.enabled 			= false;
			// The sold-out overlay still follows the count here, but the gray-button handling from
			// Build is skipped.
			if (item.count > 0)
			{
				imgSlodOut.enabled 		= false;
			}
			else
			{
				imgSlodOut.enabled 		= true;
			}
			
			textName.text 				= string.Empty;
			
			var reward					= new RewardItem(item.reward);
			
			var sb 						= new StringBuilder();
			
			// Same reward-to-widget mapping as Build, without the cost section.
			switch (reward.type)
			{
				case "Puzzle":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgMain.texture 	= null;
					var puzzle			= CollectionData.getPuzzle(reward.id);
					sb.Append(puzzle.image).Append("_").Append(reward.amount.ToString());
					TextureLoader.reqCount++;
					TextureLoader.request("Puzzle", sb.ToString(), ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;
				case "Card":
					imgCashCard.enabled = false;
					imgMain.enabled 	= false;
					imgMain.texture 	= null;
					var card 			= CardData.getModel(reward.id);
					TextureLoader.reqCount++;
					TextureLoader.request("CardBase", card.getImage(0), ImageLoader.procImgMain, imgMain, "png");
					
					imgGrade.texture 	= null;
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", card.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					imgArmyType.texture = null;
					if (card.getArmyType() == 0)
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", "skill", ImageLoader.procImgMain, imgArmyType, "png");
					}
					else
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", card.getArmyTypeStr(), ImageLoader.procImgMain, imgArmyType, "png");
					}
					
					if (card.getCost() >= 10)
					{
						textCost2.text = "<color=#ffffff>" + card.getCost() + "</color>";
						textCost1.text = string.Empty;
					}
					else
					{
						textCost1.text = "<color=#ffffff>" + card.getCost().ToString() + "</color>";
						textCost2.text = string.Empty;
					}
					
					imgFrameBg.enabled 	= true;
					imgFrame.enabled 	= false;
					break;
                case "Cash":
                    imgCashCard.enabled = true;
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
                case "Scroll":
                    if(reward.id == 1)
                    {
                        imgAtkScroll.enabled = true;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = false;
                    }
                    else if(reward.id == 2)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = true;
                        imgSupportScroll.enabled = false;
                    }
                    else if(reward.id == 3)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = true;
                    }
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
				case "Gift":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					var gift			= RelationData.getGift(reward.id);
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", gift.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					TextureLoader.reqCount++;
					TextureLoader.request("Gift", gift.image, ImageLoader.procImgMain, imgMain, "png");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "MagicPowder":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "powder", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "InstantTicket":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "instant", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "AP":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "ap", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "Medal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "TowerMedal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "tower_medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "GachaPoint":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "gacha_point", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;
				default:
					Clear();
					return;
			}
		}
		else
		{
			Clear();
		}
	}
	/// <summary>
	/// Lets callers re-enable tap-for-info after a simple build, which sets onClick to false.
	/// </summary>
	public void setClick(bool click)
	{
		onClick = click;
	}
	/// <summary>
	/// Shows a RewardItem with no shop item, so curItem is not set and onClickBuy keeps its earlier
	/// state. A null reward clears the tile.
	/// </summary>
	public void BuildEffectSimple(RewardItem rewardItem)
	{
		if (rewardItem != null)
		{
			onClick = false;
            if (imgIconSilver != null)
            {
                imgIconSilver.enabled = false;
            }
			imgMain.enabled 			= false;
			textDesc.text 				= string.Empty;
			
			imgGrade.enabled			= false;
			
			imgArmyType.enabled			= false;
            imgAtkScroll.enabled        = false;
            imgDefScroll.enabled        = false;
            imgSupportScroll.enabled    = false;
			textCost1.text 				= string.Empty;
			textCost2.text 				= string.Empty;
			
			btnBuy.gameObject.SetActive(false);

			imgSlodOut.enabled 			= false;
			
			// Kept so that a later setClick(true) lets onClickCard open the reward's info popup.
			curRewarddItem              = rewardItem;
			
			textCount.enabled 			= false;
			imgSlodOut.enabled 			= false;
			
			textName.text 				= string.Empty;
			
			var sb 						= new StringBuilder();
			
			switch (rewardItem.type)
			{
				case "Puzzle":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgMain.texture 	= null;
					var puzzle			= CollectionData.getPuzzle(rewardItem.id);
					sb.Append(puzzle.image).Append("_").Append(rewardItem.amount.ToString());
					TextureLoader.reqCount++;
					TextureLoader.request("Puzzle", sb.ToString(), ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;
				case "Card":
					imgCashCard.enabled = false;
					imgMain.enabled 	= false;
					imgMain.texture 	= null;
					var card 			= CardData.getModel(rewardItem.id);
					TextureLoader.reqCount++;
					TextureLoader.request("CardBase", card.getImage(0), ImageLoader.procImgMain, imgMain, "png");
					
					imgGrade.texture 	= null;
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", card.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					imgArmyType.texture = null;
					if (card.getArmyType() == 0)
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", "skill", ImageLoader.procImgMain, imgArmyType, "png");
					}
					else
					{
						TextureLoader.reqCount++;
						TextureLoader.request("COMMON", card.getArmyTypeStr(), ImageLoader.procImgMain, imgArmyType, "png");
					}
					
					if (card.getCost() >= 10)
					{
						textCost2.text = "<color=#ffffff>" + card.getCost() + "</color>";
						textCost1.text = string.Empty;
					}
					else
					{
						textCost1.text = "<color=#ffffff>" + card.getCost().ToString() + "</color>";
						textCost2.text = string.Empty;
					}
					
					imgFrameBg.enabled 	= true;
					imgFrame.enabled 	= false;
					break;
                case "Cash":
                    imgCashCard.enabled = true;
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
                // "Silver" appears only in this builder; it uses imgIconSilver when that image is
                // assigned and otherwise shows just the frame.
                case "Silver":
                    if(imgIconSilver != null)
                    {
                        imgIconSilver.enabled = true;
                    }
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
                case "Scroll":
                    // Same id-to-icon choice as in Build; other ids leave all three scroll icons
                    // off.
                    if(rewardItem.id == 1)
                    {
                        imgAtkScroll.enabled = true;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = false;
                    }
                    else if(rewardItem.id == 2)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = true;
                        imgSupportScroll.enabled = false;
                    }
                    else if(rewardItem.id == 3)
                    {
                        imgAtkScroll.enabled = false;
                        imgDefScroll.enabled = false;
                        imgSupportScroll.enabled = true;
                    }
                    imgMain.enabled = false;
                    imgFrameBg.enabled = false;
                    imgFrame.enabled = true;
                    break;
				case "Gift":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					var gift			= RelationData.getGift(rewardItem.id);
					TextureLoader.reqCount++;
					TextureLoader.request("CardGradeBG", gift.grade.ToString(), ImageLoader.procImgMain, imgGrade, "jpg");
					
					TextureLoader.reqCount++;
					TextureLoader.request("Gift", gift.image, ImageLoader.procImgMain, imgMain, "png");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "MagicPowder":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "powder", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "InstantTicket":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "instant", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "AP":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "ap", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "Medal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "TowerMedal":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "tower_medal", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				case "GachaPoint":
					imgCashCard.enabled	= false;
					imgMain.enabled 	= false;
					imgGrade.enabled 	= false;
					TextureLoader.reqCount++;
					TextureLoader.request("COMMON", "gacha_point", ImageLoader.procImgMain, imgMain, "jpg");
					imgFrameBg.enabled 	= false;
					imgFrame.enabled 	= true;
					break;	
				default:
					Clear();
					return;
			}
		}
		else
		{
			Clear();
		}
	}
	/// <summary>
	/// Starts the tile blank, with both click handlers doing nothing until a build method runs.
	/// </summary>
	public void onStart()
	{
		Clear();
	}
	
	public void onEnd()
	{
	}
	
	/// <summary>
	/// Does nothing until a build has stored curItem. It plays a click sound and opens "shop_buy"
	/// with the stored shop and item.
	/// </summary>
	public void onClickBuy()
	{
		if (curItem != null)
		{
			SoundManager.playSound(SoundManager.Ch.UI, "click");
			GameView.loadPopupSimple(
					"shop_buy",
					curShop,
					curItem);
		}
	}
	
	/// <summary>
	/// Returns silently when there is no reward or when clicking is disabled, without even playing
	/// a sound.
	/// </summary>
	public void onClickCard()
	{
		if(curRewarddItem == null)
		{
			return;
		}
		if(!onClick)
		{
			return;
		}
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// For cards, it builds a temporary Card with the reward id and a link value of 100. Models
		// of type "army" open "CardInfo", and all other models open "artifice_info", with the same
		// extra argument of 1.
		if(curRewarddItem.type == "Card")
		{
			var model = CardData.getModel(curRewarddItem.id);
			Card card = new Card();
			card.card_id = curRewarddItem.id;
			card.link = 100;
			
			if(model.type == "army")
			{
				GameView.loadPopupSimple("CardInfo",
					card,1);
			}
			else
			{
				GameView.loadPopupSimple("artifice_info",
					card,1);
			}
		}
		else
		{
			// Every non-card reward opens the generic "item_info" popup with the stored
			// RewardItem.
			GameView.loadPopupSimple("item_info",
				curRewarddItem);
		}
	}
}
