/*
 * Shows a tutorial quest group as a horizontal list of slots, with the group title, the final
 * reward and a progress count. OnEnable registers the close and completion callbacks on
 * Quest2Data, resets the tracking fields and calls Build. Build fetches the main quest, and
 * BuildList reuses or creates one slot per quest model in the group. onDoChkComplete records which
 * quest was completed and asks QuestLogic2 to complete it; onComplete then rebuilds the list, so
 * the recorded index can mark the finished slot and the next one. prevQuestCode and prevQuestState
 * make sure the script tutorial runs only when the quest or its state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutoPopup : MonoBehaviour 
{
	public Transform scrollContent;
	private GameObject listitem;

	public RectTransform scrollRect;
	public ScrollRect scrollRectPos;

	public Text textTitle;
	public Text textLastDetail;
	public Text textlastCount;
	public ShopListItem lastReward;

	//완료 ~ 알림
	public GameObject objCompleteKo;
	public GameObject objCompleteJp;

	/// <summary>
	/// Slots are keyed by their 1-based position in the group list and kept across builds, so a
	/// rebuild reuses them instead of instantiating new ones.
	/// </summary>
	private Dictionary<int, GameObject> curTutorialListItem = new Dictionary<int, GameObject> ();

	private Popup basePopup;
	private System.Action callback;

	private Quest2 curQuest;

	private int chkTutorial;

	public void onClear()
	{
		this.textTitle.text = string.Empty;
		this.textLastDetail.text = string.Empty;
		this.textlastCount.text = string.Empty;
		this.lastReward.gameObject.SetActive (false);
		objCompleteKo.SetActive (false);
		objCompleteJp.SetActive (false);
	}

	void Awake()
	{
		this.basePopup = GetComponent<Popup>();
	}

	// Use this for initialization
	void Start () 
	{
		
	}

	private int questCount = 0;

	void OnEnable()
	{
		object[] popup_data = basePopup.getData().data;

		// The slot prefab is loaded on the first enable and cached on the component.
		if (listitem == null) {
			this.listitem = Resources.Load ("UI/Slot/TutoSlot") as GameObject;
		}

		Quest2Data.stateTutoPopup = true;

		this.chkTutorial = PlayerData.player.tutorial;

		Quest2Data.tutoCloseCallback = this.onClose;
		Quest2Data.tutoDoChkComplete = this.onDoChkComplete;

		// Setting prevQuestCode to zero makes the first BuildList after opening call onCheckEffect
		// unconditionally.
		prevQuestCode = 0;
		prevQuestState = 0;

		completeIdx = 0;
		completeState = 0;

		this.onClear ();
		this.Build ();
	}

	void OnDisable()
	{
		// Drops the references that OnEnable registered.
		Quest2Data.tutoCloseCallback = null;
		Quest2Data.tutoDoChkComplete = null;
	}

	public void onClose()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");
		this.basePopup.closePopup ();
		Quest2Data.doTutoIng = false;
		Quest2Data.stateTutoPopup = false;

		// When the quest's state is 4, closing the popup requests the quest list again.
		if (this.curQuest != null && this.curQuest.state == 4) {
			QuestLogic2.doGetQuest2List (Quest2Data.attendanceOpen);
		}
	}

	private void SciptOn(Quest2 quest)
	{
		// sciptTuto is used when no script is showing; sciptTutoNext is used when one is already
		// on.
		if (!Quest2Data.scriptOn) {
			GameView.sciptTuto (quest, false);
		} else {
			GameView.sciptTutoNext (quest);
		}
	}

	void Build()
	{
		this.curQuest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
		this.scrollRectPos.gameObject.SetActive (true);
		this.BuildList ();
	}

	private void initTutorialSlot()
	{
		// Every cached slot is detached and cleared. BuildList puts back under scrollContent only
		// the slots it uses again.
		if (this.curTutorialListItem.Count > 0) {
			foreach (var item in this.curTutorialListItem.Values) {
				item.transform.SetParent (null);
				item.GetComponent<TutoSlot> ().Clear ();
			}
		}
	}

	private void BuildList()
	{
		this.initTutorialSlot ();
		if (curQuest == null) {
			return;
		}

		Quest2Model questmodel1 = Quest2Data.getModelOne (curQuest.group_id);
		if (questmodel1 != null) {
			this.textTitle.text = questmodel1.group_name;

			this.textLastDetail.text = L.get ("ID_POPUP_TUTORIAL_MSG_LAST_NOTICE_COMPLETE_NOTICE", questmodel1.name);
			this.lastReward.gameObject.SetActive (true);
			this.lastReward.BuildEffectSimple (new RewardItem (questmodel1.group_reward));
			this.lastReward.setClick (true);
		}

		List<Quest2Model> questmodels = Quest2Data.getQuest2ModelList(curQuest.group_id);
		if (questmodels == null || questmodels.Count <= 0) {
			return;
		}

		int ss = 1;

		this.questCount = 0;

		foreach (Quest2Model questmodel in questmodels) {

			GameObject go = null;
			TutoSlot tutoSlot = null;
			// Reuse the slot at this position if one is cached; otherwise instantiate the prefab
			// and cache it.
			if (this.curTutorialListItem.ContainsKey(ss)) {
				go = this.curTutorialListItem [ss] as GameObject;
				tutoSlot = go.GetComponent<TutoSlot> ();
			} else {
				go = (GameObject)Instantiate (this.listitem);
				this.curTutorialListItem.Add (ss, go);
				tutoSlot = go.GetComponent<TutoSlot> ();
			}

			// For example, with completeIdx 3, model idx 3 is built with mode 1, idx 4 with mode 2
			// and all others with mode 0. A completeIdx of 0 means no completion is pending.
			if (completeIdx > 0) {
				if (completeIdx == questmodel.idx) {
					tutoSlot.Build (curQuest, questmodel, 1);
				} else if(completeIdx + 1 == questmodel.idx) {
					tutoSlot.Build (curQuest, questmodel, 2);
				} else {
					tutoSlot.Build (curQuest, questmodel, 0);
				}
			} else {
				tutoSlot.Build (curQuest, questmodel, 0);
			}

			go.transform.SetParent (scrollContent);

			ss++;
			this.questCount++;
		}


		this.scrollUpdate ();

		// Reset so that later rebuilds don't repeat the marking.
		completeIdx = 0;
		completeState = 0;

		//에니메이션 이미지 생성
		if (this.curTutorialListItem.Count > 0) {
			foreach (var item in this.curTutorialListItem.Values) {
				if (item.activeSelf) {
					item.GetComponent<TutoSlot> ().startAni ();
				}
			}
		}
		// After the first build, the effect is checked only for states 3 and 4.
		if (prevQuestCode == 0) {
			onCheckEffect ();
		} else if (curQuest.state == 3 || curQuest.state == 4) {
			onCheckEffect ();
		}

		if (curQuest.state == 4) {
			if (Setting.locale.Equals ("JP")) {
				objCompleteJp.SetActive (true);
				objCompleteKo.SetActive (false);
			} else {
				objCompleteKo.SetActive (true);
				objCompleteJp.SetActive (false);
			}
		} else {
			objCompleteKo.SetActive (false);
			objCompleteJp.SetActive (false);
		}

		TextureLoader.loadComplete ();
	}

	private int prevQuestCode;
	private int prevQuestState;

	public void onCheckEffect()
	{
		// For example, if qcode is unchanged but the state goes from 2 to 3, the script runs once
		// and is then skipped until the qcode or state changes again.
		if (prevQuestCode != curQuest.qcode || prevQuestState != curQuest.state) {
			prevQuestCode = curQuest.qcode;
			prevQuestState = curQuest.state;

			SciptOn (curQuest);
		}
	}

	private void scrollUpdate()
	{
		float size = 0;
		if(this.questCount == 0)
		{
			size = 0;
		}
		else
		{
			// Each slot is 280 units wide, so 5 quests give a width of 1400.
			size = this.questCount * 280;
		}
		scrollRect.sizeDelta = new Vector2(size,scrollRect.sizeDelta.y);
		// For example, idx 3 of 5 quests gives 3/6 = 0.5. ForceUpdateCanvases applies the new
		// width before the scroll position is set.
		float curpos = (curQuest.idx) * 1.0f / (this.questCount + 1);
		Canvas.ForceUpdateCanvases();

		if (curQuest.idx <= 2) {
			this.scrollRectPos.horizontalNormalizedPosition = 0;
		} else if (curQuest.idx >= this.questCount - 1) {
			this.scrollRectPos.horizontalNormalizedPosition = 1;
		} else {
			this.scrollRectPos.horizontalNormalizedPosition = curpos;

		}

		if(curQuest.state == 3 || curQuest.state == 4)
		{
			// In states 3 and 4 the full count is shown, e.g. (5/5); otherwise idx-1 is shown,
			// e.g. idx 3 of 5 gives (2/5).
			this.textlastCount.text = "(" + this.questCount + "/" + this.questCount + ")";
		}
		else
		{
			this.textlastCount.text = "(" + (curQuest.idx-1)+ "/" + this.questCount + ")";
		}
	}

	public void onClick()
	{
		if (curQuest == null) {
			return;
		}
		SoundManager.playSound (SoundManager.Ch.UI, "click");
	}

	private int completeIdx;
	private int completeState;

	public void onDoChkComplete()
	{
		if (curQuest == null) {
			return;
		}

		// The index is recorded before the request so that the rebuild in onComplete can mark the
		// slots. State 2 completes the single quest, state 3 completes the group, and other states
		// send no request.
		completeIdx = curQuest.idx;
		completeState = curQuest.state;

		if (curQuest.state == 2) {
			QuestLogic2.doCompleteQuest2 (curQuest, onComplete);
		} else if (curQuest.state == 3) {
			QuestLogic2.doCompleteQuestGroup2 (curQuest, onComplete);
		}
	}

	public void onComplete()
	{
		// onCheckEffect is registered as Quest2Data's after-effect hook.
		Quest2Data.onTutoLastAfterEffect = onCheckEffect;

		// Completing index 9 in group 1, or index 5 in group 2, calls deployAuto with the group
		// number.
		if (curQuest.group_id == 1 && completeIdx == 9) {
			CardLogic.deployAuto (1);
		} else if (curQuest.group_id == 2 && completeIdx == 5) {
			CardLogic.deployAuto (2);
		}

		this.Build ();
	}
}
