using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 덱 카드 슬롯 (카드 편성 페이지의 덱 / 보유 카드, 각성 팝업의 재료 카드)
/// </summary>
public class CharMain : MonoBehaviour
{
	public RawImage imgChar;			// 캐릭터
	public Image imgGradeBg;			// 등급 배경
	public Image imgFrame;				// 등급 프레임
	public Image imgArmy;				// 병종 아이콘
	public Text textCost;				// 코스트
	public Text textName;				// 레벨 + 이름
	public Image imgNew;				// 신규 카드
	public GameObject objRelation;		// 인연 레벨
	public Text textRelation;
	public Image imgOutLine;			// 외곽선
	public GameObject objEmpty;			// 빈 슬롯
	public GameObject objLock;			// 잠긴 슬롯
	public GameObject objDeploy;		// 배치 대기 표시
	public GameObject objAbleChange;	// 교체 버튼
	public GameObject objSelect;		// 선택 메뉴 (배치, 정보)
	public Animator aniSelect;			// 선택 연출

	// 튜토리얼 화살표
	public GameObject arrowSelect;
	public GameObject arrowSelectLevel;
	public GameObject arrowLevel;
	public GameObject arrowDeploy;
	public GameObject arrowTarget;

	// 각성 재료 요구 레벨
	public int reqAwakeLevel;

	/// <summary>
	/// Atlas key used for grade backgrounds, frames and army icons.
	/// </summary>
	private string mainAtlasKey = "card_main";

	private Card card;
	private int dir;				// 슬롯 위치 (덱 1~12, 선택카드 0)
	private int deck;				// 덱 번호
	private bool isLock;
	private bool isSelected;
	private bool statusDeploy;
	private int aniType;

	private Page_Card.callback_card callback;
	private System.Action clearCallback;

	/// <summary>
	/// 카드 콜백 설정. dir : 슬롯 위치, -1 : 배치 대기중 클릭, -10 : 배치 시작, -22 : 교체
	/// </summary>
	public void setCallback(Page_Card.callback_card callback, System.Action clearCallback)
	{
		this.callback = callback;
		this.clearCallback = clearCallback;
	}

	/// <summary>
	/// 초기화 (공백)
	/// </summary>
	public void initCard()
	{
		card = null;
		dir = 0;
		deck = 0;
		isLock = false;
		isSelected = false;
		statusDeploy = false;
		// initCard also zeroes reqAwakeLevel, so an awakening-material slot must set it again
		// after every init.
		reqAwakeLevel = 0;

		clearCard();

		imgNew.enabled = false;
		imgOutLine.enabled = false;
		objRelation.SetActive(false);
		objEmpty.SetActive(false);
		objLock.SetActive(false);
		objDeploy.SetActive(false);
		objAbleChange.SetActive(false);
		objSelect.SetActive(false);
		aniSelect.enabled = false;

		hidetArrow();
	}

	/// <summary>
	/// Materials are reset along with visibility so the grey material from procAwake does not carry
	/// over to the next card.
	/// </summary>
	void clearCard()
	{
		imgChar.enabled = false; imgChar.material = null;
		imgGradeBg.enabled = false; imgGradeBg.material = null;
		imgFrame.enabled = false; imgFrame.material = null;
		imgArmy.enabled = false; imgArmy.material = null;
		textCost.text = string.Empty;
		textName.text = string.Empty;
	}

	public void setCard(int dir, Card card, int deck)
	{
		this.dir = dir;
		this.card = card;
		this.deck = deck;
	}

	public Card getCard()
	{
		return card;
	}

	public int getDir()
	{
		return dir;
	}

	/// <summary>
	/// 카드 정보 표시
	/// </summary>
	public void updateCard()
	{
		// Clears first. A null card or an unknown model therefore leaves a blank slot and does not
		// touch objEmpty or objLock.
		clearCard();
		imgNew.enabled = false;

		if (card == null)
		{
			return;
		}

		CardModel model = CardData.getModel(card.card_id);
		if (model == null)
		{
			return;
		}

		objEmpty.SetActive(false);
		objLock.SetActive(false);
		isLock = false;

		// 보유하지 않은 카드(레벨 0)는 모델 등급
		int grade = model.grade;
		// Unowned cards (level 0) use the model grade. Grades are 1-based and index the atlas as
		// grade - 1.
		if (card.level > 0)
		{
			grade = card.getGrade();
		}

		imgGradeBg.sprite = AtlasMgr.getSpriteGradeBg(mainAtlasKey, grade - 1);
		imgGradeBg.enabled = true;
		imgFrame.sprite = AtlasMgr.getSpriteFrame(mainAtlasKey, grade - 1);
		imgFrame.enabled = true;
		imgArmy.sprite = AtlasMgr.getSpriteArmyIcon(mainAtlasKey, model.getArmyType());
		imgArmy.enabled = true;

		TextureLoader.reqCount++;
		TextureLoader.request("CardBase", model.getImage(0), ImageLoader.procImgMain, imgChar, "png");

		textCost.text = model.getCost().ToString();

		StringBuilder sb = new StringBuilder();
		if (card.level > 0)
		{
			sb.Append("LV ").Append(card.level).Append(" ");
		}
		sb.Append(model.name1);
		textName.text = ConstMsg.getCardNameByGrade(sb.ToString(), grade);

		// The New badge only appears on owned cards.
		if (card.level > 0 && CardData.chkCardOneNew(card.card_id))
		{
			imgNew.enabled = true;
		}
	}

	/// <summary>
	/// 인연 레벨 표시
	/// </summary>
	public void viewRelation()
	{
		objRelation.SetActive(false);

		// Relation level is shown only for owned cards whose model has is_relation above zero.
		if (card == null || card.level <= 0)
		{
			return;
		}

		CardModel model = CardData.getModel(card.card_id);
		if (model != null && model.is_relation > 0)
		{
			objRelation.SetActive(true);
			textRelation.text = card.relation_level.ToString();
		}
	}

	/// <summary>
	/// 카드가 없는 슬롯. 0 : 빈 슬롯, 1 : 잠긴 슬롯
	/// </summary>
	public void viewLickOrEmpty(int type)
	{
		// Any type other than 1 is treated as an empty slot.
		isLock = (type == 1);
		objLock.SetActive(isLock);
		objEmpty.SetActive(!isLock);
	}

	public void setOutLine(int type)
	{
		imgOutLine.enabled = (type > 0);
	}

	/// <summary>
	/// 배치 대기 상태
	/// </summary>
	public void setStatusDeploy(bool value)
	{
		statusDeploy = value;
		// Locked slots never show the deploy marker, even while statusDeploy is set.
		objDeploy.SetActive(value && !isLock);
	}

	/// <summary>
	/// 배치할 수 있는 빈 슬롯인지
	/// </summary>
	public bool chkSelected()
	{
		return card == null && !isLock;
	}

	/// <summary>
	/// 레벨업 할 수 있는 카드인지 (최대 레벨이 아니고 은화가 충분)
	/// </summary>
	public bool chkLevelAble()
	{
		// This checks level cap and silver only, not accumulated exp. Unowned cards and max level
		// (next_exp -1) return false.
		if (card == null || card.level <= 0)
		{
			return false;
		}

		if (card.next_exp == -1)
		{
			return false;
		}

		return PlayerData.player.silver >= card.up_cost;
	}

	/// <summary>
	/// 선택 카드 (확대) 표시
	/// </summary>
	public void setSelected()
	{
		isSelected = true;
		objSelect.SetActive(true);
	}

	/// <summary>
	/// 선택 연출 시작. 1 : 오른쪽 끝 열, 2 : 그 외
	/// </summary>
	public void preAni(int type)
	{
		aniType = type;
		aniSelect.enabled = true;
		// Rebind restarts the select animation from its first frame.
		aniSelect.Rebind();
	}

	public void hideAni()
	{
		aniSelect.enabled = false;
		isSelected = false;
		objSelect.SetActive(false);
	}

	public void viewAbleChange()
	{
		objAbleChange.SetActive(true);
	}

	public void hideAbleChange()
	{
		objAbleChange.SetActive(false);
	}

	/// <summary>
	/// 각성 재료 : 요구 레벨 미달이면 회색
	/// </summary>
	public void procAwake()
	{
		if (card == null)
		{
			return;
		}

		Material mat = null;
		// Unowned cards are always greyed, even when reqAwakeLevel is 0.
		if (card.level <= 0 || card.level < reqAwakeLevel)
		{
			mat = ImageLoader.grayMaterial;
		}

		imgChar.material = mat;
		imgGradeBg.material = mat;
		imgFrame.material = mat;
		imgArmy.material = mat;
	}

	// 튜토리얼 화살표
	public void viewSelectArrow()
	{
		arrowSelect.SetActive(true);
	}

	public void viewSelectLevelArrow()
	{
		arrowSelectLevel.SetActive(true);
	}

	public void hideSelectLevelArrow()
	{
		arrowSelectLevel.SetActive(false);
	}

	public void viewLevelArrow()
	{
		arrowLevel.SetActive(true);
	}

	public void viewDeployArrow()
	{
		arrowDeploy.SetActive(true);
	}

	public void viewTargetArrow()
	{
		arrowTarget.SetActive(true);
	}

	public void hidetArrow()
	{
		arrowSelect.SetActive(false);
		arrowSelectLevel.SetActive(false);
		arrowLevel.SetActive(false);
		arrowDeploy.SetActive(false);
		arrowTarget.SetActive(false);
	}

	/// <summary>
	/// 카드 클릭
	/// </summary>
	public void onClick()
	{
		// Checks run in order: locked slots ignore clicks, deploy-wait takes precedence over
		// everything else, an empty slot calls clearCallback, and a filled slot reports its dir.
		if (callback == null || isLock)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		if (statusDeploy)
		{
			callback(-1, this);
			return;
		}

		if (card == null)
		{
			if (clearCallback != null)
			{
				clearCallback();
			}
			return;
		}

		callback(dir, this);
	}

	/// <summary>
	/// 선택 메뉴 > 배치
	/// </summary>
	public void onClickDeploy()
	{
		if (callback == null || card == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		callback(-10, this);
	}

	/// <summary>
	/// 교체 버튼
	/// </summary>
	public void onClickChange()
	{
		if (callback == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		callback(-22, this);
	}

	/// <summary>
	/// 선택 메뉴 > 카드 정보 (레벨업)
	/// </summary>
	public void onClickInfo()
	{
		if (card == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		CardModel model = CardData.getModel(card.card_id);
		// Only model type "army" opens CardInfo. Every other type opens artifice_info.
		if (model.type == "army")
		{
			GameView.loadPopupSimple("CardInfo", card);
		}
		else
		{
			GameView.loadPopupSimple("artifice_info", card);
		}
	}
}
