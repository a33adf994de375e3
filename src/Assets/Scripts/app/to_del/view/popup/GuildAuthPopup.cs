/*
 * Shows how many whole days have passed since the guild's master and sub-master last logged in. It
 * enables the authority button only when both have been away more than 14 days and the player's
 * grade is not 3. Build runs on every enable and again as the completion callback of the authority
 * request, so labels and button state are recomputed from GuildData each time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildAuthPopup : MonoBehaviour {
	private Popup basePopup;

	public Text textMaster;
	public Text textSubMaster;

	public Button btnAuth;

	public GuildAuthPopup() {
	}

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
		PlayerGuild pg_master = GuildData.getMasterMember();
		
		int d_day_m = 0;
		if(pg_master!=null) {
			// Days are truncated: 1,300,000 seconds gives 15 and shows "15" plus the day label,
			// while 100,000 seconds gives 1, and since only more than 1 counts it shows the today
			// label.
			int last_login = ClientTime.getTimeCurDiff(pg_master.last_login_at);
			int d_day = last_login / 86400;
			if(d_day > 1) {
				textMaster.enabled = true;
				textMaster.text = d_day+L.get("ID_COMMON_CONST_MSG_DAY_NAME");
			} else {
				textMaster.enabled = true;
				textMaster.text = L.get("ID_COMMON_CONST_MSG_TODAY_NAME");
			}
			d_day_m = d_day;
		}

		int d_day_sm = 0;
		PlayerGuild pg_sub = GuildData.getSubMasterMember();
		if(pg_sub!=null) {
			int last_login = ClientTime.getTimeCurDiff(pg_sub.last_login_at);
			int d_day = last_login / 86400;
			if(d_day > 1) {
				textSubMaster.enabled = true;
				textSubMaster.text = d_day+L.get("ID_COMMON_CONST_MSG_DAY_NAME");
			} else {
				textSubMaster.enabled = true;
				textSubMaster.text = L.get("ID_COMMON_CONST_MSG_TODAY_NAME");
			}
			d_day_sm = d_day;
		} else {
			textSubMaster.text = string.Empty;
			textSubMaster.enabled = true;
			d_day_sm = 15;
		}

		if(GuildData.player_guild.grade==3) {
			btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnAuth.interactable = false;
		} else {
			if(d_day_m>14 && d_day_sm>14) {
				btnAuth.GetComponent<Image>().material = null;
				btnAuth.interactable = true;
			} else {
				btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnAuth.interactable = false;
			}
		}

		TextureLoader.loadComplete();
	}

	public void onClose() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		onEnd();
		basePopup.closePopup();
	}

	private void onEnd() {
	}

	public void onClickAuth() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		GuildLogic.reqAuthMasterSe(Build);
	}
}
