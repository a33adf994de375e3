/*
 * Fills a scrolling popup with card-acquisition entries each time it is enabled. OnEnable calls
 * BuildSlot, which first detaches the slots shown last time. It then adds one slot per entry from
 * GuildData.getCardGetList, reusing cached slot objects by position and instantiating the
 * "card_log" prefab only for new positions. Finally it sizes the content, scrolls to the bottom
 * and signals TextureLoader.loadComplete, which also runs when there are no entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardLogPopup : MonoBehaviour
{	

    public RectTransform trContent;
    public ScrollRect scrollRectT;
    public Button btnOk;

    private Popup basePopup;
    private System.Action callback;
    private int listCount = 0;
    /// <summary>
    /// Slot objects cached by 1-based list position; they persist across openings, so a later,
    /// longer list only instantiates the extra positions.
    /// </summary>
    private Dictionary<int,GameObject> curListItem = new Dictionary<int, GameObject>();

    // Use this for initialization
    void Awake () 
    {
		basePopup = GetComponent<Popup>();
    }

    void Start()
    {

    }

    void OnEnable()
    {
        object[] datas = basePopup.getData().data;
        BuildSlot();
    }

    private void initListSlot()
    {
        if (curListItem.Count > 0)
        {
            foreach (GameObject goicon in curListItem.Values)
            {
                // Detaching takes every old slot out of the content; BuildSlot re-parents only as
                // many as the new list needs.
                goicon.transform.SetParent(null);
            }
        }
    }

    private void BuildSlot()
    {
        initListSlot();
        List<Chat> listData = GuildData.getCardGetList();
        if(listData == null || listData.Count <= 0)
        {
            TextureLoader.loadComplete();
            return;
        }

        int iIDX = 1;
        listCount = 0;
        foreach (Chat card in listData)
        {
            GameObject goIcon = null;
            CardLogSlot curItemLog = null;
            if (curListItem.ContainsKey(iIDX))
            {
                goIcon = curListItem[iIDX];
                curItemLog = goIcon.GetComponent<CardLogSlot>();
            }
            else
            {
                goIcon = Instantiate(PrefabLoader.load("card_log"));
                curListItem.Add(iIDX, goIcon);
                curItemLog = goIcon.GetComponent<CardLogSlot>();

            }
            curItemLog.Build(card);
            curItemLog.gameObject.transform.SetParent(trContent);
            iIDX += 1;
            listCount += 1;
        }

        float rectHgh = 0;
        if (listCount == 0)
            rectHgh = 0;
        else
            rectHgh = (listCount + 1)*45;
        trContent.sizeDelta = new Vector2(trContent.sizeDelta.x, rectHgh);
        // Layout is forced with the new height first so that position 0, the bottom, applies to
        // the resized content.
        Canvas.ForceUpdateCanvases();
        scrollRectT.verticalNormalizedPosition = 0;

        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
