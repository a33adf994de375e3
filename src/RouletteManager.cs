/*
 * Runs a reward roulette. prepare finds the arrow and five item slots and clears them.
 * initRouletteItem fills the slots and picks the slot the arrow stops on. startRoulette then steps
 * the arrow through three full laps plus the steps to that slot. One second after the finish
 * effect, isEnd starts returning true, so callers can poll it. These calls must run in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RouletteManager : MonoBehaviour
{
    public GameObject aimObj;

    private const int SPECIAL_REWARD_NUM = 2;
    private const int ITEM_NUM = 5;
    private const int MAX_SPIN = 3;
    private GameObject[] rouletteSlot = new GameObject[ITEM_NUM];
    private GameObject targetPos;
    private int rewardNum = SPECIAL_REWARD_NUM;
    private bool isMove = false;
    private bool endFlag = false;
    /// <summary>
    /// maxMoveCount is the total number of arrow steps; curMoveCount counts the steps taken, and
    /// taken modulo ITEM_NUM it picks the next slot.
    /// </summary>
    private int maxMoveCount, curMoveCount;

    public void prepare()
    {
        aimObj = GameObject.Find("캔버스/결과창/승리창/보상 창/룰렛/룰렛화살표");
        aimObj.transform.Find("선택빛").gameObject.SetActive(false);
        for (int i = 0; i < ITEM_NUM; i++)
        {
            rouletteSlot[i] = GameObject.Find("캔버스/결과창/승리창/보상 창/룰렛/아이템" + (i + 1) + "/ItemSlot");
            rouletteSlot[i].GetComponent<DRouletteItemSlot>().Clear();
        }
        // Three laps of five slots gives 15 steps. initRouletteItem adds to this, so prepare must
        // run before it each time to reset the count.
        maxMoveCount = MAX_SPIN * ITEM_NUM;
        curMoveCount = 0;
    }

    int getSpecialCount(List<RewardItem> rewards)
    {
        int result = 0;
        foreach (RewardItem outItem in rewards)
        {
            if (checkSpecialReward(outItem))
            {
                result++;
            }
        }
        return result;
    }

    private bool hasReplaceableSlot(List<RewardItem> rewards)
    {
        // Starts at 1 because slot 0 is never replaced by the loop in initRouletteItem; rewards
        // must hold at least ITEM_NUM entries.
        for (int i = 1; i < ITEM_NUM; i++)
        {
            if (rewards[i].type != "Puzzle" && !checkSpecialReward(rewards[i]))
                return true;
        }
        return false;
    }

    /*룰렛 아이템을 설정한다. 특별한 보상이 없을 경우는 무지개로 대체 됨.
        targetNum : 특별한 보상이 위치하는 룰렛의 칸.*/
    public void initRouletteItem(List<RewardItem> rewards, int targetNum = 0)
    {
        List<RewardItem> rewardList = InterDefence.stageModel.displayRewardList;
        int displayRewardSize = rewardList.Count;

        //체크 1. 특별보상 2개가 있는지 검사. 2개가 없으면 다시 뽑는다
        //2개의 보상이 있으면 나머지 3개는 루트에서 뽑힌걸로 표기.
        int j = 0;  //리워드 리스트 순서.
        // Replaces random slots 1 to 4 (the int Random.Range excludes its upper bound) with
        // display-list rewards, cycling through that list in order. It stops once min(2, list
        // size) slots count as special, or once no non-puzzle, non-special slot is left.
        while (getSpecialCount(rewards) < (displayRewardSize > SPECIAL_REWARD_NUM ? SPECIAL_REWARD_NUM : displayRewardSize) && hasReplaceableSlot(rewards))
        {
            int index = UnityEngine.Random.Range(1, ITEM_NUM);

            if (rewards[index].type == "Puzzle")
            {
                //퍼즐은 스페셜 보상에서 제외.
            }
            else
            {
                //보상 리스트 순서대로 리워드 보상이 되도록 할 수 있음. 
                rewards[index] = rewardList[j % displayRewardSize];
                j++;
            }
        }
        //처음값에 100%에 해당하는 값 강제로 mix시킨다. 
        RewardItem tmpReward = rewards[targetNum];
        rewards[targetNum] = rewards[0];
        rewards[0] = tmpReward;
        for (int index = 0; index < ITEM_NUM; index++)
        {
            RewardItem reward = rewards[index];
            bool isSpecial = checkSpecialReward(reward);
            rouletteSlot[index].GetComponent<DRouletteItemSlot>().onBuild(reward, isSpecial, false);
            if (index == targetNum)
                targetPos = rouletteSlot[index];
        }
        rewardNum = targetNum;
        // With targetNum 2, maxMoveCount goes from 15 to 18; the last step uses index 17, and 17 %
        // 5 is 2, so the arrow stops on the target slot.
        maxMoveCount += targetNum + 1;
        aimObj.transform.position = rouletteSlot[0].transform.position;
    }
    private bool checkSpecialReward(RewardItem reward)
    {
        bool result = false;
        foreach (RewardItem item in InterDefence.stageModel.displayRewardList)
        {
            // When several display entries share the reward's type and id, the last one checked
            // decides the result; for Silver the amount must match too.
            if (item.type == reward.type && item.id == reward.id)
            {
                result = true;
                if (item.type == "Silver" && item.amount != reward.amount)
                {
                    result = false;
                }

            }
        }
        return result;
    }

    //인덱스는 1,2,3,4,5
    public void startRoulette()
    {
        rollingAim();
    }

    //화살표 움직이기.
    private void rollingAim()
    {
        if (curMoveCount < maxMoveCount)
        {
            Vector3 targetVector = aimObj.transform.position;
            targetVector.x = rouletteSlot[curMoveCount % ITEM_NUM].transform.position.x;

            // A zero time makes each move a jump, and the 0.1 second delay sets the pace;
            // oncomplete calls rollingAim again, so the loop runs on iTween callbacks.
            iTween.MoveTo(aimObj, iTween.Hash("position", targetVector, "delay", (curMoveCount == 0 ? 0f : 0.1f), "time", 0f, "easetype", iTween.EaseType.linear,
                "oncompletetarget", gameObject, "oncomplete", "rollingAim"));
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "roulette");
            curMoveCount++;
        }
        else
        {
            showFinishEffect();
        }
    }
    public bool isEnd()
    {
        return endFlag;
    }

    private void showFinishEffect()
    {
        aimObj.transform.Find("선택빛").gameObject.SetActive(true);
        aimObj.transform.Find("화살표").GetComponent<Animator>().SetTrigger("arrowPlay");
        // Invoke sets endFlag one second later, so isEnd turns true only after the arrow effect
        // has had time to play.
        Invoke("endAction", 1);
    }

    private void endAction()
    {
        endFlag = true;
    }
}
