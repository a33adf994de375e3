/*
 * Shows an attendance reward popup. On enable it reads a mode from the popup data, picks an
 * attendance model from the player's attendance state, and fills a title, detail text, progress
 * gauge, remaining-count notice and a horizontal list of day slots. Mode 1 shows the atype
 * attendance and mode 2 the btype one. Mode 3 opens as mode 1, but closing it switches the same
 * popup to mode 2 instead of closing. While enabled, Build is subscribed to
 * AttendanceLogic.onCallBack, so every callback rebuilds the view; slot objects are reused across
 * builds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AttendancePopup : MonoBehaviour {
    public Transform scrollContent;
    /// <summary>
    /// Slot prefab, loaded from Resources on the first enable and cloned for each new list
    /// position.
    /// </summary>
    private GameObject listitem;
    public RectTransform scrollRect;
    public ScrollRect scrollRectPos;

    public Text textModelTitle;
    public Text textDetail;

    public Button btnReward;

    public RawImage imgGauge;
    public Text textRewardNotice;
    public Text textRewardRemain;
    public ItemSlot rewardItem;
    
    private Popup basePopup;
    private System.Action callback;
    /// <summary>
    /// Display mode, 1 for atype and 2 for btype after OnEnable runs; onClick does nothing while it
    /// is 0.
    /// </summary>
    private int type = 0;

    /// <summary>
    /// Pooled slot objects keyed by 1-based list position; they are detached and cleared before
    /// each rebuild, never destroyed.
    /// </summary>
    private Dictionary<int, GameObject> curAttendanceListItem = new Dictionary<int, GameObject>();
    private int attendanceCount = 0;

    private AttendanceModel curModel = null;

    /// <summary>
    /// Set when closing from mode 1 should switch the popup to mode 2.
    /// </summary>
    private bool nextOpen = false;

    private void Awake() {
        basePopup = this.GetComponent<Popup>();
    }

    public void onClear() {
        textModelTitle.text = string.Empty;
        textDetail.text = string.Empty;
        textRewardNotice.text = string.Empty;
        textRewardRemain.text = string.Empty;
        rewardItem.Clear();
    }

    private void Start () {    
	}

    private void OnEnable() {

        // data[0] must be a boxed int, or the cast below throws.
        object[] data = basePopup.getData().data;
        nextOpen = false;
        type = (int)data[0];
        // In mode 1 the switch to mode 2 is armed only when btype_able is positive; mode 3 arms it
        // unconditionally and then runs as mode 1.
        if (type == 1) {
            PlayerAttendance pa = AttendanceLogic.getPlayerAttendance();
            if (pa.btype_able > 0) {
                nextOpen = true;
            }
        } else if (type == 3) {
            type = 1;
            nextOpen = true;
        }

        if (listitem == null) {
            listitem = Resources.Load("UI/ListItem/AttendanceSlot") as GameObject;
        }
        // OnDisable removes this handler, so each enable adds exactly one; without the removal,
        // repeated enables would rebuild once per stale handler.
        AttendanceLogic.onCallBack += Build;

        curModel = null;
        this.onClear();

        this.Build();
    }

    private void OnDisable() {
        AttendanceLogic.onCallBack -= Build;
    }


    public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        PlayerAttendance pa = AttendanceLogic.getPlayerAttendance();
        // Closing from mode 1 re-renders in mode 2 when a btype exists with a positive status and
        // the switch is armed; otherwise the popup really closes.
        if ( type == 1 && pa.btype_id > 0 && pa.btype_status > 0 && nextOpen) {
            type = 2;
            curModel = null;
            this.onClear();
            this.Build();
        } else {
            basePopup.closePopup();
            if (Quest2Data.mainPageCallback != null) {
                Quest2Data.mainPageCallback();
            }
        }
        // This one-shot callback runs on every close click, including the switch to mode 2, and is
        // cleared so it fires only once.
        if (GameView.callbackAttendanceSe != null) {
            GameView.callbackAttendanceSe();
            GameView.callbackAttendanceSe = null;
        }

    }

    private void Build() {

        PlayerAttendance pa = AttendanceLogic.getPlayerAttendance();

        // After switching to mode 2, a non-positive btype_able on the object from
        // getPlayerAttendance is raised to 1. The switch is disarmed, so the next close really
        // closes.
        if (nextOpen && type == 2 ) {
            if (pa.btype_able <= 0) {
                pa.btype_able = 1;
                nextOpen = false;
            }
        } 

        scrollRectPos.gameObject.SetActive(true);

        this.BuildList();

        TextureLoader.loadComplete();
    }

    private void initNoticeSlot() {

        // Detaches every pooled slot so only those BuildList reuses reappear; extra slots left
        // from a longer earlier list stay detached.
        if (curAttendanceListItem.Count > 0) {
            foreach (GameObject g in curAttendanceListItem.Values) {
                g.transform.SetParent(null);
                g.GetComponent<AttendanceSlot>().Clear();
            }
        }
    }

    private void BuildList() {

        initNoticeSlot();

        PlayerAttendance pa = AttendanceLogic.getPlayerAttendance();
        if ( type == 1) {
            curModel = AttendanceLogic.getModel(pa.atype_id);
        }else if(type == 2){
            curModel = AttendanceLogic.getModel(pa.btype_id);
        } 
        // With no model for the player's id, the popup keeps its current texts and shows no slots.
        if (curModel == null) return;

        int curIdx = 0;
        int listidx = 0;
        bool isRewardOpen = false;
        if (type == 1 ) {
            curIdx = pa.atype_idx;
            // listidx is the scroll target: one past the current index while a check-in is still
            // available, otherwise the index itself (idx 4 with able > 0 gives 5).
            if (pa.atype_able > 0) {
                listidx = curIdx + 1;
            } else {
                listidx = curIdx;
            }
            // Only status 2 enables the final reward button below.
            if (pa.atype_status == 2 ) {
                isRewardOpen = true;
            }
        } else if ( type == 2 ) {
            curIdx = pa.btype_idx;
            if (pa.btype_able > 0) {
                listidx = curIdx + 1;
            } else {
                listidx = curIdx;
            }
            if (pa.btype_status == 2 ){
                isRewardOpen = true;
            }
        }

        rewardItem.onBuild(new RewardItem(curModel.reward), false);
        int period = curModel.period;

        textRewardRemain.text = new System.Text.StringBuilder().Append(curIdx).Append("/").Append(period).ToString();

        // The gauge fill is curIdx/period, capped at 1. For 3 of 7 days the rate is 0.43 and the
        // width (int)(460*0.43) = 197 at height 21. A period of 0 with curIdx > 0 yields infinity,
        // which the cap turns into 1.
        float rate = 0f;
        if (curIdx <= 0) {
            rate = 0;
        } else {
            rate = (curIdx * 1.0f) / period;
        }

        if (rate >= 1) {
            rate = 1f;
        }
        int posX = (int)(460 * rate);
        imgGauge.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(posX, 21);


        textModelTitle.text = curModel.title;
        textDetail.text = curModel.detail;

        int remain = period - curIdx;

        textRewardNotice.text = L.get("ID_POPUP_ATTENDANCE_MSG_LAST_REWARD_MSG_NOTICE", new string[] { remain.ToString() });

        if (isRewardOpen) {
            btnReward.GetComponent<Image>().material = null;
            btnReward.interactable = true;
        } else {
            btnReward.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnReward.interactable = false;
        }

        List<AttendanceItem> itemlist = AttendanceLogic.getAttendanceItemList(curModel.id);

        if (itemlist == null || itemlist.Count <= 0)
            return;

        
        // listCnt is the 1-based dictionary key, so the n-th entry always reuses the slot built
        // for position n.
        int listCnt = 1;
        attendanceCount = 0;
        foreach (AttendanceItem ai in itemlist) {

            GameObject g = null;
            AttendanceSlot s = null;

            if (curAttendanceListItem.ContainsKey(listCnt) ) {
                g = curAttendanceListItem[listCnt];
                s = g.GetComponent<AttendanceSlot>();
            } else {
                g = (GameObject)Instantiate(listitem);
                curAttendanceListItem.Add(listCnt, g);
                s = g.GetComponent<AttendanceSlot>();
            }           
            s.Build(ai, type);

            // SetParent appends the slot as the last child, so slots appear in itemlist order.
            g.transform.SetParent(scrollContent);

            listCnt++;
            attendanceCount++;
        }

        scrollUpdate(listidx);
    }

    /// <summary>
    /// Sizes the content to 280 pixels per slot and scrolls toward the target slot. Targets of 3 or
    /// less keep the view at the left edge. For example, 10 slots with target 5 give width 2800 and
    /// a normalized position of 0.5.
    /// </summary>
    private void scrollUpdate(int curIdx) {

		float sz = 0;
		if (attendanceCount == 0) {
			sz = 0;
		} else {
            sz = (attendanceCount * 280);
        }
        scrollRect.sizeDelta = new Vector2(sz, scrollRect.sizeDelta.y);

        float rate = (curIdx * 1.0f) / attendanceCount;
        if (curIdx <= 3) {
            scrollRectPos.horizontalNormalizedPosition = 0;
        } else {
            scrollRectPos.horizontalNormalizedPosition = rate;
        }
    }

    /// <summary>
    /// Requests the final reward for the shown model and mode; this method itself does not rebuild
    /// the view.
    /// </summary>
    public void onClick() {
        if (curModel == null)
            return;
        if (type == 0)
            return ;
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        AttendanceLogic.doAttendanceGetRewardLast(type, curModel.id);
        
    }

}
