/*
 * Shows what a mix recipe produces and what it costs, and starts the mix on confirm. On enable it
 * reads a MixModel and an extra string from the popup data and hides both result slots. Build then
 * shows one of them: result_type 1 is an army card in armySlot with an "LV1" name and the silver
 * icon, and any other type is a scroll in scrollSlot with the powder icon. doMixArmy uses the same
 * type check to pick the request and closes the popup without waiting.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MixInfoPopup : MonoBehaviour {
	public MixMatSlot armySlot;
    public MixScrollSlot scrollSlot;
    public Text textArmyName;
	public Text textPrice;
    public Image imgSilver;
    public Image imgPowder;

	private Popup basePopup;
	private System.Action callback;
    
    /// <summary>
    /// Second popup data element, passed unchanged to CardLogic.doMix for army mixes only.
    /// </summary>
    private string paramStr;
	private MixModel model;

    /// <summary>
    /// The slots are initialised once in Awake, before any OnEnable builds into them.
    /// </summary>
    void Awake() {
        armySlot.Init();
        scrollSlot.Init();
        basePopup = GetComponent<Popup>();
    }

    private void Clear() {
        armySlot.gameObject.SetActive(false);
        scrollSlot.gameObject.SetActive(false);
        textArmyName.text = string.Empty;
        textPrice.text = string.Empty;
        imgSilver.enabled = false;
        imgPowder.enabled = false;
    }

    void OnEnable() {
		model = null;
		object[] data = basePopup.getData().data;
		// The model must be the first data element; Build reads it without a null check.
		model = data[0] as MixModel;
        paramStr = data[1] as string;
        Clear();
		Build();
        TextureLoader.loadComplete();
    }

	public void Build() {
        if (model.result_type == 1) {
            armySlot.gameObject.SetActive(true);
            armySlot.Clear();
            armySlot.Build(model.result_card);
            armySlot.setClickable(false);
            StringBuilder pSb = new StringBuilder();
            CardModel tArmyModel = CardData.getModel(model.result_card);
            pSb.Append("LV1 ").Append(tArmyModel.name1);
            // The "LV1 " prefix is added before the grade-based formatting, so the displayed name
            // always shows level one.
            textArmyName.text = ConstMsg.getCardNameByGrade(pSb.ToString(), tArmyModel.grade);
            imgSilver.enabled = true;
        } else {
            scrollSlot.gameObject.SetActive(true);
            scrollSlot.Clear();
            scrollSlot.Build(model.result_type, model.get_count);
            imgPowder.enabled = true;
        }
        textPrice.text = Number.commaInt(model.cost);
    }

    public void doMixArmy() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
        if (model.result_type == 1) {
            CardLogic.doMix(model.id, null, paramStr);
        } else {
            CardLogic.doMixScroll(model.id);
        }
        basePopup.closePopup();
    }
	
	public void onClose() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
