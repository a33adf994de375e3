/*
 * Displays one guild's details and turns its single action button into break, exit, join-request
 * or join, depending on the player's relation to that guild. OnEnable clears the fields, takes the
 * Guild from the first element of the popup data and calls Build. With no Guild there, the fields
 * stay blank. onClickBtn repeats Build's decision tree to choose the GuildLogic request. It passes
 * onClose so the popup closes when that request completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GuildInfo : MonoBehaviour {
	private Popup basePopup;

	public RawImage imgChar;
	public Text textName;
	public Text textMember;
	public Text textType;
	public Text textWin;
	public Text textMaster;
	public Text textlevel;
	public Text textRank;
	public Text textPoint;
	public Text textIntro;
	public RawImage imgLock;
	public Text textBtn;
	public RectTransform trGauge;
	private Guild guild;

	public GuildInfo() {
	}

	private void onStart() {
		if(basePopup==null) {
			basePopup = GetComponent<Popup>() as Popup;
		}
	}

	private void Clear() {
		textName.text = string.Empty;
		textMember.text = string.Empty;
		textType.text = string.Empty;
		textWin.text = string.Empty;
		textMaster.text = string.Empty;
		textlevel.text = string.Empty;
		textRank.text = string.Empty;
		textPoint.text = string.Empty;
		textIntro.text = string.Empty;

		imgLock.enabled = false;
	}

	private void OnEnable() {
		onStart();
		Clear();
		object[] data = basePopup.getData().data;
		// A first element that is not a Guild becomes null here, which makes Build return before
		// filling anything.
		guild = data[0] as Guild;

		Build();
	}

	private void Build() {
		if(guild==null) {
			return;
		}

		TextureLoader.reqCount++;
		TextureLoader.request("CharacterSD",guild.image+"_sd",ImageLoader.procImgMain,imgChar,"png");

		textName.text = guild.name;
		textMember.text = guild.cur_member+"/"+guild.max_member;
		textType.text = guild.getTypeName();
		textWin.text = guild.win+"勝"+guild.lose+"敗";
		textMaster.text = guild.master_name;
		textlevel.text = guild.level.ToString();
		textRank.text = guild.rank.ToString();
		textPoint.text = guild.contribution.ToString();
		textIntro.text = guild.intro;
		// A positive is_public shows the lock icon and makes the button a join request rather than
		// a direct join.
		if(guild.is_public>0) {
			imgLock.enabled = true;
		} else {
			imgLock.enabled = false;
		}

		// Progress within the current level: with prev_exp 100, next_exp 300 and contribution 200,
		// p = 100/200 = 0.5 and the bar is 161 of 322 wide. p is clamped to 0..1, and next_exp of
		// -1 always draws the full 322.
		int cur_val = guild.contribution - guild.prev_exp;
		int max_val = guild.next_exp - guild.prev_exp;
		float p = 0f;
		if(cur_val<=0) {
			p = 0f;
		} else {
			p = cur_val*1f/max_val;
		}
		if(p>=1) {
			p=1;
		}
		int w = (int)(322f*p);
		if(guild.next_exp==-1) {
			trGauge.sizeDelta = new Vector2(322f,19f);
		} else {
			trGauge.sizeDelta = new Vector2(w,19f);
		}

		// A player already in another guild still sees the join or request label here, but
		// clicking only shows the already-joined error.
		int guild_id = PlayerData.get().guild_id;
		if(guild_id>0) {
			if(guild_id==guild.id) {
				if(GuildData.player_guild!=null && GuildData.player_guild.grade==3) {
					textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_BREAK");
				} else {
					textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_EXIT_BTN_NAME");
				}
			} else {
				if(guild.is_public>0) {
					textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_REQ_BTN_NAME");
				} else {
					textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_JOIN_BTN_NAME");
				}
			}
		} else {
			if(guild.is_public>0) {
				textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_REQ_BTN_NAME");
			} else {
				textBtn.text = L.get("ID_COMMON_CONST_MSG_GUILD_JOIN_BTN_NAME");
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

	public void onClickBtn() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		int guild_id = PlayerData.get().guild_id;
		if(guild_id>0) {
			if(guild_id==guild.id) {
				if(GuildData.player_guild!=null && GuildData.player_guild.grade==3) {
					GuildLogic.doBreak(onClose);
				} else {
					// Leaving is not sent directly; onExitCall is handed to the Decision popup as
					// its action.
					GameView.loadPopupSimple("Decision",L.get("ID_POPUP_DEFENCE_MSG_AP_POPUP_HEADER"),L.get("ID_POPUP_GUILD_MSG_EXIT_ALERT_NOTICE_DETAIL"),new Action(onExitCall));
				}
			} else {
				GameView.loadPopupSimple("Base",L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"),L.get("ID_COMMON_CONST_MSG_GUILD_ALREADY_JOIN"),null);
			}
		} else {
			if(guild.is_public>0) {
				GuildLogic.reqGuildReqMsg(guild.id,onClose);
			} else {
				GuildLogic.reqGuildJoin(guild.id,onClose);
			}
		}
	}

	private void onExitCall() {
		GuildLogic.doExit(onClose);
	}
}
