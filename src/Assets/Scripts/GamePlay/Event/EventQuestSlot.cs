/*
 * Shows one event quest group as a reward row holding each quest's detail and progress, the
 * group's reward item and a claim button. Build sorts the quests by idx and derives from their
 * states whether all are finished and the highest state reached. It keeps the last quest so
 * onClickReward can complete the group and then have EventMain refresh.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


class EventQuestSlot : MonoBehaviour {
	public ItemSlot itemSlot;
	public Button btnReward;
	public Text textDetail;

	private int groupId = 0;

	private Quest2 chkQuest = null;

	public void Clear() {
		itemSlot.Clear ();
		textDetail.text = string.Empty;

		groupId = 0;

		chkQuest = null;
	}

	public void Build(int groupId) {
		Clear ();

		List<Quest2> list = Quest2Data.getEventQuestList (groupId);

		if (list == null || list.Count <= 0) {
			return;
		}


		this.groupId = groupId;

		list.Sort (compareEventQuest);

		StringBuilder sb = new StringBuilder ();

		bool first = true;
		bool isComplete = true;
		int calcState = 0;
		string eventReward = null;
		foreach (Quest2 one in list) {
			if (first) {
				first = false;
			} else {
				sb.Append ("\n");
			}
			sb.Append (one.detail);

			// State 2 counts as finished and shows max/max in green; any other state shows current
			// progress in red and blocks the claim.
			if (one.state == 2) {
				sb.Append ("<color=#288300>");
				sb.Append ("(").Append (one.max_count).Append ("/").Append (one.max_count).Append (")</color>");
			} else {
				if (isComplete) {
					isComplete = false;
				}
				sb.Append ("<color=#b20000>");
				sb.Append ("(").Append (one.getCurValue()).Append ("/").Append (one.max_count).Append (")</color>");
			}


			if (calcState == 0 || calcState < one.state) {
				calcState = one.state;
			}

			// Reward and chkQuest end up taken from the last quest in idx order.
			eventReward = one.group_reward;
			chkQuest = one;
		}

		itemSlot.onBuild (new RewardItem (eventReward), false);
		textDetail.text = sb.ToString ();

		// A highest state of 4 hides the button, e.g. states 2, 2, 4; otherwise states 2 and 1
		// give a gray, disabled button.
		if (calcState == 4) {
			btnReward.gameObject.SetActive (false);
		} else {
			btnReward.gameObject.SetActive (true);

			if (isComplete) {
				btnReward.GetComponent<Image> ().material = null;
				btnReward.interactable = true;
			} else {
				btnReward.GetComponent<Image> ().material = ImageLoader.grayMaterial;
				btnReward.interactable = false;
			}
		}
	}

	private int compareEventQuest(Quest2 one, Quest2 two) {
		return one.idx.CompareTo(two.idx);
	}

	public void onClickReward() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		if (chkQuest != null) {
			QuestLogic2.doCompleteQuestGroup2Event (chkQuest, onUpdateEvent);
		}
	}

	private void onUpdateEvent() {
		Debug.Log ("onUpdateEvent");
		EventMain.onUpdateCall ();
	}
}
