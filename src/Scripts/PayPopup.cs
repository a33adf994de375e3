/*
 * Cash shop popup that lists in-app purchase items for the selected tab next to the player's cash.
 * Tabs 1 and 2 fill a large-slot list and every other tab fills a base-slot list. Each kind keeps
 * its own dictionary of slots keyed by 1-based position, reused across rebuilds. OnEnable reads
 * the starting tab from the popup data and registers onClickTab, BuildMain and Build with IapLogic
 * and PlayerData; OnDisable removes them. BuildMain marks the selected tab and then calls Build,
 * which refreshes the cash panel and refills the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// 캐쉬 팝업 
public class PayPopup : MonoBehaviour
{
    private int curTab;
    public GameObject[] btnClickTab;
    public GameObject[] btnSelectTab;

    public Transform baseTr;
    public RectTransform rectBase;

    public Transform bigTr;
    public RectTransform rectBig;

    public GameObject scrollBase;
    public GameObject scrollBig;

    public PayDia payPanel;

    private Popup basePopup;

    private Dictionary<int, PaySlot> base_slots = new Dictionary<int, PaySlot>();
    private Dictionary<int, PayBigSlot> big_slots = new Dictionary<int, PayBigSlot>();

    private void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        Start();
        IapLogic.isPayPopup = true;
        IapLogic.callbackTab = new Action<int>(onClickTab);
        // BuildMain reruns whenever player data signals a change. The -= in OnDisable builds a new
        // delegate for the same method on this instance, which C# treats as equal, so it removes
        // this subscription.
        PlayerData.callback += new Action(BuildMain);
        IapLogic.popupCallback = new Action(Build);
        object[] param = basePopup.getData().data;
        // The first data element must be an int; zero or a negative value falls back to tab 1.
        curTab = (int)param[0];
        if (curTab <= 0)
        {
            curTab = 1;
        }
        BuildMain();
    }

    private void OnDisable()
    {
        PlayerData.callback -= new Action(BuildMain);
        IapLogic.popupCallback = null;
        IapLogic.callbackTab = null;
        IapLogic.isPayPopup = false;
    }


    private void BuildMain()
    {
        procTab();

        Build();
        TextureLoader.loadComplete();
    }

    public void initBaseSlots()
    {
        // Each cached slot is detached so that only those Build reattaches appear.
        foreach (PaySlot slot in base_slots.Values)
        {
            slot.Clear();
            slot.gameObject.transform.SetParent(null);
        }
    }

    public void initBigSlots()
    {
        foreach (PayBigSlot slot in big_slots.Values)
        {
            slot.Clear();
            slot.gameObject.transform.SetParent(null);
        }
    }

    private void Build()
    {
        Player myInfo = PlayerData.get();
        payPanel.Build(myInfo.cash, true);

        bool isBig; 
        Transform tr= null;
        RectTransform rect = null;
        // Only the list being filled is cleared and shown; the other list keeps its slots while
        // its scroll view is hidden.
        if(curTab==1 || curTab==2){
            tr = bigTr;
            rect = rectBig;
            initBigSlots();
            isBig = true;
            scrollBase.SetActive(false);
            scrollBig.SetActive(true);
        }
        else
        {
            tr = baseTr;
            rect = rectBase;
            initBaseSlots();
            isBig = false;
            scrollBase.SetActive(true);
            scrollBig.SetActive(false);
        }


        List<Iap> iapList = IapLogic.getIapList(curTab);
        if (iapList == null || iapList.Count <= 0)
        {
            // An empty list returns before any resize, so the content keeps its previous width.
            return;
        }
        int seq = 1;
        int cnt = 0;
        GameObject baseObj;
        PaySlot slot;
        PayBigSlot bigSlot;
        float sizeX = 0;
        foreach (Iap iap in iapList)
        {
            if (!isBig)
            {


                slot = null;
                if (base_slots.ContainsKey(seq))
                {
                    slot = base_slots[seq];
                }
                else
                {

                    baseObj = UnityEngine.Object.Instantiate(PrefabLoader.load("pay_base"));
                    slot = baseObj.GetComponent<PaySlot>();
                    base_slots.Add(seq, slot);
                }
                slot.Clear();
                slot.Build(iap);

                slot.gameObject.transform.SetParent(tr);
                seq++;
                cnt++;
                // Base slots are 283 wide with 11-unit gaps: three slots give 3*283+2*11 = 871.
                sizeX =  cnt * 283 + (cnt - 1) * 11;
                rectBase.sizeDelta = new Vector2(sizeX, rectBase.sizeDelta.y);

            }
            else
            {

                bigSlot = null;
                if (big_slots.ContainsKey(seq))
                {
                    bigSlot = big_slots[seq];
                }
                else
                {
                    baseObj = UnityEngine.Object.Instantiate(PrefabLoader.load("pay_big"));
                    bigSlot = baseObj.GetComponent<PayBigSlot>();
                    big_slots.Add(seq, bigSlot);
                }
                bigSlot.Clear();
                bigSlot.Build(iap);

                bigSlot.gameObject.transform.SetParent(tr);
                seq++;
                cnt++;
            }

        }

        // For large slots, three items give 3*577+2*11 = 1753; cnt here counts whichever kind was
        // built.
        sizeX = cnt * 577 + (cnt - 1) * 11;
        rectBig.sizeDelta = new Vector2(sizeX, rectBig.sizeDelta.y);


    }

    private void initTab()
    {
        foreach (GameObject obj in btnSelectTab)
        {
            obj.SetActive(false);
        }
    }

    public void procTab()
    {
        initTab();

        // curTab is 1-based and must lie between 1 and the array length; tab 1 selects
        // btnSelectTab[0].
        btnSelectTab[curTab - 1].SetActive(true);
    }

    public void onClickTab(int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Reached from tab buttons and through IapLogic.callbackTab.
        curTab = tab;
        BuildMain();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }

}
