/*
 * Renders one guild chat entry in one of three layouts chosen by chat type. Type 1 is a message,
 * shown in the self layout when the sender id matches the player and otherwise in the other
 * layout; types 3 and 5 are join and exit notices. Any other type, or null, leaves all layouts
 * hidden, and chatType stays 0 for null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;


class TimeSlot : MonoBehaviour
{
	public GameObject objOther;
	public GameObject objSelf;
	public GameObject objNotice;

	//상대방 대화
	public RawImage imgSub;
	public RawImage imgMaster;
	public Text textOtherName;
	public Text textOtherSay;

	//나의 대화
	public Text textSelfName;
	public Text textSelfSay;

	//알림
	public RawImage imgBgNormal;
	public RawImage imgBgAlert;
	public Text textNotice;

	private Chat chat;

	public int chatType;

	public void Clear() {
		objOther.SetActive (false);
		objSelf.SetActive (false);
		objNotice.SetActive (false);
	}

	public void Build(Chat chatOne) {
		Clear ();
		this.chatType = 0;

		if (chatOne == null) {
			return;
		}

		chat = chatOne;

		int chatType = chat.type;
		this.chatType = chatType;

		int grade = chat.grade;

		StringBuilder sb = new StringBuilder ();

		if (chat.type == 1) {
			if (PlayerData.player.id == chat.player_id) {
				objSelf.SetActive (true);
				textSelfName.text = chat.name;
				textSelfSay.text = chat.msg;
			} else {
				objOther.SetActive (true);

				// Grade 3 shows the master badge, grade 2 the sub badge, and anything else
				// neither.
				if (grade == 3) {
					imgMaster.enabled = true;
					imgSub.enabled = false;
				} else if (grade == 2) {
					imgMaster.enabled = false;
					imgSub.enabled = true;
				} else {
					imgMaster.enabled = false;
					imgSub.enabled = false;
				}

				textOtherName.text = chat.name;
				textOtherSay.text = chat.msg;
			}
		} else if (chat.type == 3) {
			objNotice.SetActive (true);
			imgBgNormal.enabled = true;
			imgBgAlert.enabled = false;

			// Notices show the name in yellow followed by a localized message; type 3 uses the
			// normal background and type 5 the alert one.
			sb.Append ("<color=");
			sb.Append ("#fffc00");
			sb.Append (">").Append (chat.name).Append ("</color>");
			sb.Append (L.get("ID_PAGE_GUILD_MSG_JOIN_CHAT_NOTICE"));

			textNotice.text = sb.ToString ();
		} else if (chat.type == 5) {
			objNotice.SetActive (true);
			imgBgNormal.enabled = false;
			imgBgAlert.enabled = true;

			sb.Append ("<color=");
			sb.Append ("#fffc00");
			sb.Append (">").Append (chat.name).Append ("</color>");
			sb.Append (L.get("ID_PAGE_GUILD_MSG_EXIT_CHAT_NOTICE"));

			textNotice.text = sb.ToString ();
		}
	}
}
