/*
 * Lets the player make a banquet buff. It toggles between two buff types, picks the model for the
 * current type, and lists that type's buff models in a vertical list. The make button is enabled
 * only while a model exists and the make timer's count is zero. While enabled, the timer's tick
 * callback points at updateCounter, so the remaining-time text refreshes each tick; OnDisable
 * clears it. Build calls procStatus first because procStatus sets curModel, which the button state
 * and price read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BanqPopup : MonoBehaviour {
    private Popup basePopup;
    public Text textBtnBuf;
    public RawImage imgBg;
    public Text textRemain;
    public Button btnMake;
    public Text textPrice;

    public Transform scrollContent;
    private GameObject listitem;
    public RectTransform scrollRect;
    public ScrollRect scrollRectPos;

    /// <summary>
    /// Either 1 or 2; reset to 1 on every enable, and onClickType toggles it.
    /// </summary>
    private int curBufType;
    private BufModel curModel;

    private int slotCount;

    /// <summary>
    /// Pooled slots keyed by 1-based position, detached and cleared before each list rebuild.
    /// </summary>
    private Dictionary<int, GameObject> curBufItemList = new Dictionary<int, GameObject>();

    private void onStart() {
        if (basePopup == null) {
            basePopup = this.GetComponent<Popup>();
        }
    }

    private void OnEnable() {
        curBufType = 1;
        if (listitem == null) {
            listitem = Resources.Load("UI/ListItem/BufSlotBanq") as GameObject;
        }

        onStart();
        object[] data = basePopup.getData().data;
        // Paired with the null assignment in OnDisable, so a hidden popup does not receive ticks.
        GuildData.playerBanqMakeTimer.setTickCallback(updateCounter);
        Build();
    }

    private void OnDisable() {
        GuildData.playerBanqMakeTimer.setTickCallback(null);
    }

    private void makeBufId() { 
        curModel = PlayerData.selectBufModel(curBufType);
    }

    private void Build() {
        procStatus();

        imgBg.enabled = false;
        textRemain.text = string.Empty;
        if (curModel == null) {
            btnMake.interactable = false;
            btnMake.GetComponent<Image>().material = ImageLoader.grayMaterial;
            textPrice.text = "0";
        } else {
            int timerCount = GuildData.playerBanqMakeTimer.count;

            // While the timer count is positive the button stays disabled and the price shows 0,
            // even when a model exists.
            if (timerCount > 0) {
                btnMake.interactable = false;
                btnMake.GetComponent<Image>().material = ImageLoader.grayMaterial;
                textPrice.text = "0";
            }else {
                btnMake.interactable = true;
                btnMake.GetComponent<Image>().material = null;
                textPrice.text = Number.commaInt(curModel.use_point);
            }
        }        

        this.BuildList();
        TextureLoader.loadComplete();
    } 

    private void initSlot() {

        if (curBufItemList.Count > 0) {
            foreach (GameObject g in curBufItemList.Values) {
                g.transform.SetParent(null);
                g.GetComponent<GuildBufSlot>().Clear();
            }
        }
    }

    private void BuildList() {

        initSlot();

        List<BufModel> memberList = null;
        // This list is enumerated without a null check, so a null result would throw in the loop.
        memberList = PlayerData.getBufModelListByType(curBufType);

        int listCnt = 1;
        slotCount = 0 ;
        foreach (BufModel card in memberList) {

            GameObject g = null;
            GuildBufSlot s = null;

            if (curBufItemList.ContainsKey(listCnt)) {
                g = curBufItemList[listCnt];
                s = g.GetComponent<GuildBufSlot>();
            } else {
                g = (GameObject)Instantiate(listitem);
                curBufItemList.Add(listCnt, g);
                s = g.GetComponent<GuildBufSlot>();
            }
            // Reused slots still hold the previous entry, so they are cleared before being built
            // again.
            s.Clear();

            s.Build(card);

            g.transform.SetParent(scrollContent);

            listCnt++;
            slotCount++;
        }

        scrollUpdate();
        updateCounter();
    }

    /// <summary>
    /// The height is 40 per slot plus 100; for example, 5 slots give 300. ForceUpdateCanvases
    /// applies the new size within the same frame.
    /// </summary>
    private void scrollUpdate() {
		float 	sz = 0;
		if (slotCount == 0) {
			sz = 0;
		} else {
			sz = (slotCount * 40);
		}
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, (sz + 100));
        Canvas.ForceUpdateCanvases();
    }

    private void procStatus() {
        if(curBufType == 1) {
            textBtnBuf.text = L.get("ID_COMMON_CONST_MSG_BUF_TYPE_ATK");
        }else if (curBufType == 2) {
            textBtnBuf.text = L.get("ID_COMMON_CONST_MSG_BUF_TYPE_EXP");
        }

        makeBufId();
    }

    public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    private void onEnd() {
    }

    public void onClickMake() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // onClose is passed as the request's callback; curModel is read without a null check here.
        PlayerLogic.reqBanqOpen(curModel.id, this.onClose);
    }

    /// <summary>
    /// Toggles between the two types and rebuilds the status, button and list.
    /// </summary>
    public void onClickType() {

        if (curBufType == 1) {
            curBufType = 2;
        } else if (curBufType == 2) {
            curBufType = 1;
        } 

        Build();
    }

    public void onClickOpen() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
    }

    private void updateCounter() {
        int count = GuildData.playerBanqMakeTimer.count;

        if (count > 0) {
            // The count is split into hours, minutes and seconds; for example, 3725 gives h=1,
            // m=2, s=5, each formatted by Number.TwoDigitInt.
            int h = count / 3600;
            int modh = count % 3600;
            int m = modh / 60;
            int s = modh % 60;

            imgBg.enabled = true;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(L.get("ID_POPUP_BANQ_MSG_CHARGE_NOTICE")).Append(" ").Append(Number.TwoDigitInt(h)).Append(":").Append(Number.TwoDigitInt(m)).Append(":").Append(Number.TwoDigitInt(s));
            textRemain.text = sb.ToString();

        }else {
            imgBg.enabled = false;
            textRemain.text = string.Empty;
        }
    }
}
