/*
 * Runs the reward reveal for a finished search, showing the search model's name, duration and
 * difficulty. The reward is fetched when the player taps the box, or one second after GameView
 * reports the popup load while the search status is 2 or 3. onClickChkReward ensures only one of
 * those paths calls SearchLogic.getSearchReward per enable. When the reward arrives, setReward
 * plays the box animation, and a coroutine fills the item slots, fades in three canvas groups,
 * shows the success or failure text and finally unlocks the close button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class SearchRewardPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;

    //4개의 슬롯
    public ItemSlot[] itemSlots;

    //4개의 아이템 텍스트
    public Text[] textItemText;

    //Time alpha
    public CanvasGroup[] canvasGroups;

    //Success failure
    public Text textStatusSucc;
    public Text textStatusFail;

    //Treasure map name
    public Text textName;
    public Text textUseTime;
    public Text textDiff;

    //box open button
    public Button btnOpenBox;

    //Close button
    public Button btnClose;

    //box sprite animation
    public GameObject objAni;

    //treasure box
    public GameObject objBoxExist;

    //clicked & get reward
    private bool onClickChkReward = false;

    private SearchModel model;
    /// <summary>
    /// Search status captured in Build. The success and failure text are chosen from this copy, not
    /// from the status at reveal time.
    /// </summary>
    private int prevStatus;

    void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }
    }

    void OnEnable()
    {
        onClickChkReward = false;
        onStart();

        // A plain assignment that OnDisable clears, so only the enabled popup receives the load
        // callback.
        GameView.popupLoadLastCallback = onCompleteProc;
        object[] obj = basePopup.getData().data;
        model = obj[0] as SearchModel;
        callback = obj[1] as System.Action;

        Build();
    }


    void OnDisable()
    {
        GameView.popupLoadLastCallback = null;
    }

    void Build()
    {
        PlayerSearch playerSearch = SearchData.playerSearch;
        prevStatus = playerSearch.status;

        textStatusSucc.enabled = false;
        textStatusFail.enabled = false;


        textName.text = model.name;

        // Values under 60 use the minute text; otherwise whole hours come from integer division,
        // so 150 shows 2.
        if(model.use_time < 60)
        {
            textUseTime.text = L.get("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME_MINUTE", model.use_time.ToString ());
        }
        else
        {
            textUseTime.text = L.get("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME", (model.use_time / 60).ToString ());
        }

        int iterator = 0;
        StringBuilder strBuilder = new StringBuilder();

        // Adds one star per difficulty point, so difficult 3 gives three stars and 0 or less gives
        // an empty string.
        for (iterator = 0; iterator < model.difficult; iterator++)
        {
            strBuilder.Append("★");
        }
            
        textDiff.text = strBuilder.ToString();

        
        foreach (ItemSlot each in itemSlots)
        {
            //off item slot renderer
            each.gameObject.SetActive(false);
        }

        foreach (Text each in textItemText)
        {
            //off item text renderer
            each.enabled = false;
        }

        foreach (CanvasGroup each in canvasGroups)
        {
            //Clear time
            each.alpha = 0f;
        }

        btnOpenBox.gameObject.SetActive(true);
        // Close stays grey and non-interactable until startEffectAndGet finishes.
        btnClose.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnClose.interactable = false;
        objAni.SetActive(false);
        objBoxExist.SetActive(true);

        TextureLoader.loadComplete();
    }

    public void onCompleteProc()
    {
        PlayerSearch playerSearch = SearchData.playerSearch;

        //Success, failure 
        if (playerSearch.status == 2 || playerSearch.status == 3)
        {
            // Other statuses start nothing, leaving the reward to the box click.
            StartCoroutine(onStartComplete());
        }
    }

    IEnumerator onStartComplete()
    {
        yield return new WaitForSeconds(1f);

        // The flag is checked after the one-second wait, so a box click during the wait prevents a
        // second request.
        if (!onClickChkReward)
        {
            SearchLogic.getSearchReward(setReward);
            onClickChkReward = true;
        }

        yield break;
    }

    //Close
    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();

        // Here the callback is invoked after closePopup.
        if (callback != null)
            callback();
    }

    void onEnd()
    {

    }

    //click treasure box - get reward
    public void onClickBox()
    {
        // The flag is set right after the request, so later clicks are ignored until OnEnable
        // resets it.
        if (!onClickChkReward)
        {
            SoundManager.playSound(SoundManager.Ch.UI, "click");
            SearchLogic.getSearchReward(setReward);
            onClickChkReward = true;
        }
    }

    public void setReward(List<RewardItem> rewardList)
    {
        //box open buttonn off
        btnOpenBox.gameObject.SetActive(false);

        //font box off
        objBoxExist.SetActive(false);

        //box opening
        objAni.SetActive(true);

        //get reward
        StartCoroutine(startEffectAndGet(rewardList));
    }

    IEnumerator startEffectAndGet (List<RewardItem> rewardList)
    {
        //set reward item in slot
        int rewardListCount = rewardList.Count;
        // Reward i goes to slot i and text i, so there must be at least as many slots and texts as
        // rewards. A null entry hides its slot and text.
        for (int i =0; i < rewardListCount; i++)
        {
            RewardItem rewardItem = rewardList[i];

            if (rewardItem != null)
            {
                //on item slot renderer
                itemSlots[i].gameObject.SetActive(true);

                //item slot update
                itemSlots[i].onBuild(rewardItem, false);

                //on item text renderer
                textItemText[i].enabled = true;

                //item text update
                textItemText[i].text = "x" + rewardItem.amount;
            }
            else
            {
                //off item slot renderer
                itemSlots[i].gameObject.SetActive(false);

                //off item text renderer
                textItemText[i].enabled = false;
            }
        }

        //EffectDelay
        yield return new WaitForSeconds(1.3f);

        //box View off
        objAni.SetActive(false);

        //Time view
        for (int i =0; i < 3; i++)
        {
            // The three groups fade in one after another, each gaining deltaTime / 0.8 per frame.
            // Each fade takes about 0.8 seconds, about 2.4 seconds in total.
            while (canvasGroups[i].alpha < 1f)
            {
                canvasGroups[i].alpha += (Time.deltaTime / 0.8f);
                yield return null;
            }
        }

        //Success ,Failure 
        if (prevStatus == 2)
        {
            // A prevStatus other than 2 or 3 leaves both texts disabled, as Build set them.
            textStatusSucc.enabled = true;
            textStatusFail.enabled = false;
        }
        else if (prevStatus == 3)
        {
            textStatusSucc.enabled = false;
            textStatusFail.enabled = true;
        }

        //close button on
        btnClose.GetComponent<Image>().material = null;
        // Close becomes usable only here, after the full reveal has finished.
        btnClose.interactable = true;

        yield break;
    }
}
