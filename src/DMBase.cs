/*
 * Models one side of a defence battle: its castle, money and income rules, castle level, castle
 * arrow cooldown, a position-sorted doubly linked list of units, its projectiles and base-wide
 * buffs. prepare resets the side for a new battle and calls initDefenceBase to load table values,
 * and setCastle or setEnemyCastle then creates the castle and links it in as the first unit. Each
 * frame, update advances the castle cooldown, the units, the shots and base buff expiry,
 * re-sorting units so headUnit ends up as the unit furthest toward the opponent. kill unlinks a
 * dead unit, updates counters and win or lose checks, and passes the unit on to DefenceMain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DMBase
{
    /// <summary>
    /// Chooses the side: left bases put their castle near the negative camera edge and sort units
    /// by falling x, right bases mirror both; castle arrows and the DEFENCE and TOWER start-money
    /// rules only apply to the left side.
    /// </summary>
    public bool isLeft; //false, true
    //player castle
    public DUnit castle;
    //base status
    public int maxMoneyBase = DEFAULT_MAX_MONEY;
    /// <summary>
    /// Base income, loaded by initDefenceBase from getDefenceBase(9, 1); initMPS lowers it for each
    /// card below twelve.
    /// </summary>
    public float moneyPerSecondBase = DEFAULT_MPS_BASE;
    /// <summary>
    /// Ceiling for getMaxMoney outside TOWER and SUPERPVP: base plus research effect is clamped to
    /// it.
    /// </summary>
    public int maxMoneyLimit = DEFAULT_MAX_MONEY_LIMIT;

    private float minMps;
    /// <summary>
    /// Per-castle-level income bonus, one entry per level (length maxLevel), held encoded; read it
    /// through MpsDiff.
    /// </summary>
    private float[] mpsDiff;
    /// <summary>
    /// Income lost per card below twelve in initMPS; falls back to 0.05 when the table gives 0.
    /// </summary>
    public float mpsMinusDiff;

    public int upgradeBase = 10;
    //castle upgrade
    public int castleLevel { get { return level ^ InterDefence.ENCRYPT_KEY; } set => level = value ^ InterDefence.ENCRYPT_KEY; }
    /// <summary>
    /// Raw backing field of castleLevel, stored XORed with InterDefence.ENCRYPT_KEY; read and write
    /// it through castleLevel.
    /// </summary>
    public int level = 1;
    /// <summary>
    /// Number of castle levels; it sizes upgradeCost and mpsDiff, so castleLevel must stay between
    /// 1 and maxLevel for getMPS and getUpgradeCost.
    /// </summary>
    public int maxLevel = DEFAULT_MAX_LEVEL;

    /// <summary>
    /// Per-level upgrade prices, each element XORed with InterDefence.ENCRYPT_KEY.
    /// </summary>
    private int[] upgradeCost;
    /// <summary>
    /// The getter returns a new decoded copy on every call, so edits to the returned array don't
    /// reach the stored costs. The setter XORs the given array in place and keeps that same array,
    /// so the caller's array is encoded afterwards.
    /// </summary>
    public int[] UpgradeCost
    {
        get
        {
            int[] temp = new int[upgradeCost.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = upgradeCost[i] ^ InterDefence.ENCRYPT_KEY;
            }
            return temp;
        }
        set
        {
            int[] temp = value;
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = temp[i] ^ InterDefence.ENCRYPT_KEY;
            }
            upgradeCost = temp;
        }
    }

    /// <summary>
    /// Each get decodes a fresh copy through SimpleEncrypt.decryptFloat with the shared key; like
    /// UpgradeCost, the setter converts the passed array in place and stores that array.
    /// </summary>
    public float[] MpsDiff
    {
        get
        {
            float[] temp = new float[mpsDiff.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = SimpleEncrypt.decryptFloat(mpsDiff[i], InterDefence.ENCRYPT_KEY);
            }
            return temp;
        }
        set
        {
            float[] temp = value;
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = SimpleEncrypt.decryptFloat(temp[i], InterDefence.ENCRYPT_KEY);
            }
            mpsDiff = temp;
        }
    }

    //castle bow
    public int killBonusCount;
    /// <summary>
    /// Money given to DefenceMain.base1 in kill each time the right side's non-building death count
    /// reaches a multiple of killBonusCount.
    /// </summary>
    public float killBonusMoney;
    /// <summary>
    /// Seconds between castle arrow volleys; initDefenceBase loads it (60 when the table gives 0)
    /// and prepare applies research bonuses for the left side in DEFENCE mode.
    /// </summary>
    public float castleAtkCoolTime = DEFAULT_ARROW_COOLTIME;
    /// <summary>
    /// Remaining cooldown; updateCastleAttack counts it down and the volley is ready at 0 or below.
    /// </summary>
    public float curAtkCool;

    //Unit
    public int upgradeDiff;
    /// <summary>
    /// X where new units appear; prepare sets it per mode and setGenPoint later replaces it using
    /// the castle width.
    /// </summary>
    public float genPoint;
    /// <summary>
    /// X of the castle, 1.5 inside the camera edge: the negative edge for the left side, the
    /// positive edge for the right.
    /// </summary>
    public float castlePoint;
    /*
    pvpGenPoint는 PVP 한정 유닛 생성 지점인데 6개가 있습니다.
    PVP 상황일 때 xml에서 받은 unit이 다른 데이터 있을 경우에 사용됩니다.
    genGroup에서 사용된 유닛의 모델과 지정된 pointValue를 가진 객체를 받고,
    similarUnit(DUnit)으로 unit과 그룹에 표시된 유닛 모델을 토대로 해당 값을 가지는 유닛을 찾아옵니다.
     */
    public float[] pvpGenPoint;
    public float towerGenPoint;

    //money
    public float money;
    /// <summary>
    /// Income before level and ratio bonuses; set by initMPS, or copied from moneyPerSecondBase in
    /// prepare for the left side in DEFENCE.
    /// </summary>
    private float moneyPerSecond;

    //opponent, for pvp
    public DMBase oppo;
    public float pvpHp;
    public float pvpMaxHp;

    //for Tower
    public int towerEntryCount = 0;
    /// <summary>
    /// Count of this side's non-building deaths, reset in prepare; drives kill bonuses and the
    /// ContinuousKiller win check.
    /// </summary>
    public int unitDeadCount = 0;

    //unit list
    public DUnit headUnit;
    /// <summary>
    /// Ends of the unit list linked by nextUnit and prevUnit. headUnit is the unit furthest toward
    /// the opponent: x falls from head to tail for left bases and rises for right bases.
    /// </summary>
    public DUnit tailUnit;

    //shot
    public LinkedList<DShot> shotList = new LinkedList<DShot>();

    //baseStat list for buff / debuff
    public LinkedList<DBuff> baseBuffList = new LinkedList<DBuff>();
    /// <summary>
    /// Net base buff per stat: BaseBuff amounts are added and BaseDebuff amounts subtracted.
    /// </summary>
    public Dictionary<DUnit.Stat, float> baseBuffStat = new Dictionary<DUnit.Stat, float>();

    //unitClassNum
    public Dictionary<DUnit.UnitClass, int> unitClassNum = new Dictionary<DUnit.UnitClass, int>();

    //constance
    private const float ADJUST_GENPOINT = 3.0f;
    /// <summary>
    /// Spacing between the six PVP spawn points.
    /// </summary>
    private const float ADJUST_PVP_GENPOINT = 5.0f;
    /// <summary>
    /// Offset of the right side's TOWER spawn point, placed beyond its castle on the far side from
    /// the opponent.
    /// </summary>
    private const float ADJUST_TOWER_GENPOINT = 5.0f;
    /// <summary>
    /// Income loss per missing card when the table value is 0.
    /// </summary>
    private const float DEFAULT_MINUS_MPS = 0.05f;
    /// <summary>
    /// Arrow cooldown used when the table gives 0.
    /// </summary>
    private const float DEFAULT_ARROW_COOLTIME = 60.0f;
    private const int DEFAULT_MAX_LEVEL = 8;
    private const float DEFAULT_MPS_BASE = 0.6f;
    private const int DEFAULT_MAX_MONEY = 10;
    private const int DEFAULT_MAX_MONEY_LIMIT = 16;
    /// <summary>
    /// Fixed money cap in TOWER mode; it also caps the tower money carried over in prepare.
    /// </summary>
    private const int DEFAULT_MAX_TOWER_MONEY = 80;

    /// <summary>
    /// Resets the side for a battle. Before it runs, baseBuffStat has no keys and mpsDiff and
    /// upgradeCost are null. It leaves headUnit and tailUnit alone, and only TOWER overwrites
    /// money.
    /// </summary>
    public void prepare()
    {
        castleLevel = 1;
        initDefenceBase();
        unitDeadCount = 0; //for tower
        shotList.Clear();
        baseBuffList.Clear();
        baseBuffStat.Clear();
        #region AddBaseBuffStat
        // A fresh dictionary is seeded with every DUnit.Stat at 0, so the += in setBaseBuffStat
        // and the lookup in getBaseBuffStat always find their key.
        baseBuffStat = new Dictionary<DUnit.Stat, float>();
        foreach (var stat in Enum.GetValues(typeof(DUnit.Stat)))
        {
            baseBuffStat.Add((DUnit.Stat)stat, 0f);
        }
        #endregion

        unitClassNum.Clear();
        // Seeds all seven classes so the unitClassNum[unit.unitClass]-- in kill finds its key.
        unitClassNum[DUnit.UnitClass.Bow] = 0;
        unitClassNum[DUnit.UnitClass.Car] = 0;
        unitClassNum[DUnit.UnitClass.Horse] = 0;
        unitClassNum[DUnit.UnitClass.Magic] = 0;
        unitClassNum[DUnit.UnitClass.Shield] = 0;
        unitClassNum[DUnit.UnitClass.Spear] = 0;
        unitClassNum[DUnit.UnitClass.Sword] = 0;

        pvpGenPoint = new float[6];

        //left - ally, right - enemy
        if (isLeft)
        {
            // The left castle sits 1.5 inside the left camera edge and the default spawn is 3
            // further toward the centre. Example: maxCameraX 20 gives castlePoint -18.5 and
            // genPoint -15.5.
            castlePoint = -DefenceBGControl.maxCameraX + 1.5f;
            genPoint = castlePoint + ADJUST_GENPOINT;
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE) //Legacy
            {
                // Adds the start-money research effect to whatever money already holds; money is
                // not reset here.
                money += DefenceMain.playerResearchList[DefenceMain.START_MONEY_ID].effect;

                // The fixed bonus is added first, then the ratio applies: base 60, fixed -10 and
                // ratio -0.2 give (60 - 10) * 0.8 = 40 seconds. The arrow starts on full cooldown.
                castleAtkCoolTime = (castleAtkCoolTime + DefenceMain.castleCoolFixedBonus) * (1 + DefenceMain.castleCoolRatioBonus);
                curAtkCool = castleAtkCoolTime;

                moneyPerSecond = moneyPerSecondBase;
            }
            else if (InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.SUPERPVP)
            {
                for (int i = 0; i < pvpGenPoint.Length; i++)
                {
                    // Six points from 15 behind the castle to 10 ahead of it in steps of 5:
                    // castlePoint -15, -10, -5, 0, +5, +10. Units start at the first one.
                    pvpGenPoint[i] = castlePoint - ADJUST_PVP_GENPOINT * 3 + ADJUST_PVP_GENPOINT * i;
                }
                genPoint = pvpGenPoint[0];
            }
            else if (InterDefence.type == InterDefence.DefenceType.TOWER)
            {
                if (InterDefence.isTestMode)
                {
                    money = 1000;
                }
                else
                {
                    // Carries over the tower's money, capped by getMaxMoney, which is 80 in TOWER.
                    money = TowerLogic.playerTower.money;
                    if (money > getMaxMoney())
                    {
                        money = getMaxMoney();
                    }
                }
            }
        }
        else
        {
            // Mirror of the left setup: 1.5 inside the right edge, with the spawn point 3 toward
            // the centre.
            castlePoint = DefenceBGControl.maxCameraX - 1.5f;
            genPoint = castlePoint - ADJUST_GENPOINT;
            if (InterDefence.type == InterDefence.DefenceType.TOWER)
            {
                // TOWER enemies spawn 5 beyond their castle, on the far side from the player.
                genPoint = castlePoint + ADJUST_TOWER_GENPOINT;
            }
            else if (InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.SUPERPVP)
            {
                for (int i = 0; i < pvpGenPoint.Length; i++)
                {
                    // Mirrored PVP points: castlePoint +15, +10, +5, 0, -5, -10.
                    pvpGenPoint[i] = castlePoint + ADJUST_PVP_GENPOINT * 3 - ADJUST_PVP_GENPOINT * i;
                }
                genPoint = pvpGenPoint[0];
            }
        }
        pvpHp = 0f;
        pvpMaxHp = 0f;

        towerEntryCount = 0;
    }

    /// <summary>
    /// Loads side settings from PlayerData.getDefenceBase. The per-level values (first argument 5
    /// for cost, 12 for income) are read with index i + 1 for each level, and the rest with index
    /// 1.
    /// </summary>
    public void initDefenceBase()
    {
        castleLevel = 1;
        maxLevel = (int)PlayerData.getDefenceBase(6, 1);
        maxMoneyBase = (int)PlayerData.getDefenceBase(7, 1);
        maxMoneyLimit = (int)PlayerData.getDefenceBase(8, 1);
        moneyPerSecondBase = PlayerData.getDefenceBase(9, 1);
        // A table value of 0 means unset and falls back to DEFAULT_MINUS_MPS; the arrow cooldown
        // below uses the same pattern.
        mpsMinusDiff = (PlayerData.getDefenceBase(11, 1) != 0) ? PlayerData.getDefenceBase(11, 1) : DEFAULT_MINUS_MPS;
        minMps = PlayerData.getDefenceBase(10, 1);
        mpsDiff = new float[maxLevel];
        upgradeCost = new int[maxLevel];
        for (int i = 0; i < mpsDiff.Length; i++)
        {
            mpsDiff[i] = PlayerData.getDefenceBase(12, i + 1);
            upgradeCost[i] = (int)PlayerData.getDefenceBase(5, i + 1);
        }
        // Assigning the plain arrays through the properties encodes them in place, so afterwards
        // upgradeCost and mpsDiff hold only encoded values.
        UpgradeCost = upgradeCost;
        MpsDiff = mpsDiff;

        castleAtkCoolTime = (PlayerData.getDefenceBase(3, 1) != 0) ? PlayerData.getDefenceBase(3, 1) : DEFAULT_ARROW_COOLTIME;

        killBonusCount = (int)PlayerData.getDefenceBase(14, 1);
        killBonusMoney = PlayerData.getDefenceBase(13, 1);
    }

    /// <summary>
    /// Moves the spawn point two castle widths toward the centre from castlePoint, replacing the
    /// genPoint that prepare set, including pvpGenPoint[0] in PVP. It needs castle to be set.
    /// Example: left side, castlePoint -18.5 and width 1.5 give -15.5.
    /// </summary>
    public void setGenPoint()
    {
        genPoint = castlePoint + (castle.width * (isLeft? 2 : -2));
    }

    /// <summary>
    /// Income falls by mpsMinusDiff for each card below twelve and is floored at 0.3. Example: base
    /// 0.6, diff 0.05 and 10 cards give 0.6 - 2 * 0.05 = 0.5, while 2 cards give 0.1, which is
    /// raised to 0.3. More than twelve cards raise income.
    /// </summary>
    public void initMPS(int cardCount)
    {
        float mps = moneyPerSecondBase - ((12 - cardCount) * mpsMinusDiff);
        mps = (mps < 0.3f) ? 0.3f : mps;
        moneyPerSecond = mps;
    }

    /// <summary>
    /// Adds the current level's bonus, then applies the shared DefenceMain ratio bonus to both
    /// sides: 0.5 + 0.2 at a 0.2 ratio gives 0.84. castleLevel indexes from 1, and every call
    /// decodes the whole MpsDiff array.
    /// </summary>
    public float getMPS()
    {
        return (moneyPerSecond + 
            MpsDiff[castleLevel - 1]) * 
            (1 + DefenceMain.makeMoneyRatioBonus);
    }

    /// <summary>
    /// TOWER caps money at 80 and SUPERPVP at 0 on both sides. Otherwise the left side gets
    /// maxMoneyBase plus its max-money research effect and the right side just maxMoneyBase,
    /// clamped to maxMoneyLimit: 10 + 8 with a limit of 16 returns 16.
    /// </summary>
    public float getMaxMoney()
    {
        if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            return DEFAULT_MAX_TOWER_MONEY;
        }
        if (InterDefence.type == InterDefence.DefenceType.SUPERPVP)
        {
            return 0f;
        }

        float maxMoney = maxMoneyBase + ((isLeft) ? DefenceMain.playerResearchList[DefenceMain.MAX_MONEY_ID].effect : 0);
        maxMoney = ((maxMoneyBase + ((isLeft) ? DefenceMain.playerResearchList[DefenceMain.MAX_MONEY_ID].effect : 0)) > maxMoneyLimit) ? maxMoneyLimit : maxMoney;
        return maxMoney;
    }

    /// <summary>
    /// Price of upgrading from the current level; castleLevel 1 reads index 0.
    /// </summary>
    public float getUpgradeCost()
    {
        return UpgradeCost[castleLevel - 1];
    }

    /// <summary>
    /// Creates the player castle, sets genPoint from its width and links the castle into the unit
    /// list; with an empty list it becomes both head and tail.
    /// </summary>
    public void setCastle(GameObject so)
    {
        castle = new DUnit(so, this);
        setGenPoint();

        addUnit(castle);
    }

    /// <summary>
    /// Same as setCastle, but builds the castle from an ArmyModel and passes level and rf to DUnit.
    /// </summary>
    public void setEnemyCastle(GameObject so, ArmyModel enemyCastle, int level = 1, int rf = 0)
    {
        castle = new DUnit(enemyCastle, so, this, level, rf);
        
        setGenPoint();

        addUnit(castle);
    }

    //linkedlist 구현
    public void addUnit(DUnit unit)
    {
        // The first unit becomes both head and tail. Later units are appended at the tail and
        // moved to their place by insertion, so the list stays sorted without a full pass.
        if (headUnit == null)
        {
            headUnit = tailUnit = unit;
        }
        else
        {
            tailUnit.nextUnit = unit;
            unit.prevUnit = tailUnit;
            tailUnit = unit;
            insertion(unit);
        }
    }

    //현재 포지션 순으로 정렬되어 있는 부분에 새로 생성된 유닛 삽입
    private void sortAll()
    {
        // Zero or one unit needs no sorting.
        if(tailUnit == headUnit)
        {
            return;
        }
        // Walks from tail to head, reading prevUnit before insertion moves the unit, so the walk
        // continues from the unit's old neighbour rather than from its new place.
        DUnit unit = tailUnit;
        while(unit != null)
        {
            DUnit nextUnit = unit.prevUnit;
            insertion(unit);
            unit = nextUnit;
        }
    }
    
    //making insertion sort
    private void insertion(DUnit unit)
    {

        // Steps toward the head past every unit that unit should stand in front of. It stops at
        // the first unit that stays ahead, or at null when unit belongs at the head. Example on
        // the left side: with A(5), B(3) and a new C(4) at the tail, B is passed (4 > 3) and A
        // stops the walk (4 < 5), so C is relinked after A, giving A, C, B.
        DUnit curUnit = unit;
        
        //unit.pos 에 따른 검색
        do
        {
            curUnit = curUnit.prevUnit;
        }
        while (curUnit != null && sortByPos(unit, curUnit));

        // Already right behind its stop point, so nothing moves.
        if (curUnit!=null && curUnit.nextUnit == unit)
        {
            return;
        }
        //기존 unit에서 unit 분리
        if (unit.nextUnit != null)
        {
            // Unlinks unit from its current place, fixing tailUnit or headUnit when it sat at
            // either end.
            unit.nextUnit.prevUnit = unit.prevUnit;
        }
        else
        {
            tailUnit = unit.prevUnit;
        }
        if (unit.prevUnit != null)
        {
            unit.prevUnit.nextUnit = unit.nextUnit;
        }
        else
        {
            headUnit = unit.nextUnit;
        }
        //삽입 위치 앞이 없으면 head로서 삽입
        if (curUnit != null)
        {
            // Relinks unit after curUnit. curUnit.nextUnit is not null here, since at least one
            // unit stood between curUnit and unit before the detach.
            unit.nextUnit = curUnit.nextUnit;
            unit.prevUnit = curUnit;
            curUnit.nextUnit.prevUnit = unit;
            curUnit.nextUnit = unit;
        }
        else if (headUnit != null)
        {
            // No stop point was found, so unit becomes the new head.
            headUnit.prevUnit = unit;
            unit.nextUnit = headUnit;
            unit.prevUnit = null;
            headUnit = unit;
        }
    }
    
    //player 유닛이 기준이 됨. Player측이 Left, Enemy측이 Right인 상황
    private bool sortByPos(DUnit unit1, DUnit unit2)
    {
        // True when unit1 is further toward the opponent than unit2: larger x for the left side,
        // smaller x for the right. Equal x returns false, so tied units keep their order.
        return isLeft ? unit1.x > unit2.x : unit2.x > unit1.x;
    }

    public float getBound()
    {
        // This side's front line, taken from the head unit; -1 when the list is empty.
        if (headUnit == null)
        {
            return -1;
        }
        return headUnit.getBound();
    }

    //Unit의 Count를 리턴
    public int getUnitCount()
    {
        // Counts every linked entry, castle and buildings included; the PVP end checks in kill
        // compare this count with 0.
        int count = 0;
        if (headUnit == null)
        {
            return 0;
        }
        DUnit temp = headUnit;
        while (temp != null)
        {
            count++;
            temp = temp.nextUnit;
        }
        return count;
    }

    //건물을 제외한 Unit의 Count 리턴
    public int getArmyCount()
    {
        // Same walk as getUnitCount, but entries where isBuildingType is true are skipped.
        int count = 0;
        if (headUnit == null)
        {
            return 0;
        }
        DUnit temp = headUnit;
        while (temp != null)
        {
            if (!temp.isBuildingType())
            {
                count++;
            }
            temp = temp.nextUnit;
        }
        return count;
    }

    //건물을 제외한 Unit를 리턴
    public DUnit getArmyByNum(int num)
    {
        // Counts non-building units from the head and returns the one at zero-based index num.
        // result starts as headUnit, and that is what comes back when the loop ends without
        // reaching num.
        DUnit temp = headUnit;
        DUnit result = temp;
        if (temp == null)
        {
            return null;
        }
        int count = 0;
        while (temp.nextUnit != null)
        {
            if (!temp.isBuildingType())
            {
                if (count == num)
                {
                    result = temp;
                    break;
                }
                count++;
            }
            temp = temp.nextUnit;
        }
        return result;
    }

    //Unit을 num(순서)로 찾는 함수
    public DUnit getUnitByNum(int num)
    {
        // Steps num links from the head with no bounds check: num equal to the count yields null,
        // and larger values dereference null. DSkill keeps num below getUnitCount.
        DUnit temp = headUnit;
        for (int i = 0; i < num; i++)
        {
            temp = temp.nextUnit;
        }
        return temp;
    }

    //base class update
    public void update(float time)
    {
        // The castle arrow cooldown only runs for the left side in DEFENCE mode. Units update
        // before shots, and expired base buffs are removed last.
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE && isLeft)
        {
            updateCastleAttack(time);
        }
        updateUnit(time);
        updateShot(time);
        updateBaseBuff();
    }

    private void updateCastleAttack(float time)
    {
        // While counting down, the preparing text shows and the attack button stays hidden.
        if(curAtkCool > 0)
        {
            DefenceUI.castleAttackEnable.SetActive(false);
            DefenceUI.castleAtkPrepareText.SetActive(true);
            curAtkCool -= time;
        }
        else
        {
            // When ready, the activeInHierarchy check shows the button and plays the sound only on
            // the first ready frame, not on every frame. curAtkCool is not reset here.
            if (!(DefenceUI.castleAttackEnable.activeInHierarchy))
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "use_rainofarrow");
                DefenceUI.castleAtkPrepareText.SetActive(false);
                DefenceUI.castleAttackEnable.SetActive(true);
            }
        }
    }

    //unit update
    private void updateUnit(float time)
    {
        // Updates from tail to head, then re-sorts because movement changed positions. A unit
        // removed by kill keeps its own prevUnit, so the walk can still step on from it.
        DUnit unit = tailUnit;
        while (unit != null)
        {
            unit.update(time);
            unit = unit.prevUnit;
        }
        sortAll();
    }

    private void updateShot(float time)
    {
        if(shotList != null)
        {
            // DShot.update may remove its own entry from shotList during this walk.
            LinkedListNode<DShot> node = shotList.First;
            while (node != null)
            {
                node.Value.update(time);
                node = node.Next;
            }
        }
    }

    //Unit을 Die 상태로 만들 것인지 체크할 때 사용
    public bool checkDie(DUnit unit)
    {
        // OnDie traits run first so they can change hp before the test; a unit counts as dead at
        // hp 0 or below.
        unit.checkTrait(DTrait.CheckType.OnDie);
        if (unit.hp <= 0)
        {
            return true;
        }
        return false;
    }

    //Unit 이 kill되었을 떄 죽은 유닛 처리 확인
    public void kill(DUnit unit)
    {
        // Buildings add nothing to the death count or to kill rewards.
        if (!unit.isBuildingType())
        {
            unitDeadCount++;

            if (!isLeft)
            {
                // Only right-side deaths reward DefenceMain.base1. Every killBonusCount-th death
                // adds killBonusMoney, only while money is below the cap, then clamps to
                // getMaxMoney. Example: count 5, bonus 2, money 9 of 10: the 5th death gives 11,
                // clamped to 10. killBonusCount is a divisor and must be nonzero.
                if (unitDeadCount % killBonusCount == 0 && DefenceMain.base1.money < DefenceMain.base1.getMaxMoney())
                {
                    DefenceMain.base1.money += killBonusMoney;
                    if (DefenceMain.base1.money > DefenceMain.base1.getMaxMoney())
                    {
                        DefenceMain.base1.money = DefenceMain.base1.getMaxMoney();
                    }
                }

                // The win fires on the death that makes the count exactly equal to reqKillCount.
                if (InterDefence.defenceType == 3) //DEFENCE_TYPE.ContinuousKiller
                {
                    if (unitDeadCount == DefenceMain.reqKillCount)
                    {
                        DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
                    }
                }
                else if (InterDefence.defenceType == 4) //DEFENCE_TYPE.TargetHunting
                {
                    // Only listed model ids matter. Counts stop at 0, and the win check runs after
                    // every listed kill.
                    if (DefenceMain.reqKillTarget.ContainsKey(unit.model.id))
                    {
                        if (DefenceMain.reqKillTarget[unit.model.id] > 0)
                        {
                            DefenceMain.reqKillTarget[unit.model.id]--;
                        }
                        if (DefenceMain.checkReqKillTarget())
                        {
                            DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
                        }
                    }
                }
            }
        }

        //tutorial
        if (InterDefence.isTutorial && DTutorialControl.stageIdx == 1 && DTutorialControl.tutorialStep == 3)
        {
            DTutorialControl.showTutorialPopup();
        }
        

        //remove hpbar
        unit.hpBarObj.SetActive(false);
        // The condition effect object is hidden along with the hp bar.
        unit.condEffTransform.gameObject.SetActive(false);

        //set LinkedList;
        if (unit == tailUnit)
        {
            // Unlinks unit for the tail, head and middle cases; the unit's own nextUnit and
            // prevUnit are left as they were.
            if (unit.prevUnit != null)
            {
                unit.prevUnit.nextUnit = null;
            }
            tailUnit = unit.prevUnit;
        }
        if (unit == headUnit)
        {
            if (unit.nextUnit != null)
            {
                unit.nextUnit.prevUnit = null;
            }
            headUnit = unit.nextUnit;
        }
        if (unit.prevUnit != null)
        {
            unit.prevUnit.nextUnit = unit.nextUnit;
        }
        if (unit.nextUnit != null)
        {
            unit.nextUnit.prevUnit = unit.prevUnit;
        }

        // Losing the castle ends the battle: the left base loses and the right base wins. The
        // camera moves to the fallen base, and the collapse animations and break effect play.
        if (unit == castle)
        {
            DefenceMain.getCamera().GetComponent<DCameraControl>().cameraToBase(isLeft, 1.0f);
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "collapse");
            unit.sa.state.SetAnimation(1, "die_idle", MetaData.trueLoop);
            unit.sa.state.SetAnimation(2, "die", MetaData.falseLoop);
            new DSkillEff(unit.getBase(), 0).playCastleBreak(unit.spineObject.transform.position);
            if (isLeft)
            {
                DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
            }
            else
            {
                DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
            }
        }
        else
        {
            // Decrements the class count on the unit's own base; prepare seeded the keys.
            unit.getBase().unitClassNum[unit.unitClass]--;
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.TOWER)
            {
                // In DEFENCE and TOWER, a unit spawned by a script group lowers that group's live
                // count and refreshes every enemy slot showing that group.
                if (DefenceScriptControl.unitGroup.ContainsKey(unit))
                {
                    GenGroup group = DefenceScriptControl.unitGroup[unit];
                    if (group.curNum > 0)
                    {
                        group.curNum--;
                        for (int i = 0; i < DefenceUI.enemySlots.Length; i++)
                        {
                            if (DefenceUI.enemySlots[i].GetComponent<DTowerEnemySlot>().genGroup == group)
                            {
                                DefenceUI.enemySlots[i].GetComponent<DTowerEnemySlot>().updateEnemyCount();
                            }
                        }
                    }
                }
            }
            // Traps stop here: no end check, no AllyDead traits, no boss effect and no
            // DefenceMain.kill.
            if (unit.unitType == DUnit.UnitType.Trap)
            {
                unit.setState(DUnit.UnitState.Die);
                return;
            }
            else
            {
                unit.setState(DUnit.UnitState.Die);
                #region END_CHECK
                // PVP and SUPERPVP end when the unit's base has no linked entries left, castle
                // included; the game is lost if that base is the left one and won otherwise.
                if (InterDefence.type == InterDefence.DefenceType.SUPERPVP)
                {
                    if (unit.getBase().getUnitCount() <= 0)
                    {
                        if (unit.getBase().isLeft)
                        {
                            DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
                        }
                        else
                        {
                            DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
                        }
                    }
                }
                else if (InterDefence.type == InterDefence.DefenceType.PVP)
                {
                    if (unit.getBase().getUnitCount() <= 0)
                    {
                        if (unit.getBase().isLeft)
                        {
                            DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
                        }
                        else
                        {
                            DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
                        }
                    }
                }
                else if (InterDefence.type == InterDefence.DefenceType.TOWER)
                {
                    // A TOWER win needs the right side empty and no entries still pending in
                    // towerEntryCount.
                    if (!unit.getBase().isLeft && unit.getBase().getUnitCount() <= 0 && unit.getBase().towerEntryCount <= 0)
                    {
                        DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
                    }
                }


                #endregion
                // AllyDead traits run on the remaining units; the dead unit is already unlinked.
                checkAllTrait(DTrait.CheckType.AllyDead);
            }
        }

        // Boss deaths add a sound and a camera shake before the kill is passed to DefenceMain.
        if (unit.isBoss)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "fireball");
            DefenceMain.cameraShake();
        }
        DefenceMain.kill(unit);
    }

    public void playUnitVictory()
    {
        // Non-building units switch to idle and loop the victory animation at a random speed
        // between 0.6 and 1.
        DUnit unit = headUnit;
        while (unit != null)
        {
            if (!unit.isBuildingType())
            {
                unit.setState(DUnit.UnitState.Idle);
                unit.sa.state.SetAnimation(1, "victory", MetaData.trueLoop).TimeScale = UnityEngine.Random.Range(0.6f, 1f);
            }
            unit = unit.nextUnit;
        }
    }

    public void checkAllTrait(DTrait.CheckType type, DAtkResult atkInfo = null)
    {
        // Runs a trait check on each non-building unit from head to tail; atkInfo is passed only
        // when it is given.
        DUnit unit = headUnit;
        while (unit != null)
        {
            if (!unit.isBuildingType())
            {
                if(atkInfo == null)
                {
                    unit.checkTrait(type);
                }
                else
                {
                    unit.checkTrait(type, atkInfo);
                }
            }
            unit = unit.nextUnit;
        }
    }

    //for BaseTrait
    public void setBaseBuffStat(string type, string eff, float duration, float num, DTrait trait)
    {
        // Builds a buff from the trait's unit and stat name. BaseBuff adds num and BaseDebuff
        // subtracts it, and only these two types are listed for expiry; any other type string
        // creates a DBuff that is dropped. Example: a BaseBuff of 5 on a stat at 0 gives 5.
        DUnit tempUnit = trait.getUnit();
        DBuff buff = new DBuff(type, tempUnit.getStatByString(eff), duration, num, trait);
        if(type == "BaseBuff")
        {
            baseBuffStat[tempUnit.getStatByString(eff)] += num;
            baseBuffList.AddLast(buff);
        }
        else if (type == "BaseDebuff")
        {
            baseBuffStat[tempUnit.getStatByString(eff)] -= num;
            baseBuffList.AddLast(buff);
        }
    }

    public void updateBaseBuff()
    {
        // Reverses and removes each ended buff; the next node is taken before removal, so the walk
        // goes on.
        if (baseBuffList.Count != 0)
        {
            LinkedListNode<DBuff> node = baseBuffList.First;
            while (node != null)
            {
                if (node.Value.isBaseBuffEnd())
                {
                    removeBaseBuff(node.Value.type, node.Value.stat, node.Value.eff);
                    LinkedListNode<DBuff> deleteNode = node;
                    node = node.Next;
                    baseBuffList.Remove(deleteNode.Value);
                }
                else
                {
                    node = node.Next;
                }
            }
        }
    }

    //baseBuff 해제 함수
    public void removeBaseBuff(string type, DUnit.Stat stat, float num)
    {
        // Undoes setBaseBuffStat: BaseBuff subtracts num and BaseDebuff adds it back, so the
        // earlier +5 returns to 0. Other types change nothing.
        if (type == "BaseBuff")
        {
            baseBuffStat[stat] -= num;
        }
        else if (type == "BaseDebuff")
        {
            baseBuffStat[stat] += num;
        }
        else {
            return;
        }
    }

    //baseBuff,baseDebuff를 더해 총 baseBuff
    public float getBaseBuffStat(DUnit.Stat key)
    {
        // Net total of buffs and debuffs for the stat; prepare has created every key.
        return baseBuffStat[key];
    }
}
