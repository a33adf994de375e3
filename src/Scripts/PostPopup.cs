/*
 * Mailbox popup with two tabs, normal mail (1) and reward mail (2), each shown as a scroll list
 * with an unread-count badge, plus a detail panel for one mail. Switching tabs only requests that
 * tab's list from MailLogic. Redrawing happens in Build, which is subscribed to
 * PlayerData.onCallBack and MailData.onMailUpdater while the popup is enabled. Build marks the
 * tab, updates badges and the button label, then rebuilds list slots that are cached by 1-based
 * position. mode and curMail record whether the detail panel is open, and the delete and reply
 * actions work on curMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


// 우편함
public class PostPopup : MonoBehaviour
{
	private int curTab;
	public  GameObject[] btnClickTab;
    public GameObject[] btnSelectTab;
    public GameObject[] remainCount;

    public Transform scrollContent;
    private GameObject listitem;
    public RectTransform scrollRect;
    public ScrollRect scrollRectPos;
    public Text textNotice;
    public Text textCurCount;
    public Text maxCount;
    public Button btnGetAll;
    public Text textGetAll;

    // 확인
    public GameObject objView;
    public Transform scrollContentView;
    public RectTransform scrollRectView;
    public ScrollRect scrollRectPosView;
    public Text textTitle;
    public Text textDate;
    public Text textDetail;
    public Text textWriter;
    public Button btnReply;
    public GameObject objBlank;

    private Popup basePopup;

    /// <summary>
    /// Slots cached by list position starting at 1 and reused on every rebuild.
    /// </summary>
    private Dictionary<int, GameObject> curPostListItem = new Dictionary<int, GameObject>();

    private int mode; // 1 - 리스트, 2 - 상세보기

    // 상세보기 모드에서 선택된 메일
    private Mail curMail;

    private System.Action callback;

    private int postCount = 0;

    private void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

	public void onClear()
    {
        initTab();
        objBlank.SetActive(false);
    }
    private void initTab()
    {
        foreach (GameObject obj in btnSelectTab)
        {
            // GetComponent<CanvasRenderer>().gameObject is the same object, so this hides the tab
            // highlight. If the object has no CanvasRenderer, the access throws.
            obj.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }

        foreach (GameObject obj in remainCount)
        {
            obj.gameObject.SetActive(false);

        }
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        object[] param = basePopup.getData().data;

        if (listitem == null) {
            listitem = Resources.Load("UI/ListItem/PostListItem") as GameObject;
        }

        MailData.callbackViewMail = new Action<Mail>(viewMail);

        // Every opening starts on the normal tab in list mode.
        curTab = 1;
        mode = 1;

        onClear();
        Build();
        closeViewObj();
        // Subscribed after the first build. The matching -= in OnDisable removes it, because
        // delegates for the same method on this instance compare equal.
        PlayerData.onCallBack += new Action(Build);
        MailData.onMailUpdater += new Action(Build);
    }

    private void OnDisable()
    {
        MailData.callbackViewMail = null;
        PlayerData.onCallBack -= new Action(Build);
        MailData.onMailUpdater -= new Action(Build);
    }

	public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
	}

    private void Build()
    {
        procTab(); 
        BuildList();
        TextureLoader.loadComplete();
    }

    private void procTab()
    {
        initTab();

        btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);


        // initTab has already hidden both badges, so a badge shows only for a positive count.
        if (MailData.remainNormal > 0)
        { 
            remainCount[0].gameObject.SetActive(true);
            remainCount[0].gameObject.GetComponentInChildren<Text>().text = MailData.remainNormal.ToString();
        }

        if (MailData.remainReward > 0)
        { 
            remainCount[1].gameObject.SetActive(true);
            remainCount[1].gameObject.GetComponentInChildren<Text>().text = MailData.remainReward.ToString();
        }
        
        if (curTab == 1)
        {
            textGetAll.text = L.get("ID_COMMON_CONST_MSG_POST_BTN_NAME1"); // 모두 수락
        }
        else
        {
            textGetAll.text = L.get("ID_COMMON_CONST_MSG_POST_BTN_NAME2"); // 수락 보상 
        }

       

        // In detail mode the open mail is shown again, so a data update while it is being read
        // keeps the panel current.
        if (mode == 1)
        {
            scrollRectPos.gameObject.SetActive(true);
        }
        else
        {
            scrollRectPos.gameObject.SetActive(false);
            if (curMail != null)
            {
                viewMail(curMail);
            }
        }
    }

    public void onClickTab(int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Both branches close the detail panel and request that tab's list. Nothing is rebuilt
        // here; the list appears on a later Build, such as one triggered by
        // MailData.onMailUpdater.
        if (tab == 2)
        {
            closeViewObj();
            MailLogic.reqMailListReward();
        }
        else
        {
            closeViewObj();
            MailLogic.reqMailListNormal();
        }
        curTab = tab;
    }

    // 우편 리스트 init 
    private void initPostSlot()
    {
        if (curPostListItem.Count > 0)
        {
            foreach (GameObject slot in curPostListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<PostListItem>().Clear();
            }
        }
    }

    // 리스트 생성 
    private void BuildList()
    {
        if (objBlank.activeSelf)
        {
            objBlank.SetActive(false);
        }

        objBlank.SetActive(false);
        initPostSlot();

        List<Mail> mailList = null;

        if (curTab == 1)
        {
            mailList = MailData.getNormalMailList();
            // The count label shows MailData's total for the tab, not the number of slots built.
            textCurCount.text = MailData.totalNormal.ToString();
        }
        else
        {
            mailList = MailData.getRewardMailList();
            textCurCount.text = MailData.totalReward.ToString();
        }
        // An empty list shows the blank placeholder and leaves the scroll size unchanged.
        if (mailList == null || mailList.Count <= 0)
        {
            objBlank.SetActive(true);
            return;
        }
        int szNo = 1;
        postCount = 0;
        foreach (Mail mail in mailList)
        {
            GameObject target = null;
            PostListItem component = null;

            if (curPostListItem.ContainsKey(szNo))
            {
                target = curPostListItem[szNo];
                component = target.GetComponent<PostListItem>();
            }
            else
            {
                target = Instantiate(listitem);
                curPostListItem.Add(szNo, target);
                component = target.GetComponent<PostListItem>();
            }
            // Each reused slot is cleared before being rebuilt with the new mail.
            component.Clear();
            component.Build(mail);
            target.transform.SetParent(scrollContent);
            szNo++;
            postCount++;
        }

        scrollUpdate();
    }


    private void scrollUpdate()
    {
        float tempHeight = 0;
        if (postCount == 0)
        {
            tempHeight = 0;
        }
        else
        {
            // Each row counts as 108 units plus a 500 margin: 4 mails give 432+500 = 932.
            tempHeight = postCount * 108;
        }
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, tempHeight + 500);
        scrollRectPos.verticalNormalizedPosition = 1;
    }
    // END 리스트 생성

    public void viewMail(Mail mail)
    {
        curMail = mail;
        scrollRectPos.gameObject.SetActive(false);
        objView.SetActive(true);
        mode = 2;

        textTitle.text = mail.title;
        textDate.text = ClientTime.getTimeToStr(mail.mail_at);
        textDetail.text = mail.detail;
        textWriter.text = mail.sender; 

        // Mail with a positive is_op cannot be answered, so the reply button is disabled and
        // grayed.
        if (mail.is_op > 0)
        {
            btnReply.interactable = false;
            btnReply.GetComponent<Image>().material = ImageLoader.grayMaterial;
        }
        else
        {
            btnReply.interactable = true;
            btnReply.GetComponent<Image>().material = null;
        }
         
        // Only the scroll position is reset; the detail content size is not recomputed here.
        scrollRectPosView.verticalNormalizedPosition = 1;
    }

    public void onClickViewBack()
    {
        closeViewObj();
        mode = 1;
        Build();
    }

    private void closeViewObj()
    {
        curMail = null;
        objView.SetActive(false);
        mode = 1;
    }

    public void onCLickBtnG()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // On the normal tab the button opens an empty mail form; on the reward tab it claims all
        // rewards.
        if (curTab == 1)
        {
            GameView.loadPopupSimple("mail_write");
        }
        else
        {
            // 수락 보상
            MailLogic.doGetRewardAll();
        }
    }

    public void deleteOne()
    {
        if (curMail == null)
        {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // The panel closes right after the delete request; the list changes when Build next runs.
        MailLogic.doDelOne(curMail);
        closeViewObj();
    }

    public void writeMail()
    {
        if (curMail == null)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // The reply form receives the sender of the open mail.
        GameView.loadPopupSimple("mail_write",curMail.sender);
    }
}
