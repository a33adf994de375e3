/*
 * Displays the result card of a mix using sprite arrays assigned in the inspector. Init caches
 * child components, Build fills name, cost, army icon, frame, background, portrait and an
 * experience gauge from CardData, and Clear resets them. BuildMixResult runs after Build and shows
 * a notice when the player does not own the built model's card. onClick opens an info popup chosen
 * by the card's model type.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 재강화화 최종의 슬롯
/// </summary>
public class MixLastSlot : MonoBehaviour
{
	/// <summary>
	/// Backgrounds and frames are indexed by grade minus one and icons by army type; an index
	/// beyond an array's assigned length throws.
	/// </summary>
	public Sprite[] spriteGradeBg;
	public Sprite[] spriteFrame;
	public Sprite[] spriteArmyIcon;

	private Image imgGradeBg;
	private Image imgframe;
	private RawImage imgChar;
	private Image imgArmy;
	private Text textCost;
	private Image imgGauge;
	private RectTransform imgGaugeRect;

	private Text textExp;
	private Text textName;

	private Image imgCondLess;
	private Text textCondMsg;

	private int curCardId;

	private CardModel curModel;
	private Card curCard;

	public void Init()
	{
		this.imgGradeBg = this.transform.Find("img_bg").gameObject.GetComponent<Image>();
		this.imgframe	= this.transform.Find("img_frame").gameObject.GetComponent<Image>();
		this.imgChar	= this.transform.Find("img_char").gameObject.GetComponent<RawImage>();
		this.imgArmy	= this.transform.Find("img_army").gameObject.GetComponent<Image>();
		this.imgGauge	= this.transform.Find("img_gauge").gameObject.GetComponent<Image>();

		this.imgGaugeRect = this.imgGauge.gameObject.GetComponent<RectTransform>();
		
		this.textCost	= this.transform.Find("text_cost").gameObject.GetComponent<Text>();
		this.textExp	= this.transform.Find("text_exp").gameObject.GetComponent<Text>();
		this.textName	= this.transform.Find("text_name").gameObject.GetComponent<Text>();

		this.imgCondLess = this.transform.Find("조합/img_bg_no").gameObject.GetComponent<Image>();
		this.textCondMsg= this.transform.Find("조합/text_msg").gameObject.GetComponent<Text>();
	}

	public void Clear()
	{
		// Clear shows the first background and frame sprite rather than disabling them.
		this.imgGradeBg.sprite = this.spriteGradeBg[0];
		this.imgframe.sprite = this.spriteFrame[0];
		this.imgChar.enabled = false;
		this.imgArmy.enabled = false;

		this.imgGauge.enabled = false;

		this.textCost.text = string.Empty;
		this.textExp.text = string.Empty;
		this.textName.text = string.Empty;

		this.curCardId = 0;
		this.curModel = null;
		this.curCard = null;

		imgCondLess.enabled = false;
		this.textCondMsg.text = string.Empty;
	}
 
	public void Build(int cardId)
	{
		if (cardId <= 0) {
			return;
		}

		// The notice is reset before the model lookup, so it is cleared even when Build returns
		// early.
		imgCondLess.enabled = false;
		this.textCondMsg.text = string.Empty;

		this.curModel = CardData.getModel(cardId);

		if (this.curModel == null) {
			return;
		}

		this.curCardId = cardId;
		this.curCard = CardData.get(cardId);

		StringBuilder builder = new StringBuilder();
		// The level prefix appears only for an owned card above level 0, giving "LV 3 " plus the
		// name; otherwise the bare name is shown.
		if (this.curCard != null && this.curCard.level > 0) {
			builder.Append("LV ").Append(this.curCard.level).Append(" ").Append(this.curModel.name1);
		} else {
			builder.Append(this.curModel.name1);
		}

		this.textName.text = ConstMsg.getCardNameByGrade(builder.ToString(), this.curModel.grade);

		StringBuilder builder2 = new StringBuilder();
		builder2.Append("<color=#643e07>").Append(this.curModel.getCost()).Append("</color>");

		this.textCost.text = builder2.ToString();

		// 10 이상
		if (this.curModel.getCost() >= 10) {
			// Two-digit costs use font size 22 and single digits use 36.
			textCost.fontSize = 22;

			// 1 단위
		} else {
			textCost.fontSize = 36;
		}

		this.imgArmy.enabled = true;
		if(this.curModel.getArmyType() == 0) {
			this.imgArmy.sprite = this.spriteArmyIcon[0];
		} else {
			this.imgArmy.sprite = this.spriteArmyIcon[this.curModel.getArmyType()];
		}

		this.imgframe.sprite = this.spriteFrame[this.curModel.grade-1];
		this.imgframe.enabled = true;


		TextureLoader.reqCount++;
		TextureLoader.request("CardBase", this.curModel.image, ImageLoader.procImgMain, imgChar, "png");

		this.imgGradeBg.sprite = this.spriteGradeBg[this.curModel.grade-1];
		this.imgGradeBg.enabled = true;

		if (this.curCard != null) {

			// Experience is measured within the current level, with exp and maxExp as offsets from
			// prev_exp. A next_exp of -1 shows only the offset and leaves the gauge as it was.
			int exp = this.curCard.exp - this.curCard.prev_exp;
			int maxExp = this.curCard.next_exp - this.curCard.prev_exp;
			StringBuilder builder3 = new StringBuilder();
			builder3.Append(exp).Append("/").Append(maxExp);

			// 최대치는 출력안함
			if (this.curCard.next_exp == -1) {
				this.textExp.text = exp.ToString();

			} else {
				imgGauge.enabled = true;
				this.textExp.text = builder3.ToString();
				float percent = 0.0f;

				if (exp <= 0) {
					percent = 0.0f;
				} else {
					// For example, exp 30 of maxExp 60 gives 0.5 and a width of 70 out of the full
					// 140; values past 1 are clamped so the bar never exceeds 140.
					percent = (exp * 1.0f / maxExp);
				}

				if (percent >= 1) {
					percent = 1f;
				}

				int size = (int)(140f * percent);

				this.imgGaugeRect.sizeDelta = new Vector2(size, this.imgGaugeRect.sizeDelta.y);
			}


		} else {

			// Unowned cards have no experience, so the gauge is hidden and the text emptied.
			if (this.imgGauge.enabled) {
				this.imgGauge.enabled = false;
			}

			this.textExp.text = string.Empty;
		}

	}



	/// <summary>
	/// 결과 표시
	/// </summary>
	public void BuildMixResult()
	{
		if (this.curModel == null) {
			return;
		}

		// Ownership is looked up by the model id stored by the last Build; an owned card leaves
		// the slot unchanged.
		int cardId = this.curModel.id;

		Card card = CardData.get(cardId);
		if (card == null) {
			imgCondLess.enabled = true;
			this.textCondMsg.text = L.get("ID_PAGE_MIX_MSG_NO_CARD_NOTICE");
			return;
		}
	}

	/// <summary>
	/// 카드 정보 팝업 열기
	/// </summary>
	public void onClick()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		if (this.curCard != null) {
			// Model type "army" opens the CardInfo popup and any other type opens artifice_info;
			// nothing opens without an owned card.
			if (this.curCard.model.type == "army") {
				GameView.loadPopupSimple("CardInfo", this.curCard);
			} else {
				GameView.loadPopupSimple("artifice_info", this.curCard);
			}
		}
	}

	/// <summary>
	/// 파괴
	/// </summary>
	public void End()
	{
	}
	/// <summary>
	/// Returns 0 after Clear or before Build finds a model.
	/// </summary>
	public int getCardInfo()
	{
		return this.curCardId;
	}
}
