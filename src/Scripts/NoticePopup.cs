/*
 * Shows notices as a scroll list and, when one is picked, a detail panel with its title and text.
 * OnEnable loads the slot prefab once, registers viewNotice as NoticeData's selection callback and
 * builds the list. OnDisable unregisters that callback. Slots are cached by 1-based position and
 * reused across rebuilds: they are detached first, then reattached in order for each notice. The
 * mode field, 1 for list and 2 for detail, decides whether Build shows the list scroll or shows
 * the selected notice again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 공지사항
class NoticePopup : MonoBehaviour
{
    public Transform scrollContent;
    private GameObject listitem;
    public RectTransform scrollRect;
    public ScrollRect scrollRectPos;

    // 확인
    public GameObject objView;
    public Transform scrollContentView;
    public RectTransform scrollRectView;
    public ScrollRect scrollRectPosView;
    public Text textTitle;
    public Text textDetail;


    private Popup basePopup;

    /// <summary>
    /// Entries are never removed, so a rebuild with fewer notices leaves the extra slots detached
    /// from the scroll content.
    /// </summary>
    private Dictionary<int, GameObject> curNoticeListItem = new Dictionary<int, GameObject>();

    private int mode; // 1 - 리스트, 2 - 상세보기

    // 상세보기 모드에서 선택된 공지
    private NoticeModel curModel;

    private System.Action callback;

    /// <summary>
    /// Number of slots placed by the last BuildList; scrollUpdate uses it to size the content.
    /// </summary>
    private int noticeCount = 0;

	private void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

    public void onClear()
    {

    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        object[] param = basePopup.getData().data;

        // The prefab is loaded only on the first opening and kept for later ones.
        if (listitem == null) {
            listitem = Resources.Load("UI/ListItem/NoticeSlot") as GameObject;
        }

        // Set while the popup is enabled so that selecting a notice opens the detail panel here;
        // OnDisable clears it.
        NoticeData.callbackViewNotice = new Action<NoticeModel>(viewNotice);

        mode = 1;

        // Build runs in list mode first, then closeViewObj hides any detail panel left from an
        // earlier opening and drops the selected notice.
        onClear();
        Build();
        closeViewObj();
        TextureLoader.loadComplete();
    }

    private void OnDisable()
    {
        NoticeData.callbackViewNotice = null;
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }


    private void Build()
    {
        if (mode == 1)
        {
            scrollRectPos.gameObject.SetActive(true);
        }
        else
        {
            scrollRectPos.gameObject.SetActive(false);
            // In detail mode the selected notice is shown again, and the list below is still
            // rebuilt.
            if (curModel != null)
            {
                viewNotice(curModel);
            }
        }

        BuildList();
    }

    private void initNoticeSlot()
    {
        // Every slot is unparented first, so only the slots that BuildList reattaches stay
        // visible.
        if (curNoticeListItem.Count > 0)
        {
            foreach (GameObject slot in curNoticeListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<NoticeSlot>().Clear();
            }
        }
    }


    // 리스트 생성 
    private void BuildList()
    {
        initNoticeSlot();

        List<NoticeModel> noticeList = NoticeData.getNoticeList();
        // With no notices, every slot stays detached and the scroll size is left as it was.
        if (noticeList == null || noticeList.Count <= 0)
        {
            return;
        }
        int szNo = 1;
        noticeCount = 0;
        foreach (NoticeModel notice in noticeList)
        {
            GameObject target = null;
            NoticeSlot component = null;

            // A position already seen, such as 3, reuses its cached slot; a new position
            // instantiates a prefab copy and stores it under that key.
            if (curNoticeListItem.ContainsKey(szNo))
            {
                target = curNoticeListItem[szNo];
                component = target.GetComponent<NoticeSlot>();
            }
            else
            {
                target = Instantiate(listitem);
                curNoticeListItem.Add(szNo, target);
                component = target.GetComponent<NoticeSlot>();
            }
            component.Build(notice);
            target.transform.SetParent(scrollContent);
            szNo++;
            noticeCount++;
        }

        scrollUpdate();
    }

    private void scrollUpdate()
    {
        float tempHeight = 0;
        if (noticeCount == 0)
        {
            tempHeight = 0;
        }
        else
        {
            // Each row counts as 108 units; 5 notices give 540, and adding 500 makes the content
            // 1040 tall.
            tempHeight = noticeCount * 108;
        }
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, tempHeight + 500);
        // A value of 1 scrolls back to the top.
        scrollRectPos.verticalNormalizedPosition = 1;
    }
    // END 리스트 생성

    public void viewNotice(NoticeModel notice)
    {
        curModel = notice;
        scrollRectPos.gameObject.SetActive(false);
        objView.SetActive(true);
        mode = 2;

        textTitle.text = notice.title;
        textDetail.text = notice.detail;

        float detailScroll = textDetail.gameObject.GetComponent<RectTransform>().sizeDelta.y;

        // The width comes from the list content and the height from the detail text rect as it is
        // when read, plus 500.
        scrollRectView.sizeDelta = new Vector2(scrollRect.sizeDelta.x, detailScroll + 500);
        scrollRectPosView.verticalNormalizedPosition = 1;
    }

    public void onClickViewBack()
    {
        // Returns to list mode and rebuilds, so the list reflects current data.
        closeViewObj();
        mode = 1;
        Build();
    }

    private void closeViewObj()
    {
        curModel = null;
        objView.SetActive(false);
        mode = 1;
    }
}
