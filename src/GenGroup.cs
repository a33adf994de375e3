/*
 * Describes one enemy spawn group of a defence stage, parsed from a '/'-separated script line. The
 * group is switched on when its trigger conditions hold. setActive plans its first spawn time and,
 * for a boss group, shows the boss cut scene. Each later getCard call returns a random card of the
 * group once that time has passed, then plans the next one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GenGroup {

    public DefenceCard returnCard;
    public GenGroup reference;
    public int groupId;
    public bool isActive;
    public bool isBoss;
    public Dictionary<TriggerType, float> firstValueDic;
    public Dictionary<TriggerType, float> secondValueDic;
    public float genTerm1;
    public float genTerm2;
    public int maxNum;
    public int curNum;
    public int genCount;
    public int entryStock;
    private List<DefenceCard> cardList = new List<DefenceCard>();
    /// <summary>
    /// Game time of the next spawn; -1 until setActive runs.
    /// </summary>
    public float time = -1f;

    public enum TriggerType {
        Time = 0,
        Hp = 1,
        GroupCond = 2,
    }

    /// <summary>
    /// Leaves both dictionaries null, so checkActiveCond(type, value) can only be used on groups
    /// built from a line.
    /// </summary>
    public GenGroup() {
    }

    public GenGroup(string line) {
        firstValueDic = new Dictionary<TriggerType, float>();
        secondValueDic = new Dictionary<TriggerType, float>();
        firstValueDic.Clear();
        secondValueDic.Clear();

        // Each segment is handled by its first character, and unknown leading characters are
        // ignored. An empty segment, such as one left by a trailing '/', makes code[0] throw.
        foreach (string code in line.Split('/')) {
            switch (code[0]) {
            case '@':
                initGroupId(code);
                break;
            case 'A':
                initGroupCard(code);
                // isBoss follows the last card segment in the line.
                isBoss = false;
                break;
            case 'S':
                initGroupCard(code);
                isBoss = false;
                break;
            case 'B':
                initGroupCard(code);
                isBoss = true;
                break;
            case 'H':
                initCondition(code);
                break;
            case 'T':
                initCondition(code);
                break;
            case 'G':
                initCondition(code);
                break;
            case '#':
                initGenTerm(code);
                break;
            }
        }

        curNum = 0;
        genCount = 0;
        isActive = false;
    }

    public List<DefenceCard> getCardList() {
        return cardList;
    }

    private void initGroupId(string code) {
        int id = 0;
        if (int.TryParse(code.Substring(1), out id)) {
            groupId = id;
        }
    }

    public int getGenCount() {
        return genCount;
    }

    /// <summary>
    /// Cards are separated by ':' and a card's fields by ','. Every card keeps a reference back to
    /// this group.
    /// </summary>
    private void initGroupCard(string code) {
        foreach (string cardCode in code.Split(':')) {
            DefenceCard card = new DefenceCard(cardCode.Split(','), this);
            cardList.Add(card);
        }
    }

    /// <summary>
    /// Reads segments such as "#1.5~3,5,10": sep is 4, so genTerm1 is 1.5 and genTerm2 is 3, maxNum
    /// is 5 and entryStock is 10.
    /// </summary>
    private void initGenTerm(string code) {
        string[] values = code.Split(',');
        int sep = values[0].IndexOf('~');
        genTerm1 = float.Parse(values[0].Substring(1, sep - 1), System.Globalization.CultureInfo.InvariantCulture);
        genTerm2 = float.Parse(values[0].Substring(sep + 1), System.Globalization.CultureInfo.InvariantCulture);
        maxNum = int.Parse(values[1]);
        entryStock = int.Parse(values[2]);
    }

    /// <summary>
    /// Reads "T,10~-1|H,0~50" into Time 10..-1 and Hp 0..50. A header that is neither T nor H
    /// becomes GroupCond. Because Add is used, the same type twice in one line throws.
    /// </summary>
    private void initCondition(string code) {
        foreach (string cond in code.Split('|')) {
            string[] values = cond.Split(',');
            int sep = values[1].IndexOf('~');
            float first = float.Parse(values[1].Substring(0, sep), System.Globalization.CultureInfo.InvariantCulture);
            float second = float.Parse(values[1].Substring(sep + 1), System.Globalization.CultureInfo.InvariantCulture);
            firstValueDic.Add(getTriggerTypeByHeader(values[0]), first);
            secondValueDic.Add(getTriggerTypeByHeader(values[0]), second);
        }
    }

    public void setActive(float time) {
        if (isBoss) {
            DefenceUI.bossCutScene.GetComponent<DBossCutScene>().showCutScene(CardData.getArmyModel(cardList[0].targetId));
            DefenceMain.getCamera().GetComponent<DCameraControl>().cameraToBase(false, 1f);
        }
        // Random.Range with floats returns a value in the inclusive range [genTerm1, genTerm2].
        this.time = time + UnityEngine.Random.Range(genTerm1, genTerm2);
        isActive = true;
    }

    public void setDeactive() {
        isActive = false;
    }

    /// <summary>
    /// Ignores isActive. Needs at least one card, since an empty list makes Random.Range(0, 0)
    /// return 0 and the index throws.
    /// </summary>
    public DefenceCard getCard(float time) {
        if (this.time < time) {
            this.time = time + UnityEngine.Random.Range(genTerm1, genTerm2);
            DefenceCard card = cardList[UnityEngine.Random.Range(0, cardList.Count)];
            return card;
        }
        return null;
    }

    /// <summary>
    /// This overload never reports active.
    /// </summary>
    public bool checkActiveCond(float value) {
        bool result = false;
        return result;
    }

    public bool checkActiveCond(TriggerType type, float value) {
        if (firstValueDic.ContainsKey(type) && secondValueDic.ContainsKey(type)) {
            if (type == TriggerType.GroupCond) {
                // For GroupCond the first value is a group id and the second a spawn count. For
                // example, G,4~2 holds once group 4 has spawned 2 times, whatever value is passed.
                int count = DefenceScriptControl.getGroupGenCountById((int)firstValueDic[type]);
                if (count >= secondValueDic[type]) {
                    return true;
                }
                return false;
            }
            if (value < firstValueDic[type]) {
                return false;
            }
            // A second value of -1 removes the upper bound. With T,10~-1, a value of 12 passes,
            // while with T,10~20 a value of 25 fails.
            if (secondValueDic[type] == -1f) {
                return true;
            }
            return value <= secondValueDic[type];
        }
        return false;
    }

    public TriggerType getTriggerTypeByHeader(string code) {
        if (code.Equals("T")) {
            return TriggerType.Time;
        }
        if (code.Equals("H")) {
            return TriggerType.Hp;
        }
        return TriggerType.GroupCond;
    }
}
