/*
 * Shows one synthesis result: the model's artwork, frame and name, then the dropped cards in as
 * many slots as exist. Build runs InitSlot and Clear first, so repeated calls start from hidden,
 * emptied slots. InitSlot caches the ArmyInfoSlot components once and returns early on later
 * calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 합성 결과 : 합성 카드와 드랍된 유닛 카드
/// </summary>
class SynResult : MonoBehaviour {

	public RawImage imgResultIcon;
	public Image imgResultFrame;
	public Text textResultName;

	public GameObject[] objResultSlots;		// 드랍 카드 슬롯
	private ArmyInfoSlot[] resultSlots;

	// -------------------------------------------- 
	// 결과 슬롯 초기화
	// -------------------------------------------- 
	public void InitSlot() {
		if (resultSlots != null) return;

		resultSlots = new ArmyInfoSlot[objResultSlots.Length];
		for (int i = 0; i < objResultSlots.Length; i++) {
			resultSlots[i] = objResultSlots[i].GetComponent<ArmyInfoSlot>();
			resultSlots[i].Init();
			resultSlots[i].Clear();
		}
	}

	void Clear() {
		imgResultIcon.enabled = false;
		imgResultFrame.enabled = false;
		textResultName.text = string.Empty;

		// Clear needs resultSlots, so it must follow InitSlot, as Build does.
		foreach (ArmyInfoSlot slot in resultSlots) {
			slot.Clear();
			if (slot.gameObject.activeSelf) slot.gameObject.SetActive(false);
		}
	}

	// -------------------------------------------- 
	// 합성 결과 표시
	// -------------------------------------------- 
	public void Build(SynthesisModel model, List<Card> resultList) {
		InitSlot();
		Clear();

		// A null model leaves everything cleared and hidden.
		if (model == null) return;

		// For example, card_type "unit" with grade 4 gives "unit_4" and "syn_frame_4".
		string artwork = model.card_type + "_" + model.card_grade;
		string frame = "syn_frame_" + model.card_grade;

		TextureLoader.reqCount++;
		TextureLoader.request("COMMON", artwork, ImageLoader.procImgMain, imgResultIcon, "jpg");
		imgResultFrame.sprite = AtlasMgr.getAtlasSprite("card_main", frame);
		imgResultFrame.enabled = true;

		textResultName.text = model.name;

		// 드랍된 카드
		int idx = 0;
		foreach (Card card in resultList) {
			// Cards beyond the last slot are not shown, and slots past the last card stay hidden
			// from Clear.
			if (idx >= resultSlots.Length) break;

			ArmyInfoSlot slot = resultSlots[idx];
			slot.gameObject.SetActive(true);
			slot.Build(card.card_id);
			idx++;
		}

		TextureLoader.loadComplete();
	}
}
