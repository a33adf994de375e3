/*
 * Collects a new guild's name, description, type and public setting and sends them through
 * GuildLogic.reqGuildMake, closing the popup when the request completes. curType and curPublic are
 * 1-based indexes into btnTypes and btnPublic. procType and procPublic hide every button in their
 * group, then show only the one at the current index, so each group shows exactly one button. The
 * click handlers just update the index and rerun that step.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildMakePopup : MonoBehaviour {
	private Popup basePopup;
	public InputField inputName;
	public InputField inputDetail;
	public GameObject obhGaugeW;
	public GameObject obhGaugeC;
	public GameObject obhGaugeO;
	public RawImage imgGaugeW;
	public RawImage imgGaugeC;
	public RawImage imgGaugeO;
	public Mask maskGaugeW;
	public Mask maskGaugeC;
	public Mask maskGaugeO;
	public Text textPerW;
	public Text textPerC;
	public Text textPerO;
	public Button[] btnTypes;
	public Button[] btnPublic;
	public Text textMakePrice;

	private int curType;
	private int curPublic;

	public GuildMakePopup() {
	}

	private void Clear() {
		obhGaugeW.SetActive(false);
		obhGaugeC.SetActive(false);
		obhGaugeO.SetActive(false);

		imgGaugeW.enabled = false;
		imgGaugeC.enabled = false;
		imgGaugeO.enabled = false;
		textPerW.enabled = false;
		textPerC.enabled = false;
		textPerO.enabled = false;

		initTypeBtnInit();
		initPublicBtnInit();
		textMakePrice.enabled = false;

		inputName.text = string.Empty;
		inputDetail.text = string.Empty;
	}

	private void onStart() {
		if(basePopup==null) {
			basePopup = GetComponent<Popup>() as Popup;
		}
	}

	private void OnEnable() {
		onStart();

		inputName.text = string.Empty;
		inputDetail.text = string.Empty;

		object[] data = basePopup.getData().data;

		curType = PlayerData.get().getTypeLeast();
		// Public setting starts at index 1, which reaches the request as 0 because onClickMake
		// subtracts one.
		curPublic = 1;

		Build();
	}

	private void Build() {
		procType();
		procPublic();

		Player player = PlayerData.get();
		textMakePrice.text = Number.commaInt(Value.getValueInt("ValueGuildMake"));

		TextureLoader.loadComplete();
	}

	#region [type-public]
	private void initTypeBtnInit() {
		foreach(Button btn in btnTypes) {
			btn.gameObject.SetActive(false);
		}
	}

	private void initPublicBtnInit() {
		foreach(Button btn in btnPublic) {
			btn.gameObject.SetActive(false);
		}
	}

	private void procType() {
		initTypeBtnInit();
		// curType must lie in 1..btnTypes.Length; 0 or a larger value throws an index-out-of-range
		// exception.
		btnTypes[curType-1].gameObject.SetActive(true);
	}

	private void procPublic() {
		initPublicBtnInit();
		btnPublic[curPublic-1].gameObject.SetActive(true);
	}
	#endregion

	/// <summary>
	/// Splits a 145-unit bar into three shares of total, each segment getting an extra fixed 30.
	/// For example, one = 2 of total 4 gives p_1 = 0.5, the text "50%" and width 102.5. Percentages
	/// are truncated, so three equal thirds each show 33%. A total of 0 does not throw under float
	/// division; the shares become infinite or NaN.
	/// </summary>
	private void procMakeGauge(int one, int two, int three, int total) {
		float p_1 = (one*1f)/total;
		float p_2 = (two*1f)/total;
		float p_3 = (three*1f)/total;

		textPerW.text = (int)(p_1*100)+"%";
		textPerC.text = (int)(p_2*100)+"%";
		textPerO.text = (int)(p_3*100)+"%";

		RectTransform msk_w = maskGaugeW.GetComponent<RectTransform>() as RectTransform;
		RectTransform msk_c = maskGaugeC.GetComponent<RectTransform>() as RectTransform;
		RectTransform msk_o = maskGaugeO.GetComponent<RectTransform>() as RectTransform;

		RectTransform ob_w = obhGaugeW.GetComponent<RectTransform>() as RectTransform;
		RectTransform ob_c = obhGaugeC.GetComponent<RectTransform>() as RectTransform;
		RectTransform ob_o = obhGaugeO.GetComponent<RectTransform>() as RectTransform;

		float w_1 = 145f * p_1+30;
		float w_2 = 145f * p_2+30;
		float w_3 = 145f * p_3+30;

		// Positions are copied before any resizing. ob_c then moves to ob_w's starting x plus w_1,
		// placing the second segment after the first, and the middle mask is set onto the first
		// mask's starting position.
		Vector3 w_msk_pos = new Vector3(msk_w.position.x,msk_w.position.y,msk_w.position.z);
		Vector3 c_pos = new Vector3(ob_w.position.x,ob_w.position.y,ob_w.position.z);
		
		ob_w.sizeDelta = new Vector2(w_1,ob_w.sizeDelta.y);
		ob_c.position = new Vector3(c_pos.x + w_1,c_pos.y,c_pos.z);
		ob_c.sizeDelta = new Vector2(w_2,ob_c.sizeDelta.y);
		ob_o.sizeDelta = new Vector2(w_3,ob_o.sizeDelta.y);

		msk_w.sizeDelta = new Vector2(w_1,msk_w.sizeDelta.y);
		msk_c.position = new Vector3(w_msk_pos.x,w_msk_pos.y,w_msk_pos.z);
		msk_o.sizeDelta = new Vector2(w_3,msk_o.sizeDelta.y);
	}

	public void onClickType(int type) {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		curType = type;
		procType();
	}

	public void onClickPublic(int isPublic) {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		curPublic = isPublic;
		procPublic();
	}

	public void onClose() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		onEnd();
		basePopup.closePopup();
	}

	private void onEnd() {
	}

	public void onClickMake() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// Type is sent 1-based as chosen, while the public setting is converted to 0-based.
		GuildLogic.reqGuildMake(curType,curPublic-1,inputName.text,inputDetail.text,onClose);
	}
}
