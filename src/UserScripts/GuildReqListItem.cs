/*
 * Shows one pending guild join request with its sender, a fixed request message and the send time.
 * The viewer can open the sender's profile, accept or decline. The accept and decline handlers
 * send the current player's guild id with the request's player id and request id, so Build must
 * have stored a request first.
 */
using UnityEngine;
using UnityEngine.UI;

class GuildReqListItem : MonoBehaviour {
	public Text textType;
	public Text textName;
	public Text textDetail;
	public Text textStatus;
	public Text textStatusDate;

	GuildReq myReq;

	public void onStart () {
		Clear ();
	}

	public void onEnd() {
		
	}

	public void Clear() {
		textType.enabled = true;
		textName.enabled = false;
		textDetail.enabled = false;
		textStatus.enabled = false;
		textStatusDate.enabled = false;
	}

	/// <summary>
	/// A null request returns without touching the labels.
	/// </summary>
	public void Build(GuildReq guildReq) {
		if (guildReq == null) {
			return;
		}
		myReq = guildReq;

		this.textName.text = myReq.sender;
		this.textName.enabled = true;
		this.textDetail.text = L.get("ID_COMMON_CONST_MSG_GUILD_SEND_REQ_MSG");
		this.textDetail.enabled = true;
		this.textStatusDate.text = ClientTime.getTimeToStr(myReq.send_at);
		this.textStatusDate.enabled = true;

	}

	public void onClickInfo() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple ("guild_member", myReq.player_id);
	}

	public void onClickOk() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GuildLogic.reqGuildReqOk(PlayerData.get().guild_id, myReq.player_id, myReq.id);
	}

	public void onClickNo() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GuildLogic.reqGuildReqCancel(PlayerData.get().guild_id, myReq.player_id, myReq.id);
	}
}
