/*
 * Edits the player's own guild: type, public setting, intro, notice and mascot image, plus the
 * request to take over the master's authority. Build reloads every field from GuildData.guild and
 * is the callback of both the modify and the authority requests, so the popup refreshes from
 * stored guild data after each one. curType, curPublic and curImageIdx hold the pending choices
 * until doClickMod sends them. isValidImg records whether the shown image is unlocked at the
 * guild's level and gates the save.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildManagePopup : MonoBehaviour {
	private Popup basePopup;
	public Button btnLeft;
	public Button btnRight;

	public RawImage imgChar;
	public RawImage imgLock;

	public InputField inputIntro;
	public InputField inputNotice;
	
	public Button[] btnTypes;
	public Button[] btnPublic;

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

	public Text textSubMaster;
	public Button btnAuth;

	private int curType;
	private int curPublic;
	private int curImageIdx;
	private int isValidImg;

	public GuildManagePopup() {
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
		textSubMaster.enabled = false;

		inputIntro.text = string.Empty;
		inputNotice.text = string.Empty;

		imgChar.enabled = false;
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
	#endregion

	private void onStart() {
		if(basePopup==null) {
			basePopup = GetComponent<Popup>() as Popup;
		}
	}

	private void OnEnable() {
		onStart();

		object[] data = basePopup.getData().data;

		Build();
	}

	private void Build() {
		Player player = PlayerData.get();
		Guild guild = GuildData.guild;

		curType = guild.type;
		// is_public is stored 0-based while the button index is 1-based, hence the +1 here and the
		// -1 when sending in doClickMod.
		curPublic = guild.is_public+1;
		curImageIdx = GuildData.getImageIdx(guild.image);

		procType();
		procPublic();
		procImg();

		inputIntro.text = guild.intro;
		inputNotice.text = guild.notice;

		PlayerGuild pg_master = GuildData.getMasterMember();
		// The master's last login appears in textSubMaster in whole days, with 1 day or less shown
		// as the today label. The authority button is enabled only for a grade 2 player whose
		// master has been away over 14 days, for example 15. Grade 3 is always disabled, and with
		// no master the button keeps its previous state.
		if(pg_master!=null) {
			int last_login = ClientTime.getTimeCurDiff(pg_master.last_login_at);
			int d_day = last_login / 86400;
			if(d_day > 1) {
				textSubMaster.enabled = true;
				textSubMaster.text = d_day+L.get("ID_COMMON_CONST_MSG_DAY_NAME");
			} else {
				textSubMaster.enabled = true;
				textSubMaster.text = L.get("ID_COMMON_CONST_MSG_TODAY_NAME");
			}
			
			if(GuildData.player_guild.grade==3) {
				btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnAuth.interactable = false;
			} else if(d_day>14 && GuildData.player_guild.grade==2) {
				btnAuth.GetComponent<Image>().material = null;
				btnAuth.interactable = true;
			} else {
				btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnAuth.interactable = false;
			}
		}

		TextureLoader.loadComplete();
	}

	private void procType() {
		initTypeBtnInit();
		btnTypes[curType-1].gameObject.SetActive(true);
	}
	
	private void procPublic() {
		initPublicBtnInit();
		btnPublic[curPublic-1].gameObject.SetActive(true);
	}

	private void procImg() {
		GuildModel model = GuildData.getModel(curImageIdx);
		// An image index is unlocked up to the guild level: index 3 in a level 5 guild is usable,
		// while index 6 is drawn gray with the lock icon and blocks saving. The texture is
		// requested either way, so locked images still appear, grayed.
		TextureLoader.request("CharacterSD",model.image+"_sd",ImageLoader.procImgMain,imgChar,"png");
		if(curImageIdx<=GuildData.guild.level) {
			isValidImg = 1;
			imgChar.material = null;
			imgLock.enabled = false;
		} else {
			isValidImg = 0;
			imgChar.material = ImageLoader.grayMaterial;
			imgLock.enabled = true;
		}
	}

	/// <summary>
	/// Same three-share layout as in the creation popup: each share of total scales 145 units plus
	/// a fixed 30, and percentages are truncated toward zero.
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

	public void onClickRight() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Index stays within 1..maxGuildLevel; a step past the top puts the index back and skips
		// procImg, so the image is not reloaded.
		curImageIdx++;
		if(curImageIdx>GuildData.maxGuildLevel) {
			curImageIdx = GuildData.maxGuildLevel;
			return;
		}
		procImg();
	}

	public void onClickLeft() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Mirror of onClickRight at the lower bound of 1.
		curImageIdx--;
		if(curImageIdx<1) {
			curImageIdx = 1;
			return;
		}
		procImg();
	}

	private void onEnd() {
	}

	public void doClickMod() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// A locked image blocks the whole save with a notice, even when only the text, type or
		// public setting changed.
		if(isValidImg<1) {
			GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_MOD_ERROR_MASCOT"));
			return;
		}
		// Notice is passed before intro, and the public index goes back to 0-based.
		GuildLogic.reqGuildMod(curType,curPublic-1,inputNotice.text,inputIntro.text,curImageIdx,Build);
	}

	public void onClickAuthMaster() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GuildLogic.reqAuthMaster(Build);
	}
}
