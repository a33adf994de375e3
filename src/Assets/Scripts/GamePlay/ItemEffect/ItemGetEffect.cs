/*
 * Pops up rewards one at a time from a queue. Awake registers the object with GameView; addAndShow
 * and addListAndShow enqueue rewards and call show only when nothing is playing, and show dequeues
 * one reward, fills in the texts and item preview and activates the object. Any mouse press while
 * active calls remove, which shows the next reward or, once the queue is empty, clears isPlay and
 * calls QuestLogic2.onAfterQuestUpdate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;


public class ItemGetEffect : MonoBehaviour {

	public ShopListItem listItem;
	public Text textMsgTitle;
	public Text textMsg;
	public Text textMsgCount;

	private Queue queueList = new Queue();

	private bool isPlay = false;


	void Awake() {
		GameView.registerItemEffect (this);
	}

	private void Clear() {
		textMsg.text = string.Empty;

		queueList.Clear ();
		isPlay = false;
	}


	public void addAndShow(RewardItem item) {
		queueList.Enqueue (item);

		if (queueList.Count > 0 && isPlay == false) {
			show ();
		}
	}

	public void addListAndShow(List<RewardItem> itemList) {
		// A null or empty list adds nothing and starts nothing.
		if (itemList == null || itemList.Count <= 0) {
			return;
		}

		foreach(var one in itemList) {
			queueList.Enqueue (one);
		}

		if (queueList.Count > 0 && isPlay == false) {
			show ();
		}
	}

	public void show() {
		isPlay = true;

		RewardItem reward = (RewardItem) queueList.Dequeue ();

		StringBuilder msgContent = new StringBuilder ();
		if (reward != null) {
			msgContent.Append("<color=#38e5ff>").Append(reward.getName()).Append("</color>");

			listItem.gameObject.SetActive (true);
			listItem.BuildEffectSimple(reward);

            // Puzzle rewards and amounts of 0 or below show x1; an amount of 5 shows x5.
            if (reward.type.Equals("Puzzle"))
            {
                textMsgCount.text = "x1";
            }
            else if (reward.amount <= 0)
            {
                textMsgCount.text = "x1";
            }
            else
            {
                textMsgCount.text = "x" + reward.amount;
            }
        } else {
			listItem.gameObject.SetActive (false);
			textMsgCount.text = string.Empty;
		}

        textMsgTitle.text = L.get ("ID_COMMON_ITEM_MSG_GET_ITEM_TITLE_MSG");
		textMsg.text = L.get ("ID_COMMON_ITEM_MSG_GET_ITEM_EFFECT_MSG", new string[]{ msgContent.ToString() });

		updateActive ();
	}

	public void remove() {
		gameObject.SetActive (false);
		if (queueList.Count > 0) {
			show ();
		} else {
			isPlay = false;
			QuestLogic2.onAfterQuestUpdate ();
		}
	}

	private void updateActive() {
		gameObject.SetActive (true);
	}

	/// <summary>
	/// Unity calls Update only on active objects, so presses dismiss the popup only while it is
	/// showing.
	/// </summary>
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			remove ();
		}
	}

}
