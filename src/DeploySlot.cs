/*
 * Renders one card slot of a deployment lineup. Init caches child UI components by path, Clear
 * blanks the slot, and one of three Build variants fills the slot from CardData for a card id.
 * Build shows an owned card's level and grade. BuildCollection grays every image with a shared
 * material when the card is not owned, and BuildGuildMember shows a level line without touching
 * materials. All three share the same cost-digit, army-icon, frame, grade-background and portrait
 * steps, while the remaining methods toggle the cover, change button, outline and bottom name and
 * report the stored id, card and deploy flag.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 출진 슬롯
/// </summary>
public class DeploySlot : MonoBehaviour
{
	/// <summary>
	/// Only Init fills these component references, and every other method dereferences them, so
	/// Init must run before Clear or any Build.
	/// </summary>
	private Image imgGradeBg;
	private Image imgframe;
	private RawImage imgChar;
	private Image imgArmy;
	private GameObject objCost1;
	private GameObject objCost2;
	private Image imgCost1Num;
	private Image imgCost2NumF;
	private Image imgCost2NumL;
	private Text textName;
	private Text textDetail;

	private GameObject objCover;
	private Button btnChange;

	private Image imgNameBg;

	/// <summary>
	/// Kept only for callers through setDeployStstus and getDeployStstus; Clear resets it to false
	/// and no Build variant touches it.
	/// </summary>
	private bool statusDeploy = false;

	private Image imgOutLine;
	public int deployIdx;	// 출전슬롯 [0~5]

	private Image imgRein1;
	private Image imgRein2;

//=========== [ 멤버 변수 ] ============//
	private int curCardId;
	/// <summary>
	/// curModel is the card definition from CardData.getModel and curCard the owned card from
	/// CardData.get; BuildCollection and BuildGuildMember can leave curModel set while curCard is
	/// null.
	/// </summary>
	private CardModel curModel;
	private Card curCard;
	/// <summary>
	/// Atlas key passed to every AtlasMgr lookup in this class.
	/// </summary>
	private string mainAtlasKey = "card_main";
//=========== [ 메서드 ] ============//

	public void Init()
	{
		// Transform.Find returns null for a missing child, so a renamed child makes Init throw on
		// the .gameObject access.
		this.imgGradeBg = this.transform.Find("img_bg").gameObject.GetComponent<Image>();
		this.imgframe	= this.transform.Find("img_frame").gameObject.GetComponent<Image>();
		this.imgChar	= this.transform.Find("img_char").gameObject.GetComponent<RawImage>();
		this.imgArmy	= this.transform.Find("img_army").gameObject.GetComponent<Image>();

		this.objCost1	= this.transform.Find("cost_one").gameObject;
		this.objCost2	= this.transform.Find("cost_two").gameObject;

		this.imgCost1Num = this.transform.Find("cost_one/img_cost").gameObject.GetComponent<Image>();
		this.imgCost2NumF = this.transform.Find("cost_two/img_cost1").gameObject.GetComponent<Image>();
		this.imgCost2NumL = this.transform.Find("cost_two/img_cost2").gameObject.GetComponent<Image>();

		this.textName	= this.transform.Find("text_name").gameObject.GetComponent<Text>();
		this.textDetail	= this.transform.Find("text_detail").gameObject.GetComponent<Text>();

		this.imgRein1	= this.transform.Find("img_reinforce1").gameObject.GetComponent<Image>();
		this.imgRein2	= this.transform.Find("img_reinforce2").gameObject.GetComponent<Image>();

		this.imgNameBg = this.transform.Find("img_se_bg").gameObject.GetComponent<Image>();

		this.imgOutLine = this.transform.Find("img_outline").gameObject.GetComponent<Image>();

		this.objCover = this.transform.Find("img_cover").gameObject;
		this.btnChange = this.transform.Find("btn_select").gameObject.GetComponent<Button>();
	}

	/// <summary>
	/// 클리어합니다(공백).
	/// </summary>
	public void Clear()
	{
		// Images are hidden by disabling them rather than clearing sprites, so a later Build only
		// assigns sprites and re-enables them. Materials are not reset here, so a gray material
		// set by BuildCollection stays until BuildCollection runs again.
		this.imgGradeBg.enabled = false;
		this.imgframe.enabled = false;
		this.imgChar.enabled = false;
		this.imgArmy.enabled = false;

		// The activeSelf checks skip redundant SetActive calls; either way both cost objects end
		// up inactive.
		if (this.objCost1.activeSelf) {
			this.objCost1.SetActive(false);
		}

		if (this.objCost2.activeSelf) {
			this.objCost2.SetActive(false);
		}

		this.textName.text = string.Empty;
		this.textDetail.text = string.Empty;
		this.curCardId = 0;
		this.curModel = null;
		this.curCard = null;
		this.statusDeploy = false;

		this.btnChange.gameObject.SetActive(false);
		this.objCover.SetActive(false);

		this.imgNameBg.enabled = false;

		this.imgOutLine.enabled = false;
		this.imgRein1.enabled = false;
		this.imgRein2.enabled = false;
	}

	/// <summary>
	/// 빌드
	/// </summary>
	/// <param name="cardId">Card identifier</param>
	public void Build(int cardId)
	{
		// Non-positive ids and ids without a model return with the slot untouched, keeping
		// whatever it showed before; only a model without an owned card clears the slot.
		if (cardId <= 0) {
			return;
		}

		// curModel is assigned before its null test, so a missing model leaves curModel null while
		// curCardId and curCard keep their earlier values.
		this.curModel = CardData.getModel(cardId);

		if (this.curModel == null) {
			return;
		}

		this.curCardId = cardId;
		this.curCard = CardData.get(cardId);

		if (this.curCard == null) {
			this.Clear();
			return;
		}

		this.imgNameBg.enabled= true;

		StringBuilder builder = new StringBuilder();
		builder.Append("LV ").Append(this.curCard.level);
		// The level text, such as "LV 12", is colored by the owned card's grade rather than the
		// model's.
		this.textName.text = ConstMsg.getDeployCardLevelColorByGrade(builder.ToString(), this.curCard.getGrade());

		// 비용 처리
		int cost = this.curModel.getCost();

		// 10 이상
		if (cost >= 10) {
			if (this.objCost1.activeSelf) {
				this.objCost1.SetActive(false);
			}

			if (!this.objCost2.activeSelf) {
				this.objCost2.SetActive(true);
			}

			// Two-digit costs are split into tens and units, each shown as an atlas sprite named
			// "r" plus the digit: cost 12 gives "r1" and "r2", while cost 7 takes the else branch
			// and shows "r7" in the single-digit object.
			int cost1 = cost / 10;
			int cost2 = cost % 10;

			imgCost2NumF.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost1);
			imgCost2NumL.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost2);

		// 1 단위
		} else {
			if (!this.objCost1.activeSelf) {
				this.objCost1.SetActive(true);
			}
			if (this.objCost2.activeSelf) {
				this.objCost2.SetActive(false);
			}

			imgCost1Num.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost);
		}


		this.imgArmy.enabled = true;
		if(this.curModel.getArmyType() == 0) {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, 0);
		} else {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, this.curModel.getArmyType());
		}

		// Frame and grade background are indexed by grade minus one, so grade 1 uses index 0 and
		// grade 3 uses index 2.
		this.imgframe.sprite = AtlasMgr.getSpriteFrameDeploy( this.mainAtlasKey, this.curCard.getGrade()-1);
		this.imgframe.enabled = true;


		// The counter is raised before each portrait request, which targets imgChar with
		// ImageLoader.procImgMain as handler.
		TextureLoader.reqCount++;
		TextureLoader.request("CardBase", this.curCard.getImage(), ImageLoader.procImgMain, imgChar, "png");

		this.imgGradeBg.sprite = AtlasMgr.getSpriteGradeBg( this.mainAtlasKey, this.curCard.getGrade()-1);
		this.imgGradeBg.enabled = true;

		// Each Build variant hides both reinforce marks, and nothing in this class enables them.
		this.imgRein1.enabled = false;
		this.imgRein2.enabled = false;
	}

	/// <summary>
	/// 도감용 출전편성 빌드
	/// </summary>
	/// <param name="cardId">Card identifier.</param>
	public void BuildCollection( int cardId ) {

		if (cardId <= 0) {
			return;
		}

		this.curModel = CardData.getModel(cardId);

		if (this.curModel == null) {
			return;
		}

		this.curCardId = cardId;
		this.curCard = CardData.get(cardId);

		// 없으면..
		if (this.curCard == null) {
			StringBuilder builder = new StringBuilder();
			builder.Append("LV 1");

			// Without an owned card every slot image gets the shared gray material; the else
			// branch sets null materials so a slot reused for an owned card loses the gray look.
			this.imgNameBg.material = ImageLoader.grayMaterial;
			this.textName.text = string.Empty;

			this.imgCost2NumF.material = ImageLoader.grayMaterial;
			this.imgCost2NumL.material = ImageLoader.grayMaterial;
			this.imgCost1Num.material = ImageLoader.grayMaterial;

			this.imgArmy.material = ImageLoader.grayMaterial;

			this.imgframe.material = ImageLoader.grayMaterial;

			this.imgChar.material = ImageLoader.grayMaterial;

			this.imgGradeBg.material = ImageLoader.grayMaterial;

		} else {
			StringBuilder builder = new StringBuilder();
			builder.Append("LV ").Append(this.curCard.level);
			this.imgNameBg.material = null;
			this.textName.text = string.Empty;


			this.imgCost2NumF.material = null;
			this.imgCost2NumL.material = null;
			this.imgCost1Num.material = null;

			this.imgArmy.material = null;

			this.imgframe.material = null;

			this.imgChar.material = null;

			this.imgGradeBg.material = null;
		}
		// Unlike Build, the detail line shows the model's name colored by model grade, and
		// textName stays empty in both branches.
		this.textDetail.text = ConstMsg.getCardNameByGradeForCollection(this.curModel.name1, this.curModel.grade);


		// 비용 처리
		int cost = this.curModel.getCost();

		// 10 이상
		if (cost >= 10) {
			if (this.objCost1.activeSelf) {
				this.objCost1.SetActive(false);
			}

			if (!this.objCost2.activeSelf) {
				this.objCost2.SetActive(true);
			}

			int cost1 = cost / 10;
			int cost2 = cost % 10;

			imgCost2NumF.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost1);
			imgCost2NumL.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost2);

			// 1 단위
		} else {
			if (!this.objCost1.activeSelf) {
				this.objCost1.SetActive(true);
			}
			if (this.objCost2.activeSelf) {
				this.objCost2.SetActive(false);
			}

			imgCost1Num.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost);
		}

		this.imgArmy.enabled = true;
		if(this.curModel.getArmyType() == 0) {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, 0);
		} else {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, this.curModel.getArmyType());
		}

		// Frame, background and portrait come from the model here, so they render even for cards
		// the player does not own.
		this.imgframe.sprite = AtlasMgr.getSpriteFrameDeploy( this.mainAtlasKey, this.curModel.grade-1);
		this.imgframe.enabled = true;

		TextureLoader.reqCount++;
		TextureLoader.request("CardBase", this.curModel.image, ImageLoader.procImgMain, imgChar, "png");

		this.imgGradeBg.sprite = AtlasMgr.getSpriteGradeBg( this.mainAtlasKey, this.curModel.grade-1);
		this.imgGradeBg.enabled = true;

		this.imgRein1.enabled = false;
		this.imgRein2.enabled = false;
	}

	/// <summary>
	/// 길드멤버 빌드
	/// </summary>
	public void BuildGuildMember( int cardId ) {

		if (cardId <= 0) {
			return;
		}

		this.curModel = CardData.getModel(cardId);

		if (this.curModel == null) {
			return;
		}

		this.curCardId = cardId;
		this.curCard = CardData.get(cardId);

		// 없으면..
		if (this.curCard == null) {
			StringBuilder builder = new StringBuilder();
			builder.Append("LV 1");
			// Unowned cards show "LV 1" and owned ones their own level, both colored by the model
			// grade. Materials are not changed, so a gray look left by BuildCollection persists.
			this.textName.text = ConstMsg.getDeployCardLevelColorByGrade(builder.ToString(), this.curModel.grade);
		} else {
			StringBuilder builder = new StringBuilder();
			builder.Append("LV ").Append(this.curCard.level);
			this.textName.text = string.Empty;
			this.textName.text = ConstMsg.getDeployCardLevelColorByGrade(builder.ToString(), this.curModel.grade);
		}
		this.textDetail.text = string.Empty;


		// 비용 처리
		int cost = this.curModel.getCost();

		// 10 이상
		if (cost >= 10) {
			if (this.objCost1.activeSelf) {
				this.objCost1.SetActive(false);
			}

			if (!this.objCost2.activeSelf) {
				this.objCost2.SetActive(true);
			}

			int cost1 = cost / 10;
			int cost2 = cost % 10;

			imgCost2NumF.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost1);
			imgCost2NumL.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost2);

			// 1 단위
		} else {
			if (!this.objCost1.activeSelf) {
				this.objCost1.SetActive(true);
			}
			if (this.objCost2.activeSelf) {
				this.objCost2.SetActive(false);
			}

			imgCost1Num.sprite = AtlasMgr.getAtlasSprite(this.mainAtlasKey,"r"+cost);
		}

		this.imgArmy.enabled = true;
		if(this.curModel.getArmyType() == 0) {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, 0);
		} else {
			this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( this.mainAtlasKey, this.curModel.getArmyType());
		}

		this.imgframe.sprite = AtlasMgr.getSpriteFrameDeploy( this.mainAtlasKey, this.curModel.grade-1);
		this.imgframe.enabled = true;

		TextureLoader.reqCount++;
		TextureLoader.request("CardBase", this.curModel.image, ImageLoader.procImgMain, imgChar, "png");

		this.imgGradeBg.sprite = AtlasMgr.getSpriteGradeBg( this.mainAtlasKey, this.curModel.grade-1);
		this.imgGradeBg.enabled = true;

		this.imgRein1.enabled = false;
		this.imgRein2.enabled = false;
	}

	/// <summary>
	/// 클릭 이벤트 메서드입니다.
	/// </summary>
	public void onClick()
	{
		// Only plays the click sound; no slot state changes.
		SoundManager.playSound(SoundManager.Ch.UI, "click");
	}

	/// <summary>
	/// 파괴
	/// </summary>
	public void End()
	{
	}

	/// <summary>
	/// Returns 0 after Clear or before any Build that found a model.
	/// </summary>
	public int getCardInfo()
	{
		return this.curCardId;
	}

	public Card getCardInfoObj()
	{
		return this.curCard;
	}

	public void setDeployStstus(bool value)
	{
		this.statusDeploy = value;
	}

	public bool getDeployStstus()
	{
		return this.statusDeploy;
	}

	/// <summary>
	/// 전체영역 덮어씌우기
	/// </summary>
	public void setViewCover()
	{
		// Shows only the cover; the change button keeps its current state.
		this.objCover.SetActive(true);
	}

	// 하위에 버튼 보여줌
	public void setViewBtn()
	{
		// Cover and change button are shown together, and seHideBtn hides both.
		this.objCover.SetActive(true);
		this.btnChange.gameObject.SetActive(true);
	}

	public void seHideBtn()
	{
		this.objCover.SetActive(false);
		this.btnChange.gameObject.SetActive(false);
	}

	public void setViewBottomName()
	{
		// Reads curModel, so the name reflects the last Build variant that found a model; with
		// none, the text is emptied.
		if (this.curModel == null) {
			this.textDetail.text = string.Empty;
			return;
		}
		this.textDetail.text = ConstMsg.getCardNameByGrade(this.curModel.name1, this.curModel.grade);
	}
	/// <summary>
	/// 출전편성 경계선 표시 (출전덱 제외하는배역할)
	/// </summary>
	public void setOutline()
	{
		// Only Clear disables the outline again.
		this.imgOutLine.enabled = true;
	}
}
