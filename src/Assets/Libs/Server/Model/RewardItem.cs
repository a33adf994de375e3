/*
 * Describes a single reward as a type string, an id and an amount. The string constructor parses a
 * compact form whose first character picks the type. The setX helpers set a type together with an
 * amount, and getName and preLoadImage look up card and gift details by id for display.
 */
using System;
using System.Collections.Generic;

public class RewardItem : Bean {
	public string type;
	public int id;
	public int amount;

	/// <summary>
	/// "c123*5" gives type "Card", id 123 and amount 5. The text between the first character and
	/// '*' must be an integer, and an empty string makes the indexing throw.
	/// </summary>
	public RewardItem(string reward) {
		// Case matters: 'c' is Card but 'C' is GachaCard, and 'p' is Point but 'P' is GachaPoint.
		// Any other character leaves type null.
		switch (reward.ToCharArray()[0]) {
		case 's':
			type = "Silver";
			break;
		case 'p':
			type = "Point";
			break;
		case 'z':
			type = "Puzzle";
			break;
		case 'c':
			type = "Card";
			break;
		case 'g':
			type = "Cash";
			break;
		case 'a':
			type = "AP";
			break;
		case 'e':
			type = "Exp";
			break;
		case 'm':
			type = "Medal";
			break;
		case 'C':
			type = "GachaCard";
			break;
		case 'r':
			type = "Gift";
			break;
		case 'n':
			type = "Money";
			break;
		case 'w':
			type = "TowerMedal";
			break;
		case 'D':
			type = "Scroll";
			break;
		case 'o':
			type = "MagicPowder";
			break;
		case 'k':
			type = "InstantTicket";
			break;
		case 'P':
			type = "GachaPoint";
			break;
		}
		
		int pos = reward.IndexOf('*');
		// Without a '*', only the type is set, and id and amount stay 0.
		if (pos == -1) {
			return;
		}
		id = int.Parse(reward.Substring(1, pos - 1));
		amount = int.Parse(reward.Substring(pos + 1));
	}
	
	public RewardItem() {
	}
	
	public static void init() {
		setBeanFieldData("reward_item", typeof(RewardItem), new List<string>() {
			"type",
			"id",
			"amount"
		});
	}
	
	public void setSilver(int value) {
		type = "Silver";
		amount = value;
	}
	
	public void setCash(int value) {
		type = "Cash";
		amount = value;
	}
	
	public void setExp(int value) {
		type = "Exp";
		amount = value;
	}
	
	public void setPoint(int value) {
		type = "Point";
		amount = value;
	}
	
	public void setTowerMedal(int value) {
		type = "TowerMedal";
		amount = value;
	}

	public void setMedal(int value) {
		type = "Medal";
		amount = value;
	}

	public void setAp(int value) {
		type = "AP";
		amount = value;
	}

	public void setMoney(int value) {
		type = "Money";
		amount = value;
	}

	/// <summary>
	/// The parameter named type is the scroll's id and goes into id, while the field type is set to
	/// "Scroll".
	/// </summary>
	public void setScroll(int type, int value) {
		this.type = "Scroll";
		this.id = type;
		amount = value;
	}

	public void setPowder(int value) {
		type = "MagicPowder";
		amount = value;
	}
	
	public void setInstantTicket(int value) {
		type = "InstantTicket";
		amount = value;
	}
	
	public void setGachaPoint(int value) {
		type = "GachaPoint";
		amount = value;
	}
	
	/// <summary>
	/// Only Card, Gift, Silver and Cash have names here; every other type gives an empty string.
	/// </summary>
	public string getName() {
		if (type == "Card") {
			CardModel card = CardData.getModel(id);
			return card.name1;
		} else if (type == "Gift") {
			GiftModel gift = RelationData.getGift(id);
			return gift.name;
		} else if (type == "Silver") {
			return L.get("ID_DEFENCE_REWARD_MSG_REWARD_SILVER");
		} else if (type == "Cash") {
			return L.get("ID_DEFENCE_REWARD_MSG_REWARD_CASH");
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Increments TextureLoader.reqCount once before each request: three requests for a card and
	/// two for a gift. Other types request nothing.
	/// </summary>
	public void preLoadImage() {
		if (type == "Card") {
			CardModel card = CardData.getModel(id);
			
			TextureLoader.reqCount++;
			TextureLoader.request("CardBase", card.getImage(0), ImageLoader.procImgLoadOnly, null, "png");
			
			TextureLoader.reqCount++;
			TextureLoader.request("CardGradeBG", card.grade.ToString(), ImageLoader.procImgLoadOnly, null, "jpg");
			
			// Army type 0 uses the common "skill" icon; any other type uses the icon named by
			// getArmyTypeStr.
			if (card.getArmyType() == 0) {
				TextureLoader.reqCount++;
				TextureLoader.request("COMMON", "skill", ImageLoader.procImgLoadOnly, null, "png");
			} else {
				TextureLoader.reqCount++;
				TextureLoader.request("COMMON", card.getArmyTypeStr(), ImageLoader.procImgLoadOnly, null, "png");
			}
		} else if (type == "Gift") {
			GiftModel gift = RelationData.getGift(id);
			
			TextureLoader.reqCount++;
			TextureLoader.request("CardGradeBG", gift.grade.ToString(), ImageLoader.procImgLoadOnly, null, "jpg");
			
			TextureLoader.reqCount++;
			TextureLoader.request("Gift", gift.image, ImageLoader.procImgLoadOnly, null, "png");
		}
	}
}
