/*
 * Shows the player's owned cards filtered by a type tab, together with the currency header, a type
 * description, an owned/total count and, during the tutorial, a quest hint. On enable it looks up
 * its child objects once, resets to the first tab and subscribes Build and BuildTop to data-change
 * events, which OnDisable removes again. Build refreshes everything in a fixed order and runs
 * again on each allowed tab click and on each card data update. Card slots are pooled by list
 * position and reparented into the scroll content on every rebuild instead of being destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Text;

public class Page_CardInfo : MonoBehaviour {
    /// <summary>
    /// Set at the end of init, so the child lookups and tab dictionaries are filled only on the
    /// first successful enable.
    /// </summary>
    private bool isSet = false;
    private GameObject objArmySlot;
    private ScrollRect scrollRectList;
    private Transform scrollMain;
    private RectTransform rectScroll;

	private SilverPanel panelSilver;
    private CashPanel panelCash;

    private Dictionary<int, Button> tabButtonDic = new Dictionary<int, Button>();
    private Dictionary<int, GameObject> tabSelectDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool of instantiated slots keyed by 1-based position in the sorted list; entries are reused
    /// on later builds and never removed.
    /// </summary>
    private Dictionary<int, GameObject> curCardListDic = new Dictionary<int, GameObject>();
    private Text textType;
    private Text textCount;
    private Text textDetail;
	private Text textBtnName;
	private GameObject objblank;
	private Vector3 blankVecter = new Vector3(0, 0, 0);

	private int curTab;
    private GameObject objTutorialCardSelect;
    private GameObject objTutorialBack;
    private GameObject objTutorialDeploy;
    private GameObject objTutorialReinforce;
    private GameObject objTutorialLevelArr;

    private Vector3 startPos;
    private Ray ray;
    private RaycastHit hit;

    private void init()
    {
        if (!isSet)
        {
            // Each Find path must exist under this object, because a missing child makes the
            // following gameObject or GetComponent access throw on the first enable.
            objArmySlot = PrefabLoader.load("army_slot");
            scrollRectList = gameObject.transform.Find("스크롤").gameObject.GetComponent<ScrollRect>();
            scrollMain = gameObject.transform.Find("스크롤/마스크/내용");
            rectScroll = gameObject.transform.Find("스크롤/마스크/내용").gameObject.GetComponent<RectTransform>();
            panelSilver = gameObject.transform.Find("상단/실버/TopSilver").gameObject.GetComponent<SilverPanel>();
            panelCash = gameObject.transform.Find("상단/캐시/TopCash").gameObject.GetComponent<CashPanel>();
            textType = gameObject.transform.Find("우측설명/text_type").gameObject.GetComponent<Text>();
            textCount = gameObject.transform.Find("우측설명/text_count").gameObject.GetComponent<Text>();
            textDetail = gameObject.transform.Find("우측설명/text_detail").gameObject.GetComponent<Text>();
			textBtnName = gameObject.transform.Find("우측설명/btn_deploy/name").gameObject.GetComponent<Text>();
            objblank = gameObject.transform.Find("빈칸").gameObject;
            objTutorialCardSelect = gameObject.transform.Find("튜토리얼/tuto_level").gameObject;
            objTutorialBack = gameObject.transform.Find("튜토리얼/tuto_back").gameObject;
            objTutorialDeploy = gameObject.transform.Find("튜토리얼/tuto_deploy").gameObject;
            objTutorialReinforce = gameObject.transform.Find("튜토리얼/tuto_reinforce").gameObject;
            objTutorialLevelArr = gameObject.transform.Find("튜토리얼/tuto_level_arr").gameObject;

            tabButtonDic.Clear();
            tabSelectDic.Clear();

            tabButtonDic.Add(0, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_모두/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(0, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_모두/img_select").gameObject);

            tabButtonDic.Add(1, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_보병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(1, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_보병/img_select").gameObject);

            tabButtonDic.Add(2, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_궁병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(2, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_궁병/img_select").gameObject);

            tabButtonDic.Add(3, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_전술병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(3, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_전술병/img_select").gameObject);

            tabButtonDic.Add(4, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_방패병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(4, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_방패병/img_select").gameObject);

            tabButtonDic.Add(5, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_기병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(5, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_기병/img_select").gameObject);

            tabButtonDic.Add(6, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_정란병/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(6, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_정란병/img_select").gameObject);

            tabButtonDic.Add(7, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_책략/btn_normal").gameObject.GetComponent<Button>());
            tabSelectDic.Add(7, gameObject.transform.Find("탭버튼영역/레이아웃/버튼_책략/img_select").gameObject);

            // Set last, so an exception in any lookup above leaves it false and the whole setup
            // runs again on the next enable; the Clear calls before the Adds keep that rerun from
            // hitting duplicate keys.
            isSet = true;
        }
    }

    /// <summary>
    /// Hides every tutorial hint; Build calls it before BuildScroll, so afterwards only the hints
    /// chosen for the current quest are visible.
    /// </summary>
    private void OnClearTutorial()
    {
        if (objTutorialCardSelect != null && objTutorialCardSelect.activeSelf)
        {
            objTutorialCardSelect.SetActive(false);
        }

        if (objTutorialLevelArr != null && objTutorialLevelArr.activeSelf)
        {
            objTutorialLevelArr.SetActive(false);
        }

        if (objTutorialReinforce != null && objTutorialReinforce.activeSelf)
        {
            objTutorialReinforce.SetActive(false);
        }

        if (objTutorialBack != null && objTutorialBack.activeSelf)
        {
            objTutorialBack.SetActive(false);
        }

        if (objTutorialDeploy != null && objTutorialDeploy.activeSelf)
        {
            objTutorialDeploy.SetActive(false);
        }
    }

    void OnEnable()
    {
        init();

        // Each enable starts on tab 1, the all-types view, whatever tab was open before.
        curTab = 1;

		// Subscribed here and removed in OnDisable so a disabled page gets no refreshes and
		// re-enabling does not add a second handler.
		PlayerData.onCallBack += BuildTop;
        CardData.updater += Build;
		Build ();
	}
	
	void OnDisable()
	{
		PlayerData.onCallBack -= BuildTop;
        CardData.updater -= Build;
    }

	/// <summary>
	/// Redraws only the cash and silver header from PlayerData.player; it runs alone on player data
	/// callbacks and as part of Build.
	/// </summary>
	private void BuildTop()
	{
		Player player = PlayerData.player;

		panelCash.Build (player.cash, true);
		panelSilver.Build (player.silver, true);
	}

	/// <summary>
	/// Full refresh: hides the empty-list marker and tutorial hints, calls
	/// CardData.chkMakeDeployMap before anything is drawn, redraws header, tab and scroll in that
	/// order, and ends with TextureLoader.loadComplete.
	/// </summary>
	private void Build()
	{
        if(objblank.activeSelf)
        {
            objblank.SetActive(false);
        }

		CardData.chkMakeDeployMap ();
		OnClearTutorial ();
		textBtnName.text = L.get("ID_PAGE_CARD_INFO_MSG_DEPLOY_LINK_NOTICE");
		BuildTop ();
		BuildTab ();
		BuildScroll ();
        TextureLoader.loadComplete();
    }

	private void initTab()
	{
        if(tabSelectDic.Count > 0)
        {
            foreach(GameObject obj in tabSelectDic.Values)
            {
                if(obj.activeSelf)
                {
                    obj.SetActive(false);
                }
            }
        }
	}

	/// <summary>
	/// Marks the selected tab and fills the type label and description; curTab must be 1 to 8,
	/// since it is looked up as key curTab - 1 and a missing key throws before the switch is
	/// reached.
	/// </summary>
	private void BuildTab()
	{
		initTab ();

		GameObject obj = tabSelectDic [curTab - 1];
		obj.SetActive (true);

		switch (curTab)
		{
			case 1:
				textType.text = "All:";
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_ALL");
				break;
			case 2:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_SWORD");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_SWORD");
				break;
			case 3:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_BOW");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_BOW");
				break;
			case 4:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_MAGIC");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_MAGIC");
				break;
			case 5:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_SHIELD");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_SHIELD");
				break;
			case 6:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_HORSE");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_HORSE");
				break;
			case 7:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_CAR");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_CAR");
				break;
			case 8:
				textType.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_NAME_SKILL");
				textDetail.text = L.get("ID_PAGE_CARD_INFO_MSG_TYPE_DETAIL_SKILL");
				break;

			default:
				break;
		}
	}

    /// <summary>
    /// Detaches every pooled slot from the scroll content and clears it; BuildScroll reattaches
    /// only as many as the new list needs, so extra slots left over from a longer earlier list stay
    /// detached.
    /// </summary>
    private void initCardSlot()
    {
        if (curCardListDic.Count > 0)
        {
            foreach (GameObject gObj in curCardListDic.Values)
            {
                gObj.transform.SetParent(null);

                gObj.GetComponent<ArmyInfoSlot>().Clear();
            }
        }
    }

    /// <summary>
    /// Number of slots placed by the last BuildScroll; it feeds the count text and the content
    /// height.
    /// </summary>
    private int slotCount = 0;
    /// <summary>
    /// Fills the scroll with the current tab's cards sorted by compareGrade, then sets the count
    /// text, the content height and the tutorial hint.
    /// </summary>
    private void BuildScroll()
	{
		int cardTotal = CardData.getTotalCountCard ();

		List<Card> list = CardData.getCardListByType (curTab);

        initCardSlot();

        // With no cards the count reads "0/total" and the blank marker is shown, and the method
        // returns before resizing the content or showing any tutorial hint.
        if (list.Count <= 0)
        {
            textCount.text = new StringBuilder().Append("0/").Append(cardTotal).ToString();
            objblank.SetActive(true);
            return;
        }

        list.Sort(compareGrade);

		int count = 1;
        slotCount = 0;
		foreach (Card card in list)
		{
			GameObject slot = null;
			ArmyInfoSlot slotObj = null;
			// The slot for this position is reused from the pool if present; otherwise a new one
			// is instantiated from the army_slot prefab, registered and initialized once with
			// Init.
			if (curCardListDic.ContainsKey (count)) {
				slot = curCardListDic [count];
				slotObj = slot.GetComponent<ArmyInfoSlot> ();
			} else {
				slot = GameObject.Instantiate (objArmySlot);
				curCardListDic.Add (count, slot);

				slotObj = slot.GetComponent<ArmyInfoSlot> ();

				slotObj.Init ();
			}
            // Clear runs on reused and new slots alike, so every slot is built from a cleared
            // state.
            slotObj.Clear();

			slotObj.Build (card.card_id, 0);

			slot.transform.SetParent (scrollMain);

			count++;
            slotCount++;
		}
        
        textCount.text = new StringBuilder().Append(slotCount).Append("/").Append(cardTotal).ToString();

        float scrollSize = 0;
        if (slotCount == 0)
        {
            scrollSize = 0;
        }
        else if(slotCount == 1)
        {
            scrollSize = 195;
        }
        else
        {
            // Five slots per row at 195 units each, with integer division rounding rows up: 7
            // slots give ((7 - 1) / 5 + 1) * 195 = 390, while 5 slots give 195.
            scrollSize = (((slotCount - 1) / 5) + 1) * 195;
        }

        // 사이즈는 조절하고
        scrollRectList.verticalNormalizedPosition = 1;
        // Only the content height is changed; its width is kept.
        rectScroll.sizeDelta = new Vector2(rectScroll.sizeDelta.x, scrollSize);

		// Hints are shown only while player.tutorial is 0 or less and a main quest exists; a quest
		// in state 1 with one of the listed conditions gets its matching hint, and any other
		// quest, including one not in state 1, gets the back hint.
		if (PlayerData.player.tutorial <= 0) {
			Quest2 quest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}

            if (quest != null) {
				if (quest.state == 1 && quest.cond.Equals ("reach_card_level")) {	// 카드 레벨업 시켜주세염~
                    
                    objTutorialCardSelect.SetActive(true);
                    objTutorialLevelArr.SetActive(true);
                }
                else if (quest.state == 1 && quest.cond.Equals ("reach_deploy")) {	// 편성하세염~
                    objTutorialDeploy.SetActive(true);
                }
                else if (quest.state == 1 && quest.cond.Equals ("do_card_reinforceup")) {	// 강화 업 시켜주세염~
                    objTutorialReinforce.SetActive(true);
				} else {
                    objTutorialBack.SetActive (true);
				}
			}
		}
	}

    /// <summary>
    /// Sort order: higher grade first, then higher level, then name1 ascending, with each
    /// descending step made by multiplying CompareTo by -1; for example grade 5 level 1 sorts
    /// before grade 4 level 30, and two grade 4 level 30 cards are ordered by name1.
    /// </summary>
    private int compareGrade(Card x, Card y)
    {
        int order = x.getGrade().CompareTo(y.getGrade()) * -1;
        if (order == 0)
        {
            order = x.level.CompareTo(y.level) * -1;
        }
        else
        {
            return order;
        }

        if (order == 0)
        {
            return x.model.name1.CompareTo(y.model.name1);
        }
        else
        {
            return order;
        }
    }

	/// <summary>
	/// Back button: returns to MapData.prev_page_key when it is set and resets pvp_mode to 0;
	/// otherwise goes to the main page, except during the deploy tutorial step, where it shows a
	/// notice and stays.
	/// </summary>
	public void onClose()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");

		if (MapData.prev_page_key != null && MapData.prev_page_key.Length > 0) {
			GameView.loadPage (MapData.prev_page_key, true);
            MapData.pvp_mode = 0;
		} else {
			if (PlayerData.player.tutorial <= 0) {
				Quest2 quest = null;
				if (Quest2Data.mainQuestQcode > 0) {
					quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
				}

				if (quest != null) {
					if (quest.cond.Equals ("reach_deploy") && quest.state == 1) {	// 편성하세염~
						GameView.loadNotice (L.get ("ID_COMMON_TUTORIAL_MSG_ERROR_MSG_CARD_DEPLOY_CLOSE"));
						return;
					} else {
						GameView.loadPage ("main", true);
					}
				} else {
					GameView.loadPage ("main", true);
				}
			} else {
				GameView.loadPage ("main", true);
			}
		}
	}

	/// <summary>
	/// Tab clicks are ignored while player.tutorial is 0 or less, so during the tutorial the page
	/// stays on tab 1; tabNum itself is not range-checked and must be 1 to 8 for BuildTab.
	/// </summary>
	public void onClickTab(int tabNum)
	{
		if (PlayerData.player.tutorial <= 0) {
			return;
		}

		SoundManager.playSound (SoundManager.Ch.UI, "click");

		curTab = tabNum;

		Build ();
	}

	/// <summary>
	/// Opens the card_deploy page, except while the tutorial's main quest is in state 1 on the card
	/// level or reinforce step, where the click does nothing and no sound plays.
	/// </summary>
	public void onClickDeployl(int tabNum)
	{
		if (PlayerData.player.tutorial <= 0) {
			Quest2 quest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}

			if (quest != null) {
				if (quest.state == 1 && quest.cond.Equals ("reach_card_level")) {
					return;
				} else if (quest.state == 1 && quest.cond.Equals ("do_card_reinforceup")) {
					return;
				}
			}
		}

		SoundManager.playSound (SoundManager.Ch.UI, "click");

		GameView.loadPage ("card_deploy", true);
	}
}
