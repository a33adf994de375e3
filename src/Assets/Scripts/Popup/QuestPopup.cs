/*
 * Shows the quest list in a popup with three tabs, and each tab is filled from
 * Quest2Data.getQuestList using the tab number. OnEnable picks the opening tab from the remaining
 * counts, resets the view and builds it. It then subscribes Build to PlayerData and Quest2Data
 * change events, so the list redraws while the popup is open, and OnDisable removes those hooks.
 * Build refreshes the tab highlights and count badges through procTab, then refills the scroll
 * content from a pool of list items keyed by row position. A level-up hook shows an effect for 1.5
 * seconds before handing control to QuestLogic2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuestPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;

    //Top area
    private int curTab = 0;

    public GameObject [] btnClickTab;
    public GameObject [] btnSelectTab;

    //Remain count : Daily, Repeat, Normal
    public GameObject [] remainCount;

    //List
    public GameObject blankPanel;
	public Transform scrollContent;
	private GameObject listitem;
	/// <summary>
	/// Pool of instantiated list items keyed by 1-based row position. Entries are reused across
	/// builds and never destroyed here.
	/// </summary>
	Dictionary<int, GameObject> curQuestItemList = new Dictionary<int, GameObject> ();
	private int questCount = 0;
    public RectTransform scrollRect;
    public ScrollRect scrollRectPos;

    //LevelUp
    public GameObject objLevelUpEffect;

    //FadeInTimer,Time
    public CanvasGroup canvasGroupObj;

	void Awake ()
    {
		basePopup = GetComponent<Popup>();
	}

    void Start ()
    {
    }

    //Off Popup and Clear
    public void onClear()
    {
        initTab();

        blankPanel.SetActive(false);

        objLevelUpEffect.SetActive(false);
        canvasGroupObj.alpha = 0f;
	}

	void OnEnable ()
    {
        var obj = basePopup.getData().data;

        if (listitem == null)
        {
            // The prefab is loaded once and cached for every later instantiation.
            listitem = Resources.Load("UI/ListItem/QuestListItem") as GameObject;
        }

        // The opening tab prefers tab 3 when remainNormal is positive, then tab 2 for
        // remainRepeat, then tab 1 for remainDaily, and falls back to tab 3 when all are zero;
        // e.g. remainNormal 0, remainRepeat 2 and remainDaily 5 open tab 2.
        if (Quest2Data.remainNormal > 0)
        {
            curTab = 3;
        }
        else if (Quest2Data.remainRepeat > 0)
        {
            curTab = 2;
        }
        else if (Quest2Data.remainDaily > 0)
        {
            curTab = 1;
        }
        else
        {
            curTab = 3;
        }

        onClear ();

        Build ();

        // Handlers are added with += and removed in OnDisable, so each enable and disable pair
        // leaves these delegates as it found them. The level-up hook is a plain assignment that
        // replaces any previous handler.
        PlayerData.onCallBack += Build;
        Quest2Data.onQuest2Updater += Build;
        Quest2Data.onLevelupUpdater = onLevelUpEffect;
    }

    void OnDisable ()
    {
        PlayerData.onCallBack -= Build;
        Quest2Data.onQuest2Updater -= Build;
        Quest2Data.onLevelupUpdater = null;
    }

    public void onClose ()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup ();
    }

    void Build ()
    {
        procTab();
        BuildList();
        TextureLoader.loadComplete();
    }

    //Init List
    void initQuestSlot ()
    {
        // Detaching every pooled item empties the scroll content, so BuildList reattaches only the
        // rows it needs. Pooled items beyond the new count stay detached.
        if (curQuestItemList.Count > 0) {
            foreach (GameObject each in curQuestItemList.Values) {
                each.transform.SetParent (null);
                each.GetComponent<QuestListItem> ().Clear ();
            }
        }

        blankPanel.SetActive(false);
    }

    int compareQuest(Quest2 one, Quest2 two)
    {
        // Puts quests in state 2 ahead of all others, then sorts by ascending group_id; e.g.
        // (state 1, group 5), (state 2, group 9), (state 2, group 3) sort to group 3, group 9,
        // group 5.
        if (two.state == 2 && one.state != 2)
            return 1;
        if (one.state == 2 && two.state != 2)
            return -1;

        return one.group_id.CompareTo(two.group_id);
    }

    void BuildList ()
    {
        //Clear List
        initQuestSlot();

        List<Quest2> questList = null;

        //Build
        if (curTab == 1)
        {
            questList = Quest2Data.getQuestList(1);
        }
        else if (curTab == 2)
        {
            questList = Quest2Data.getQuestList(2);
        }
        else if (curTab == 3)
        {
            questList = Quest2Data.getQuestList(3);
        }

        if (questList != null)
            questList.Sort(new System.Comparison<Quest2>(compareQuest));

        // An empty or missing list shows blankPanel and returns before scrollUpdate runs.
        if(questList == null || questList.Count <= 0)
        {
            blankPanel.SetActive(true);
            return;
        }

        int real_index = 1;
        questCount = 0;

        foreach (Quest2 data in questList)
        {
            GameObject root = null;
            QuestListItem logic = null;

            // Row N reuses pool entry N when it exists; otherwise a new item is instantiated and
            // stored under N.
            if (curQuestItemList.ContainsKey(real_index))
            {
                root = curQuestItemList[real_index];
                logic = root.GetComponent<QuestListItem>();
            }
            else
            {
                root = Object.Instantiate(listitem) as GameObject;
				curQuestItemList.Add (real_index, root);
				logic = root.GetComponent<QuestListItem>();
            }

            logic.Clear();
            logic.Build(data);

            // Items are reparented in sorted order, which gives their order on screen.
            root.transform.SetParent (scrollContent);

            real_index++;
            questCount++;
        }

        scrollUpdate();
    }

    void scrollUpdate()
    {
        float height = 0f;

        if (questCount == 0)
        {
            height = 0f;
        }
        else
        {
            //54 + 10 + 26 + 52
            height = (float)questCount * (54 + 10 + 26 + 52);
        }

        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, height + 500);
    }

    void initTab ()
    {
        //Highlight
        foreach (GameObject each in btnSelectTab)
        {
            each.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }

        //notice
        foreach (GameObject each in remainCount)
        {
            each.gameObject.SetActive(false);
        }
    }

    void procTab ()
    {
        initTab();

        //Tab Effect
        btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);

        //remain count update
        if (Quest2Data.remainNormal > 0)
        {
            // Badge indices are 0 for daily, 1 for repeat and 2 for normal, which is the tab
            // number minus one. initTab has already hidden all badges, so only counts above zero
            // are shown.
            remainCount[2].gameObject.SetActive(true);
            remainCount[2].gameObject.GetComponentInChildren<Text>().text = Quest2Data.remainNormal.ToString();
        }

        if (Quest2Data.remainDaily > 0)
        {
            remainCount[0].gameObject.SetActive(true);
            remainCount[0].gameObject.GetComponentInChildren<Text>().text = Quest2Data.remainDaily.ToString();
        }

        if (Quest2Data.remainRepeat > 0)
        {
            remainCount[1].gameObject.SetActive(true);
            remainCount[1].gameObject.GetComponentInChildren<Text>().text = Quest2Data.remainRepeat.ToString();
        }
    }

    public void onClickTab (int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // Switching tabs runs procTab and BuildList directly rather than going through Build.
        curTab = tab;

        //Alt_TopAreaRenewal...
        procTab();
        BuildList();
    }

    public void onLevelUpEffect ()
    {
        canvasGroupObj.alpha = 1f;
        objLevelUpEffect.SetActive(true);
        SoundManager.playSound(SoundManager.Ch.UI, "player_levelup");
        // The coroutine hides the effect after 1.5 seconds. Calling this again before then starts
        // a second coroutine with its own timer.
        StartCoroutine(onStartEffect());
    }

    IEnumerator onStartEffect()
    {
        yield return new WaitForSeconds (1.5f);
        canvasGroupObj.alpha = 0f;
        objLevelUpEffect.SetActive(false);

        // QuestLogic2 is notified only after the effect has been hidden.
        QuestLogic2.onAfterItemEffect();

        yield break;
    }
}
