/*
 * Draws one row of the card collection list: its name, its cards, how many of them the player
 * owns, and its reward. Build turns the model's space-separated id list into card slots, counts
 * owned cards through CardData, and sets the reward button from the collection's chk_reward. Clear
 * empties the row. onClickReward checks the state again before asking CardLogic for the reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// 카드 도감 리스트 아이템 : 도감에 묶인 카드들, 모은 수, 보상
/// </summary>
public class CardCollectionListItem : MonoBehaviour
{
    public Text textName;
    public Text textCount;

    public GameObject[] objCardSlots;
    private DeploySlot[] cardSlots;

    public GameObject objRewardSlot;
    private ItemSlot rewardSlot;

    public Button btnReward;

    private CollectionModel model;

    /// <summary>
    /// Runs its setup only once; a non-null cardSlots marks it done, so Clear and Build can each
    /// call it first.
    /// </summary>
    void init()
    {
        if (cardSlots != null)
        {
            return;
        }

        cardSlots = new DeploySlot[objCardSlots.Length];
        for (int i = 0; i < objCardSlots.Length; i++)
        {
            cardSlots[i] = objCardSlots[i].GetComponent<DeploySlot>();
            cardSlots[i].Init();
        }

        rewardSlot = objRewardSlot.GetComponent<ItemSlot>();
    }

    public void Clear()
    {
        init();

        textName.text = string.Empty;
        textCount.text = string.Empty;

        foreach (DeploySlot slot in cardSlots)
        {
            slot.Clear();
            if (slot.gameObject.activeSelf)
            {
                slot.gameObject.SetActive(false);
            }
        }

        rewardSlot.Clear();
        btnReward.gameObject.SetActive(false);

        model = null;
    }

    public void Build(CollectionModel model)
    {
        if (model == null)
        {
            // A null model leaves an empty row rather than failing.
            Clear();
            return;
        }

        init();
        this.model = model;

        textName.text = model.name;

        // 도감 카드 (보유하지 않은 카드는 회색)
        string[] cardIds = Regex.Split(model.data, "[ ]");
        int haveCount = 0;
        for (int i = 0; i < cardIds.Length; i++)
        {
            // The ids must be separated by single spaces; an empty token, such as one from a
            // doubled space, makes int.Parse throw.
            int cardId = int.Parse(cardIds[i]);
            if (CardData.get(cardId) != null)
            {
                haveCount++;
            }

            // Ids beyond the slot count are still counted toward the owned total but get no slot,
            // e.g. 7 ids with 5 slots shows 5 cards and counts all 7.
            if (i >= cardSlots.Length)
            {
                continue;
            }

            DeploySlot slot = cardSlots[i];
            slot.gameObject.SetActive(true);
            slot.BuildCollection(cardId);
        }

        // The denominator comes from getMaxCount, not from the number of parsed ids.
        textCount.text = haveCount + "/" + model.getMaxCount();

        // 보상
        if (model.reward != null && model.reward.Length > 0)
        {
            rewardSlot.onBuild(new RewardItem(model.reward), false);
        }

        // chk_reward 0 : 미완성, 1 : 보상 가능, 2 : 수령 완료
        btnReward.gameObject.SetActive(true);
        Collection collection = CollectionData.getCollection(model.type, model.idx);
        // 2 or more shows the reward as received and hides the button; 1 enables it; any other
        // value, or no collection record at all, leaves it gray and disabled.
        if (collection != null && collection.chk_reward >= 2)
        {
            rewardSlot.onComplete();
            btnReward.gameObject.SetActive(false);
        }
        else if (collection != null && collection.chk_reward == 1)
        {
            btnReward.GetComponent<Image>().material = null;
            btnReward.interactable = true;
        }
        else
        {
            btnReward.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnReward.interactable = false;
        }
    }

    /// <summary>
    /// 도감 보상 받기
    /// </summary>
    public void onClickReward()
    {
        if (model == null)
        {
            return;
        }

        // Reads the state again, so a click on a row whose reward is no longer claimable does
        // nothing.
        Collection collection = CollectionData.getCollection(model.type, model.idx);
        if (collection == null || collection.chk_reward != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        CardLogic.doGetCollectionRewardOne(model.idx);
    }
}
