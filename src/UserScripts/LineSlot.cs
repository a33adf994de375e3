/*
 * Renders one guild chat line, which is either a banquet invitation with a live countdown and a
 * join button or a plain colored message. Build picks which child object to show from the chat
 * type and fills it, and the RemainTimer then calls updateCounter on each tick and on completion.
 * onClickJoin acts on the banquet that Build found, and Build resets that banquet first so a
 * reused slot never joins a stale one.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

class LineSlot : MonoBehaviour {
	public GameObject objBanq;
	public GameObject objMsg;
	public GameObject objDisMsg;


	public Text textBufCount;
	public Text textBufType;
	public Text textName;
	public Text textGrade;
	public RawImage imgIcon1;
	public RawImage imgIcon2;
	public Text textCount;
	public Text textRemain;
	public RemainTimer timer = new RemainTimer();
	public Button btnJoin;


	public RawImage imgIcon11;
	public RawImage imgIcon22;
	public Text textMsg;
	public Text textIconMsg;


	Chat chat;
	public Banq curBanq;
	public int chatType;

	public void onStart() {
		Clear ();
	}

	public void onEnd() {
	
	}

	public void Clear() {
		
	}

	public void Build(Chat chatOne) {
		this.chatType = 0;
		this.curBanq = null;

		// A null chat shows only the placeholder object.
		if (chatOne == null) {
			objBanq.SetActive (false);
			objMsg.SetActive (false);
			objDisMsg.SetActive (true);
			return;

		} else {

			objDisMsg.SetActive (false);

		}

		this.chat = chatOne;
		int type = chat.type;
		this.chatType = type;
		int grade = chat.grade;
		// Type 10 is a banquet entry whose message holds the banquet id, which is looked up in
		// GuildData. If no banquet matches, all three child objects are hidden.
		if (type == 10) {			
			timer.setCompleteCallback (updateCounter);

			objBanq.SetActive (true);
			objMsg.SetActive (false);

			int banqID = int.Parse (chat.msg);
			curBanq = GuildData.getBanq (banqID);
			if (curBanq == null) {
				objBanq.SetActive (false);
				objMsg.SetActive (false);
				objDisMsg.SetActive (false);
				return;
			}

			this.textBufCount.text = curBanq.max_count + L.get("ID_COMMON_CONST_MSG_BANQ_COUNT_DESC");
			this.textBufType.text = curBanq.getModel ().name;
			this.textName.text = chat.name;

			if (grade == 3) {
				this.imgIcon1.enabled = true;
				this.imgIcon2.enabled = false;

				this.textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MASTER");
			} else if (grade == 2) {
				this.imgIcon1.enabled = false;
				this.imgIcon2.enabled = true;

				this.textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_SUB");
			} else {
				this.imgIcon1.enabled = false;
				this.imgIcon2.enabled = false;

				this.textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MEMBER");
			}

			textCount.text = curBanq.count + "/" + curBanq.max_count;

			// Joining is allowed only while time remains and seats are free. For example, 4/4 with
			// time left keeps the countdown but grays the button. An ended banquet shows 00:00 and
			// no timer is started.
			int remainTime = ClientTime.getRemainTime (curBanq.end_at);
			if (remainTime > 0) {
				if (curBanq.count < curBanq.max_count) {
					btnJoin.interactable = true;
					btnJoin.GetComponent<Image> ().material = null;	
				} else {
					btnJoin.interactable = false;	
					btnJoin.GetComponent<Image> ().material = ImageLoader.grayMaterial;

				}
				timer.setCount (remainTime);
				timer.setTickCallback (updateCounter);	
			} else {
				textRemain.text = "00:00";	
				btnJoin.interactable = false;	
				btnJoin.GetComponent<Image> ().material = ImageLoader.grayMaterial;
			}

		} else {
			objBanq.SetActive (false);
			objMsg.SetActive (true);	

			bool hasIcon = true;
			if (grade == 3) {
				this.imgIcon11.enabled = true;
				this.imgIcon22.enabled = false;

			} else if (grade == 2) {
				this.imgIcon11.enabled = false;
				this.imgIcon22.enabled = true;
 
			} else {
				this.imgIcon11.enabled = false;
				this.imgIcon22.enabled = false;

				hasIcon = false;
			}


			// Types 3 and 5 show only the message in their own color, while type 1 prefixes the
			// sender name in white.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("<color=");
			if (type == 3) {
				sb.Append ("#ffb1fc");
				sb.Append (">").Append (chat.msg).Append ("</color>");
			} else if (type == 5) {
				sb.Append ("#6ed4ff");
				sb.Append (">").Append (chat.msg).Append ("</color>");
			} else if (type == 1) {
				sb.Append ("#ffffff");
				sb.Append (">").Append(chat.name).Append(": ").Append (chat.msg).Append ("</color>");
			}

			// Lines with a grade icon shown go to textIconMsg and all others go to textMsg, and
			// the unused label is hidden.
			if (hasIcon) {
				textIconMsg.enabled = true;
				textIconMsg.text = sb.ToString ();	
				textMsg.enabled = false;
			} else {
				textIconMsg.enabled = false;
				textMsg.enabled = true;
				textMsg.text = sb.ToString ();
			}
		}

	}

	void updateCounter() {
		// A slot reused for a plain message ignores ticks from a timer left by an earlier banquet.
		if (!objBanq.activeSelf) {
			return;
		}

		int seconds = timer.count;
		// Only minutes and seconds within the current hour are shown, so 3725 seconds leaves 125,
		// giving 02:05.
		int remain = (seconds % 3600);
		int minute = remain / 60;
		int sec = remain % 60;
		textRemain.text = Number.TwoDigitInt (minute) + ":" + Number.TwoDigitInt (sec);
	}

	public void onClickJoin() {
		if(curBanq != null) {
			SoundManager.playSound (SoundManager.Ch.UI, "click");
			PlayerLogic.reqJoinBanq (curBanq.id);
		}
	}
}
