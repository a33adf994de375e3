using UnityEngine;

// 전투 결과창의 보상 슬롯 (스테이지 승리 / 전쟁 / 탑)
// a reward slot of the battle result popup: the reward is set when the server answers and shown
// when the result animation reaches it. It draws the item as the roulette's slots do.
public class DefenceRewardSlot : DRouletteItemSlot
{
    public RewardItem item;
    private bool isSpecial;

    public void initRewardSlot(RewardItem item, bool isSpecial)
    {
        this.item = item;
        this.isSpecial = isSpecial;
        hideRewardSlot();
    }

    public void showRewardSlot()
    {
        onBuild(item, isSpecial);
        iTween.ScaleFrom(gameObject, new Vector3(1.5f, 1.5f, 1f), 0.3f);
    }

    // the slot stays active (the popup finds it by path again on a retry); only its images are hidden
    public void hideRewardSlot()
    {
        Clear();
    }
}
