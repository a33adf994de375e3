/*
 * Mailbox page with two tabs, 1 for normal mail and 2 for reward mail. OnEnable requests the
 * normal list, looks up the scroll content once, builds, and subscribes Build to
 * PlayerData.onCallBack and MailData.onMailUpdater, so later data changes redraw the page. Build
 * refreshes the silver panel, the tab highlights and badges, and the list. BuildList pools slot
 * objects by 1-based position, as Page_Mix does. The action button writes mail on tab 1 and claims
 * all rewards on tab 2.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * 프로세스
 */
public class Page_Post : MonoBehaviour {
    public GameObject[] btnClickTab;
    /// <summary>
    /// Entry curTab-1 highlights the open tab.
    /// </summary>
    public GameObject[] btnSelectTab;
    /// <summary>
    /// Index 0 is the normal-mail badge, index 1 the reward-mail badge.
    /// </summary>
    public GameObject[] remainCount;
    public GameObject objSilverPanel;
    private int curTab = 0;

    //LIST
    private Transform scrollContent;
    private GameObject listitem;
	private RectTransform scrollRect;
    /// <summary>
    /// Content position recorded at the first onStart; OnEnable moves the content back to it on
    /// every enable.
    /// </summary>
    private Vector3 posList;

    public Text textNotice;
    public Text textCurCount;
    public Text maxCount;

    //btn
    public Button btnGetAll;
    public Text textGetAll;

    int postCount = 0;

    Dictionary<int, GameObject> curPostListItem = new Dictionary<int, GameObject>();

    public Page_Post() {
    }

    public void onClear() {
        initTab();
    }

    void OnEnable() {
        curTab = 1;

        // Build below shows whatever MailData already holds; the subscriptions let a later update
        // redraw it.
        MailLogic.reqMailListNormal();

        // Must run before Build, which reads scrollContent, listitem and scrollRect.
        onStart();

        onClear();
        
        Build();

        PlayerData.onCallBack += Build;
	    
		MailData.onMailUpdater += Build;

        scrollContent.transform.position = new Vector3(posList.x,posList.y,posList.z);
    }

    void OnDisable() {
        // Paired with the subscriptions in OnEnable.
        PlayerData.onCallBack -= Build;
		MailData.onMailUpdater -= Build;
        onEnd();
    }

    private void Build()
    {
        Player player = PlayerData.get();
        objSilverPanel.GetComponent<SilverPanel>().Build(player.silver, true);
        procTab();
        BuildList();

        TextureLoader.loadComplete();
    }

	private void initPostSlot(){
		
		if(curPostListItem.Count > 0)
		{
			foreach(var key in curPostListItem.Keys)
			{
				GameObject obj = curPostListItem[key];
				obj.transform.SetParent(null);
				obj.GetComponent<PostListItem>().Clear();
			}
		}
	}

	private void BuildList() {
		
		// Detaches all pooled slots, so an empty list leaves the content empty.
		initPostSlot();
		
		List<Mail> mailList = null;
        if (curTab == 1) {
            mailList = MailData.getNormalMailList();
            // The total is shown even when the list turns out empty.
            textCurCount.text = MailData.totalNormal.ToString();
        }
        else {
            mailList = MailData.getRewardMailList();
            textCurCount.text = MailData.totalReward.ToString();
        }

        if (mailList == null || mailList.Count <= 0){
			return;
		}
		
		int idx = 1;
		postCount = 0;
        foreach (Mail mail in mailList){
			GameObject itemObj = null;
            PostListItem item = null;
			
			if (curPostListItem.ContainsKey(idx))
            {
                itemObj = curPostListItem[idx];
                item = itemObj.GetComponent<PostListItem>();
            }
            else
            {
                itemObj = (GameObject)Instantiate(listitem);
                curPostListItem.Add(idx, itemObj);
                item = itemObj.GetComponent<PostListItem>();
            }
			
			item.Clear();
            item.Build(mail);
			itemObj.transform.SetParent(scrollContent);
			idx+=1;
			postCount+=1;
        }
    	scrollUpdate();
    }

	private void scrollUpdate() {
        float rY = 0;
        if (postCount == 0) {
            rY = 0;
        }
        else {
			// Each mail adds 108 and a fixed 500 is added below; 4 mails give 932.
			rY = postCount * 108;
        }

		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, rY+500);
    }

    public void onStart() {
        if (scrollContent == null) {
            scrollContent = transform.Find("스크롤/마스크/내용");
            listitem = Resources.Load("UI/ListItem/PostListItem") as GameObject;
			scrollRect = scrollContent.GetComponent <RectTransform>();
            posList = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
        }
    }

    public void onEnd() {
        objSilverPanel.GetComponent<SilverPanel>().OnEnd();
    }

    private void initTab() {
        foreach (GameObject btn in btnSelectTab) {
            // Hides every highlight and badge; procTab then turns on only the current ones.
            btn.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }

        foreach (var rcIcon in remainCount) {
            rcIcon.gameObject.SetActive(false);
        }
    }

    private void procTab() {
        initTab();
        btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);
        // A badge shows only when its remaining count is above zero.
        if (MailData.remainNormal > 0) {
            remainCount[0].gameObject.SetActive(true);
            remainCount[0].gameObject.GetComponentInChildren<Text>().text = MailData.remainNormal.ToString();
        }

        if (MailData.remainReward > 0) {
            remainCount[1].gameObject.SetActive(true);
            remainCount[1].gameObject.GetComponentInChildren<Text>().text = MailData.remainReward.ToString();
        }

        if (curTab == 1) {
            textGetAll.text = L.get("ID_COMMON_CONST_MSG_POST_BTN_NAME1");

        }
        else {
            textGetAll.text = L.get("ID_COMMON_CONST_MSG_POST_BTN_NAME2");
        }
    }

    /// <summary>
    /// No same-tab check: clicking the open tab sends the request again and rebuilds the list from
    /// the data already held.
    /// </summary>
    public void onClickTab(int tab) {
		SoundManager.playSound(SoundManager.Ch.UI, "click"); // 소리 - 터치------------------------------
		if(tab == 2){
			TextureLoader.startLoading(0f); //다시 읽으려면 초기화 해줘야 함
			MailLogic.reqMailListReward();
		}else{
			TextureLoader.startLoading(0f); //다시 읽으려면 초기화 해줘야 함
			MailLogic.reqMailListNormal();
		}
		
		curTab = tab;
		procTab();
		BuildList();
    }

    public void onBack() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back"); // 소리 - 뒤로가기------------------------------
        GameView.loadPage("main", true);
    }

    public void onCLickBtnG() {
		SoundManager.playSound(SoundManager.Ch.UI, "click"); // 소리 - 일반 버튼------------------------------
        // The button's meaning follows the tab, matching the label set in procTab.
        if (curTab == 1) {
            GameView.loadPopupSimple("mail_write");
        }
        else {
            MailLogic.doGetRewardAll();
        }
    }
}
