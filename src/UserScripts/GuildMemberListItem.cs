/*
 * Fills one guild member row with portrait, level and name, grade label and icon, contribution and
 * a last-login status. Build stores the member for onClickThis, which opens the member popup by
 * player id, so Build must run before a click.
 */
using UnityEngine;
using UnityEngine.UI;

class GuildMemberListItem : MonoBehaviour {
	public RawImage imgChar;
	public Text textName;
	public RawImage imgIconMaster;
	public RawImage imgIconSubMaster;
	public Text textGrade;
	public Text textGradeSe;

	public Text textStatusName;
	public Text textStatusCon;
	public Text textStatusDate;

	public Text textConName;
	public Text textCon;

	PlayerGuild member;

	public void onStart () {
		Clear ();
	}

	public void onEnd() {
		
	}

	public void Clear() {
		imgChar.enabled = false;
		textName.enabled = false;

		imgIconMaster.enabled = false;
		imgIconSubMaster.enabled = false;

		textGrade.enabled = false;
		textGradeSe.enabled = false;

		textStatusName.enabled = false;
		textStatusCon.enabled = false;
		textStatusDate.enabled = false;

		textConName.enabled = false;
		textCon.enabled = false;

	}

	public void Build(PlayerGuild guildMember) {
		if (guildMember == null) {
			Clear ();
			return;
		}
		this.member = guildMember;

		string charUrl = member.getPlayerImage ();
		TextureLoader.reqCount++;
		TextureLoader.request ("CardBase", charUrl, ImageLoader.procImgMain, imgChar, "png");

		this.textName.text = "LV " + member.player_level + " " + member.player_name;
		this.textName.enabled = true;

		// Grade 1 writes to the separate textGradeSe label. Grades 2 and 3 use textGrade and also
		// show the sub-master or master icon. Any other grade leaves all of these as they were.
		if (member.grade == 1) {
			this.textGradeSe.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MEMBER");
			this.textGradeSe.enabled = true;
			this.textGrade.enabled = false;

		} else if (member.grade == 2) {
			this.textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_SUB");
			this.imgIconSubMaster.enabled = true;
			this.textGrade.enabled = true;
			this.textGradeSe.enabled = false;

		} else if (member.grade == 3) {
			this.textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MASTER");
			this.imgIconMaster.enabled = true;
			this.textGrade.enabled = true;
			this.textGradeSe.enabled = false;
		}

		this.textCon.text = member.contribution.ToString ();
		this.textCon.enabled = true;

		// A last_login_at of zero or less skips the whole status block, leaving those labels as
		// Clear or the previous Build left them.
		if (member.last_login_at > 0) {
			int seconds = ClientTime.getTimeCurDiff (member.last_login_at);
			// Months count as 30-day units, and each test is strictly greater than 1, so a member
			// needs at least 2 full months or 2 full days to get a date. For example, 90,000
			// seconds gives 1 day, falls through, and with 25 hours shows the today label.
			int month = seconds / (60 * 60 * 24 * 30);
			if (month > 1) {
				this.textStatusDate.enabled = true;
				this.textStatusDate.text = ClientTime.getTimeToStr (member.last_login_at);
				this.textStatusName.enabled = true;
			} else {
				int day = seconds / (60 * 60 * 24);
				if (day > 1) {
					this.textStatusDate.enabled = true;
					this.textStatusDate.text = ClientTime.getTimeToStr (member.last_login_at);
					this.textStatusName.enabled = true;
				} else {
					int hour = seconds / (60 * 60);
					if (hour > 1) {
						this.textStatusDate.enabled = true;
						this.textStatusDate.text = L.get ("ID_COMMON_CONST_MSG_TODAY_NAME");
						this.textStatusName.enabled = true;
					} else {
						int minute = seconds / (60);
						if (minute > 1) {
							this.textStatusDate.enabled = true;
							this.textStatusDate.text = L.get ("ID_COMMON_CONST_MSG_TODAY_NAME");
							this.textStatusName.enabled = true;

						} else {
							// Under two minutes since login counts as connected: the highlighted
							// connect text replaces the date and the status name label is hidden.
							this.textStatusDate.enabled = true;
							this.textStatusDate.text = "<color=#ccff01>" + L.get ("ID_COMMON_CONST_MSG_CONNECT_DESC") + " </color>";
							this.textStatusName.enabled = false;
						}
					}
				}
			}
		}

		this.textConName.enabled = true;
	}

	public void onClickThis() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple ("guild_member", member.player_id);		
	}

}
