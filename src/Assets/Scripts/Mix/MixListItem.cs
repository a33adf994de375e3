/*
 * Drives one row of the card-merge list, where each row shows a merge recipe's result, its
 * material slots and a merge button. Init wires each material slot once, and Build redraws the row
 * from a MixModel. Build stores the per-slot required counts in reqCountArray, and
 * onSelectComplete reads them back when the player puts a chosen card into a slot. Tapping a slot
 * opens the "mix_select" popup and reports this row's model id through the rebuild callback.
 * ReBuild then redraws every other row whose model id differs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;


/// <summary>
/// 합성 리스트 아이템.
/// </summary>
class MixListItem : MonoBehaviour
{
	/// <summary>
	/// 합성 결과 등급에 맞는 배경 이미지 ( 유닛 카드용 )
	/// </summary>
	public Sprite[] imgMixResult;

	/// <summary>
	/// 합성 결과 등급에 맞는 배경 이미지 ( 스크롤 카드용 )
	/// </summary>
	public Image imgBgGrade;

	/// <summary>
	/// 합성 결과 슬롯
	/// </summary>
	public MixLastSlot slotLastResultArmy;

	/// <summary>
	/// 합성 결과 슬롯
	/// </summary>
	public MixScrollSlot slotLastResultScroll;

	/// <summary>
	/// 합성 버튼
	/// </summary>
	public Button btnMix;

	/// <summary>
	/// 합성 버튼 > 텍스트
	/// </summary>
	public Text textBtn;

	/// <summary>
	/// 합성 버튼 > 스크롤
	/// </summary>
	public Button btnMixScroll;

	/// <summary>
	/// 합성 버튼 > 텍스트
	/// </summary>
	public Text textBtnScroll;

	/// <summary>
	/// 합성 버튼 > 코스트
	/// </summary>
	public Text textBtnCostScroll;

	/// <summary>
	/// 합성 재료 슬롯 모음
	/// </summary>
	public MixMatSlot[] slots;

	/// <summary>
	/// + 이미지 모음
	/// </summary>
	public GameObject[] objPlus;

	/// <summary>
	/// 합성 데이터.
	/// </summary>
	MixModel model;

	public Animator aniBtn;

	/// <summary>
	/// Guards Init so slot callbacks and indices are wired only on the first call, however many
	/// times the row is reused.
	/// </summary>
	bool isSet = false;

	/// <summary>
	/// 합성 리스트 빌드
	/// </summary>
	public void Init()
	{
		if(! isSet)
		{
			slotLastResultArmy.Init();
			slotLastResultScroll.Init();

			// Each slot learns its position, so a selection can report back which slot it came
			// from.
			int nI = 0;
			foreach(MixMatSlot slot in slots)
			{
				slot.Init();
				slot.setSelectCall(onMixSelect);
				slot.setSlotIdx(nI++);
			}
			
			foreach(GameObject objPl in objPlus) 
			{
				objPl.SetActive(false);
			}
			isSet = true;
		}
	}

	/// <summary>
	/// 합성 리스트 종료
	/// </summary>
	public void Clear()
	{
		slotLastResultArmy.Clear();
		slotLastResultScroll.Clear();

		foreach(MixMatSlot slot in slots)
		{
			slot.Clear();
		}
		
		imgBgGrade.enabled = false;
	}

	/// <summary>
	/// 합성 리스트 빌드
	/// </summary>
	public void Build(MixModel model)
	{
		// Clear resets both result slots and all material slots, so a reused row shows nothing
		// from its previous model.
		Clear();

		this.model = model;

		// A result_type of 1 shows a unit card result; any other value shows a scroll result built
		// from result_type and get_count.
		if (model.result_type == 1)
		{
			Card card = CardData.get(model.result_card);

			// If the player does not own the result card, a placeholder Card carrying only the id
			// is used so the slot can still draw it.
			if (card == null)
			{
				card = new Card();
				card.card_id = model.result_card;
			}

			if (!slotLastResultArmy.gameObject.activeSelf)
					slotLastResultArmy.gameObject.SetActive(true);
			if (slotLastResultScroll.gameObject.activeSelf)
					slotLastResultScroll.gameObject.SetActive(false);

			slotLastResultArmy.Build(card.card_id);
			slotLastResultArmy.BuildMixResult();

		}

		// 스크롤일 경우
		else 
		{
			if (slotLastResultArmy.gameObject.activeSelf)
					slotLastResultArmy.gameObject.SetActive(false);
			if (! slotLastResultScroll.gameObject.activeSelf)
					slotLastResultScroll.gameObject.SetActive(true);

			slotLastResultScroll.Build(model.result_type, model.get_count);
		}

		// Background sprite is picked by grade offset by 3; for example, grade 3 uses
		// imgMixResult[0] and grade 5 uses imgMixResult[2].
		imgBgGrade.sprite = imgMixResult[model.grade - 3];
		imgBgGrade.enabled = true;

		foreach(MixMatSlot slot in slots)
		{
			if(slot.gameObject.activeSelf)
				slot.gameObject.SetActive(false);
		}

		foreach(GameObject objPl in objPlus) 
		{
			if(objPl.activeSelf)
				objPl.SetActive(false);
		}

		List<int> reqCardList = model.reqCardList;

		int i = 0;
		// Starts true and turns false if any requirement fails, which decides whether the merge
		// button is enabled.
		bool chk = true;

		foreach( int cardIndex in reqCardList )
		{
			// Required cards fill the slots in list order, so slot i shows reqCardList[i].
			MixMatSlot slot = slots[i];
			slot.gameObject.SetActive(true);
			Card card = null;

			int haveCount = 0;
			int reqCount = 0;

			// grade가 음수일 경우 등급별 카드를 등록해야 한다.
			if(cardIndex < 0)
			{
				// A negative entry names a grade of cards rather than one card; the slot is built
				// with the negated grade, and haveCount stays 0.
				GradeCardModel gradeModel = CardData.getGradeCardModel(cardIndex);
				reqCount = model.reqCardCountDict[cardIndex];
				slot.Build(-(gradeModel.grade));
				slot.BuildMix(reqCount);
			}
			else 
			{
				CardModel cardModel = CardData.getModel(cardIndex);
				card = CardData.get(cardModel.id);

				if (card == null)
				{
					card = new Card();
					card.card_id = cardModel.id;
				}
				else
				{
					haveCount = card.getRealCount();
				}

				reqCount = model.reqCardCountDict[cardModel.id];
				slot.Build(card.card_id);
				slot.BuildMix(reqCount);


				// An owned or placeholder card below reinforce level 5 blocks the merge even when
				// enough copies are held.
				if(card.reinforce < 5)
				{
					chk = false;
				}
			}

			// Kept so onSelectComplete can redraw the slot's count after a card is picked for it.
			reqCountArray[i] = reqCount;
			// The count label is red when short and green otherwise; for example, 1 held of 3
			// needed shows a red "1/3".
			if(haveCount < reqCount)
			{
				chk = false;
				slot.setReqLevel("<color=#f30006>" + haveCount + "</color>/<color=#3c392a>" + reqCount + "</color>" );
			}
			else 
			{
				slot.setReqLevel("<color=#c2ff2f>" + haveCount + "</color>/<color=#3c392a>" + reqCount + "</color>" );
			}

			i++;
		}

		// One plus sign goes between each pair of materials, so 3 materials light objPlus[0] and
		// objPlus[1].
		int length = reqCardList.Count;
		length--;

		if(length > 0)
		{
			for(int j = 0; j < length; j++)
			{
				objPlus[j].SetActive(true);
			}
		}

		if(model.result_type == 1)
		{
			btnMixScroll.gameObject.SetActive(false);
			btnMix.gameObject.SetActive(true);

			if(chk)
			{
				textBtn.text = "<color=#ffffff> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME1") + " </color>";
				// A null material restores the button's default look, and the gray material marks
				// it as unusable.
				btnMix.gameObject.GetComponent<Image>().material = null;
				btnMix.interactable = true;
			}
			else 
			{
				textBtn.text = "<color=#ffb0b0> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME2") + " </color>";
				btnMix.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnMix.interactable = false;
			}
		}
		else 
		{
			btnMixScroll.gameObject.SetActive(true);
			btnMix.gameObject.SetActive(false);

			textBtnCostScroll.text = "" + model.cost;

			if(chk)
			{
				textBtnScroll.text = "<color=#ffffff> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME1") + " </color>";
				btnMixScroll.gameObject.GetComponent<Image>().material = null;
				btnMixScroll.interactable = true;
			}
			else 
			{
				textBtnScroll.text = "<color=#ffb0b0> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME2") + " </color>";
				btnMixScroll.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnMixScroll.interactable = false;
			}
		}
	}

	/// <summary>
	/// 합성 클릭
	/// </summary>
	public void onClickMix()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		int slotCalc = 0;

		// Joins getCardDeploy of the first four slots with commas; for example, values 12, 7, 0, 0
		// give "12,7,0,0", which is passed to the "mix_info" popup along with the model.
		StringBuilder matData = new StringBuilder();

		for(slotCalc = 0; slotCalc < 4; slotCalc++)
		{
			MixMatSlot slot = slots[slotCalc];
			int cardIdx = slot.getCardDeploy();

			if(slotCalc > 0)
			{
				matData.Append(",");
			}

			matData.Append( cardIdx );
		}

		GameView.loadPopupSimple("mix_info" ,new object[] { model, matData.ToString() });
	}

	/// <summary>
	/// 스크롤 합성 클릭
	/// </summary>
	public void onClickMixScroll()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple("mix_info" ,new object[] { model, string.Empty });
	}

	void doScrollMix()
	{
	}

	/// <summary>
	/// 합성 출력 - 합성 종료
	/// </summary>
	public void End()
	{
	}

	/// <summary>
	/// 합성 선택 슬롯.
	/// </summary>
	/// <param name="slotIdx">슬롯 인덱스.</param>
	/// <param name="destGrade">목표 등급 정보</param>
	/// <param name="reqCount">요구 카드 개수.</param>
	public void onMixSelect(int slotIdx, int destGrade, int reqCount )
	{
		// Collects the getCardDeploy values above 0 from every other slot and passes them to the
		// popup as the selected map.
		Dictionary<int, bool> selected = new Dictionary<int, bool>();
		int i = 0;

		for(i = 0; i < 4; i++)
		{
			if(slotIdx != i)
			{
				MixMatSlot targetSlot = slots[i];
				// 실제 인덱스.
				int selectCardDeploy = targetSlot.getCardDeploy();

				if(selectCardDeploy > 0)
				{
					selected.Add(selectCardDeploy, true);
				}
			}
		}

		// Tells the owner that this row is being edited; the owner can then call ReBuild on the
		// other rows.
		if (onReBuildSlotCallback != null)
			onReBuildSlotCallback(model.id);
		
		// The popup receives onSelectComplete and the slot index, so the picked card comes back to
		// the slot that opened it.
		GameView.loadPopupSimple("mix_select" ,new object[] { destGrade, reqCount, selected, slotIdx, new Action<int, Card>(onSelectComplete) });
	}

	int[] reqCountArray = new int[4];

	/// <summary>
	/// 카드 선택 완료.
	/// </summary>
	public void onSelectComplete(int selectIdx, Card selectCard )
	{
		// Redraws only the chosen slot, using the required count that Build stored for it.
		MixMatSlot slot = slots[selectIdx];
		slot.Clear();

		int reqCount = reqCountArray[selectIdx];
		slot.Build(selectCard.card_id);
		slot.BuildMix(reqCount);

		if(selectCard.getRealCount() < reqCount)
		{
			slot.setReqLevel("<color=#f30006>" + selectCard.getRealCount() + "</color>/<color=#3c392a>" + reqCount + "</color>" );
		}
		else 
		{
			slot.setReqLevel("<color=#c2ff2f>" + selectCard.getRealCount() + "</color>/<color=#3c392a>" + reqCount + "</color>" );
		}

		bool chk = true;

		// Rechecks every active slot against its stored requirement and stops at the first slot
		// that fails.
		for(int cnt = 0; cnt < 4; cnt++)
		{
			MixMatSlot loopSlot = slots[cnt];

			if(loopSlot.gameObject.activeSelf)
			{
				if (!loopSlot.chkReq(reqCountArray[cnt]))
				{
					chk = false;
					break;
				}
			}
		}

		// After a selection, the unit-card merge button is always shown and the scroll button is
		// hidden.
		btnMixScroll.gameObject.SetActive(false);
		btnMix.gameObject.SetActive(true);

		if(chk)
		{
			textBtn.text = "<color=#ffffff> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME1") + " </color>";
			btnMix.gameObject.GetComponent<Image>().material = null;
			btnMix.interactable = true;
		}
		else 
		{
			textBtn.text = "<color=#ffb0b0> " + L.get("ID_COMMON_CONST_MSG_MIX_BTN_NAME2") + " </color>";
			btnMix.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnMix.interactable = false;
		}
	}

	/// <summary>
	/// Re builds the slot.
	/// </summary>
	/// <param name="modelId">Model identifier.</param>
	public void ReBuild(int modelId)
	{
		// Rebuilds this row from its stored model only when another row's id is reported, so the
		// row being edited keeps its selections.
		if (model != null && model.id != modelId) {
			Build (model);
		}
	}

	/// <summary>
	/// Drops the owner's callback when the row is destroyed.
	/// </summary>
	void OnDestroy()
	{
		onReBuildSlotCallback = null;
	}

	Action<int> onReBuildSlotCallback;

	public void setReBuildCallbac(Action<int> callback)
	{
		onReBuildSlotCallback = callback;
	}
}
