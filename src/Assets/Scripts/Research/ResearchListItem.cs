using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResearchListItem : MonoBehaviour
{
	/// <summary>
	/// 연구 텍스처.
	/// </summary>
	public Image imgIcon;

	/// <summary>
	/// 연구 레벨.
	/// </summary>
	public Text textLevel;

	/// <summary>
	///  연구 이름.
	/// </summary>
	public Text textTitle;

	/// <summary>
	/// 연구 설명.
	/// </summary>
	public Text textEffectName;

	/// <summary>
	/// 설명 1, 2 ~ 30,  60, 80 
	/// </summary>
	public Text textEffectValue;

	public Text textNeedValue;

	/// <summary>
	/// 연구 가격.
	/// </summary>
	public Text textPrice;

	/// <summary>
	/// 연구 업그레이드 버튼
	/// </summary>
	public Button btnLevelup;

	ResearchModel model; // 기반데이터 
	Research research; // 서버 데이터 

	public Image iconSilver; // max 일 경우 보이지 않도록.
	public Text btnName;

	public GameObject aniComplete;

	Action<int> callback;

	void Awake ()
	{
		// Clear runs before the listener is added, so canClick starts false and clicks do nothing
		// until Build allows them.
		Clear();
		btnLevelup.onClick.AddListener(() => {
			onClickInfo();
		});
	}

	public void setCallback(Action<int> callback)
	{
		this.callback = callback;
	}

	/// <summary>
	/// 연구 텍스트 남는거 삭제.
	/// </summary>
	public void Clear()
	{
		textLevel.text = string.Empty;
		textTitle.text = string.Empty;
		textEffectName.text = string.Empty;
		textEffectValue.text = string.Empty;
		textNeedValue.text = string.Empty;
		textPrice.text = string.Empty;
		model = null;
		research = null;
		canClick = false;

		aniComplete.SetActive(false);
	}

	/// <summary>
	/// 레벨업 완료 이펙트
	/// </summary>
	public void playCompleteEffect()
	{
		StartCoroutine(playAndStop());
	}

	/// <summary>
	/// The effect shows for one second. StartCoroutine needs this object to be active.
	/// </summary>
	IEnumerator playAndStop()
	{
		aniComplete.SetActive(true);
		yield return new WaitForSeconds(1f);
		aniComplete.SetActive(false);
	}

	/// <summary>
	/// 연구 데이터에 따른 뿌려 줌. 레벨 같은 경우는 실제 내 값.
	/// </summary>
	/// <param name="researchModel">연구 데이터.</param>
	public void Build(ResearchModel researchModel)
	{
		aniComplete.SetActive(false);
		int level = 0;
		// 서버에서 날라온 데이터 체크.
		research = ResearchData.getPlayerResearch(researchModel.research_id);

		if(research != null)
		{
			level = research.level;
			textLevel.text = "LV " +level;
		}
		else 
		{
			textLevel.text = "LV " +level;
		}

		// The model is picked for the player's current level, and level 0 is used when the server
		// sent no record.
		model = ResearchData.getResearchModel(researchModel.research_id, level);

		ResearchModel nextModel = model.getNextModel();

		textTitle.text = model.name;

		textEffectName.text = model.effect_name;
		
		// No next model means the research is at max, so the button, price and silver icon are
		// turned off.
		if(nextModel == null)
		{
			if (model.chkPercentage())
			{
				// Percentage effects are stored as fractions, e.g. 0.25 shows as "25%".
				textEffectValue.text = ("" + model.effect * 100f ) + "%";
			}
			else 
			{
				textEffectValue.text = ""+ model.effect;
			}

			textNeedValue.text = "(" + L.get("ID_COMMON_CONST_MSG_RESEARCH_NEXT_MSG") +": MAX)";
			canClick = false;
			textPrice.text = ("MAX");
			btnLevelup.interactable = false;
			iconSilver.enabled = false;
			btnName.text = L.get("ID_COMMON_CONST_MSG_RESEARCH_BTN_NAME2");
		}
		else 
		{
			if (model.chkPercentage())
			{
				textEffectValue.text = ("" + model.effect * 100f) + "%";
				textNeedValue.text = "(" + L.get("ID_COMMON_CONST_MSG_RESEARCH_NEXT_MSG") + ": "+ nextModel.effect * 100f + "% " + ")";
			}
			else 
			{
				textEffectValue.text = ""+ model.effect;
				textNeedValue.text = "(" + L.get("ID_COMMON_CONST_MSG_RESEARCH_NEXT_MSG") + ": " + nextModel.effect + ")";
			}

			canClick = true;
			// next_cost on the current level's model is the price of reaching the next level.
			textPrice.text = (""+ Number.commaInt(model.next_cost));
			btnLevelup.interactable = true;
			iconSilver.enabled = true;
			btnName.text = L.get("ID_COMMON_CONST_MSG_RESEARCH_BTN_NAME1");
		}
	}
	bool canClick = false;
	/// <summary>
	/// 연구 레벨 업 서버 요청
	/// </summary>
	public void onClickInfo()
	{
		// canClick is false after Clear and at max level, so those states send no request.
		if(! canClick) return;
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		if(model != null) 
		{
			// 실제 서버로직.
			PlayerLogic.doResearch(model.research_id);
		}
	}

	/// <summary>
	/// Raises the end event.
	/// </summary>
	public void OnEnd()
	{
		Clear();
		// Dropping the callback keeps a reused item from calling into an old owner.
		callback = null;
	}
}
