/*
 * Runs one battle unit from creation to removal: building its stats, its per-frame step, its
 * damage and healing, its status effects and the on-screen feedback for all of these. Each
 * constructor fills stats, from DefenceMain castle values or from ArmyModel plus research bonuses,
 * loads traits, and then builds the spine object, hp bar and effect anchor through initObject.
 * Each frame, update ages buffs, conditions and timed traits, then branches on unit type. Hp
 * changes go through changeHp, which clamps hp and refreshes the PVP pool and the bars; checkDeath
 * then hands dead units to the owning DMBase. Traits hook in through checkTrait at set points such
 * as init, attack, hit, end of attack, buff, debuff and heal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

// 전투 유닛. 본진(성), 병사, 소환물(병영/토템/벽/함정) 모두 DUnit 이다.
// A battle unit: castles, soldiers and summoned objects (barrack, totem, wall, trap).
// DMBase keeps its units in a list sorted by position (nextUnit / prevUnit): the head is the front unit,
// the castle the tail. Each frame DMBase.update calls update(): the unit walks along the lane towards the
// opponent, stops when the opponent's head is in range, and attacks on its attack speed -
// melee blows at once, arrows and magic through DShot. Damage goes through DAtkResult and the traits (DTrait);
// skills (DSkillEff) hit, heal, buff (DBuff), put conditions (DUnitCond) and knock back.
// At 0 hp DMBase.checkDie / kill take the unit out (a castle ends the battle).
public class DUnit
{
    /// <summary>
    /// Combat class. It picks the hit effect, the lane band in calcUnitPosition, which research
    /// bonuses apply, and whether an attack is a DShot (Bow, Magic) or an instant blow.
    /// </summary>
    public enum UnitClass
    {
        Sword,
        Spear,
        Horse,
        Bow,
        Magic,
        Shield,
        Car
    }

    /// <summary>
    /// Role of the unit. Castle, Barrack, Totem, Wall and Trap count as buildings (isBuildingType):
    /// they do not walk, cannot be knocked back, and refuse harmful conditions.
    /// </summary>
    public enum UnitType
    {
        Normal,     // 표시만 (버프 이펙트 없음)
        Unit,       // 카드로 출격
        ProdUnit,   // 병영 생산, 소환
        Castle,
        Barrack,
        Totem,
        Wall,
        Trap
    }

    /// <summary>
    /// Drives the spine animation through setState. Die is final: setState ignores every later
    /// change.
    /// </summary>
    public enum UnitState
    {
        Idle,
        Move,
        Attack,
        Knockback,
        Die
    }

    // buff / debuff 대상 스탯
    public enum Stat
    {
        Attack,
        Defence,
        Hp,
        Range,
        Speed,
        AttackSpeed,
        Crit,
        Hit,
        Dodge
    }

    // 상태이상
    public enum UnitCond
    {
        None,
        Stun,
        Freeze,
        Electric,
        Poison,
        Invincible,
        HealDot
    }

    // Trait: 특성 넉백 (보스, 공성차는 밀리지 않음), Always: 보스 등장, 소환, 스킬 넉백
    public enum knockbackType
    {
        Trait,
        Always
    }

    /// <summary>
    /// Move speed and attack interval are both scaled from ArmyModel; for example, attack_speed 20
    /// gives a 2.0 second term, so AttackSpeed is stored as 0.5 blows a second.
    /// </summary>
    private const float MOVE_RATIO = 0.1f;          // ArmyModel.speed 20 = 2 world units (200 px of map) a second
    private const float ATTACK_SPEED_RATIO = 0.1f;  // ArmyModel.attack_speed 20 = a blow every 2 seconds
    /// <summary>
    /// Lower bound on the attack interval; attack_speed 2 would give a 0.2 second term, which is
    /// raised to 0.3, about 3.3 blows a second.
    /// </summary>
    private const float MIN_ATTACK_TIME = 0.3f;
    private const float DEFAULT_ATTACK_TIME = 2.0f;
    /// <summary>
    /// Smallest reach any unit gets, even with Range 0, so melee units still have to close to 0.5
    /// between front edges.
    /// </summary>
    private const float MELEE_RANGE = 0.5f;
    /// <summary>
    /// Extra reach added on top of attack range for area hits (isEffPosIn and the trap blast).
    /// </summary>
    private const float SPLASH_RANGE = 1.0f;
    /// <summary>
    /// Base hit 1.0 means a target without dodge is always hit, because attackBy skips the roll
    /// when hitProb is at least 1.
    /// </summary>
    private const float BASE_HIT = 1.0f;
    private const float BASE_CRIT = 0.05f;
    /// <summary>
    /// A critical hit adds this much on top (criPower), read by DAtkResult.calcDamage.
    /// </summary>
    private const float BASE_CRIT_POWER = 0.5f;
    /// <summary>
    /// Half-extents measured from x: getBound adds width toward the opponent, so a plain unit's
    /// front edge is 0.5 ahead of its position.
    /// </summary>
    private const float UNIT_WIDTH = 0.5f;
    private const float UNIT_HEIGHT = 1.5f;
    private const float CASTLE_WIDTH = 1.5f;
    private const float CASTLE_HEIGHT = 3.0f;
    private const float BOSS_SCALE = 1.3f;
    private const float DOT_TERM = 1.0f;            // 독, 전기, 지속 회복 간격
    private const float TRAIT_TERM = 1.0f;          // TimeCheck, OnAlive 특성 기본 간격
    /// <summary>
    /// Knockbacks shorter than this are stretched to 0.2 seconds, so the push speed (distance /
    /// duration) cannot get very large.
    /// </summary>
    private const float KNOCKBACK_MIN_TIME = 0.2f;

    // model
    public ArmyModel model;
    public UnitClass unitClass;
    public UnitType unitType;
    public bool isLeft;
    public bool isBoss;
    /// <summary>
    /// Clamped to 1..5 from the model in the model-based constructors; it picks the hit-effect
    /// suffix.
    /// </summary>
    public int grade = 1;
    public int level = 1;
    public int reinforce;

    // status
    public float hp;
    public float maxHp;
    /// <summary>
    /// Raw stats before buffs; read them through getStat, which adds buff ratios and the side's
    /// base buffs.
    /// </summary>
    public Dictionary<Stat, float> stat = new Dictionary<Stat, float>();
    public float criPower = BASE_CRIT_POWER;
    /// <summary>
    /// atkCount rises on the attacker and hitCount on the target for every attackBy call, including
    /// misses; skill and dot damage do not count.
    /// </summary>
    public int atkCount;
    public int hitCount;

    /// <summary>
    /// Buffs hold ratios and are removed by updateBuff once isBuffEnd is true; several entries for
    /// the same stat add up in getStat.
    /// </summary>
    public List<DBuff> buffList = new List<DBuff>();
    /// <summary>
    /// Conditions are kept as separate entries, so the same kind can be present more than once;
    /// each entry ends on its own.
    /// </summary>
    public List<DUnitCond> condList = new List<DUnitCond>();
    public List<DTrait> traitList = new List<DTrait>();

    // linked list kept by DMBase
    public DUnit nextUnit;
    public DUnit prevUnit;

    // object
    public GameObject spineObject;
    public SkeletonAnimation sa;
    public GameObject hpBarObj;
    /// <summary>
    /// Empty child object placed at head height; condition effects are parented here so they move
    /// with the unit.
    /// </summary>
    public Transform condEffTransform;
    /// <summary>
    /// Half-width and height in world units; calcUnitPosition multiplies them by BOSS_SCALE for
    /// bosses.
    /// </summary>
    public float width;
    public float height;

    private DMBase unitBase;
    private UnitState state = UnitState.Idle;
    /// <summary>
    /// Set when death is accepted (checkDeath) or by setState(Die); every update, damage and heal
    /// path returns early once it is true.
    /// </summary>
    private bool isDead;
    /// <summary>
    /// Lets update fire the OnInit traits on the unit's first frame rather than in the constructor.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Time banked toward the next blow; update caps it at one attack term and stuns and knockbacks
    /// reset it to 0.
    /// </summary>
    private float atkTime;
    /// <summary>
    /// Time since the last production, used only by barracks.
    /// </summary>
    private float prodTime;
    /// <summary>
    /// Time toward the next damage-over-time tick; the remainder carries over between ticks.
    /// </summary>
    private float dotTime;
    /// <summary>
    /// Distance still to be pushed back; while it is above 0, update only runs the knockback step.
    /// </summary>
    private float knockbackDistance;
    private float knockbackSpeed;
    /// <summary>
    /// Result of the last hp-reducing hit; checkTrait passes it to OnDie traits when none is given.
    /// </summary>
    private DAtkResult lastAtkInfo;
    private DUnitHpBar hpBar;
    /// <summary>
    /// Check types currently running, so a trait effect that triggers the same check type again is
    /// not re-entered.
    /// </summary>
    private List<DTrait.CheckType> checkingTrait = new List<DTrait.CheckType>();
    /// <summary>
    /// One effect object per condition kind, so a second stun does not spawn a second stun effect.
    /// </summary>
    private Dictionary<UnitCond, GameObject> condEffObj = new Dictionary<UnitCond, GameObject>();

    // 플레이어 본진
    // the player's castle: its hp, arrow power and arrow range come from the defence base and the research
    public DUnit(GameObject so, DMBase unitBase)
    {
        this.unitBase = unitBase;
        isLeft = unitBase.isLeft;
        unitType = UnitType.Castle;
        unitClass = UnitClass.Bow; // 화살비

        model = new ArmyModel();
        model.type = "castle";
        model.image = "castle";
        model.action_type = "";
        model.scale = 1f;

        // initBaseStat leaves Speed and AttackSpeed at 0 here; the castle never walks or swings,
        // because update returns early for Castle.
        initBaseStat();
        // Each castle stat is (base + fixed) * (1 + ratio); for example, base 1000, fixed 200 and
        // ratio 0.1 give 1320 hp.
        maxHp = (DefenceMain.castleBaseHp + DefenceMain.castleHpFixedBonus) * (1 + DefenceMain.castleHpRatioBonus);
        stat[Stat.Attack] = (DefenceMain.castleBaseAtk + DefenceMain.castleAtkFixedBonus) * (1 + DefenceMain.castleAtkRatioBonus);
        stat[Stat.Range] = (DefenceMain.castleBaseRange + DefenceMain.castleRangeFixedBonus) * (1 + DefenceMain.castleRangeRatioBonus);
        hp = maxHp;

        initObject(so);
        // Only the player castle builds the arrow-rain range marker; the enemy castle constructor
        // does not.
        initCastleRange();
    }

    // 적 본진 (StageModel.enemy_castle = id*level*reinforce)
    public DUnit(ArmyModel model, GameObject so, DMBase unitBase, int level, int rf)
    {
        this.unitBase = unitBase;
        this.model = model;
        isLeft = unitBase.isLeft;
        unitType = UnitType.Castle;
        unitClass = getClassByString(model.type);
        this.level = level;
        reinforce = rf;
        grade = Mathf.Clamp(model.grade, 1, 5);

        // unitType is already Castle, so initModelStat applies no research bonus to the enemy
        // castle: its stats come from the model at this level and reinforce only.
        initModelStat();
        // A null card makes initTrait fall back to the model's traits.
        initTrait(null);

        initObject(so);
    }

    // 병사, 소환물
    public DUnit(ArmyModel model, GameObject so, DMBase unitBase, DefenceCard card, UnitType unitType)
    {
        this.unitBase = unitBase;
        this.model = model;
        this.unitType = unitType;
        isLeft = unitBase.isLeft;
        unitClass = getClassByString(model.type);
        // A card level of 0 or less is treated as 1, so the model stat getters never see level 0.
        level = card.level > 0 ? card.level : 1;
        reinforce = card.reinforce;
        isBoss = card.isBoss;
        grade = Mathf.Clamp(model.grade, 1, 5);

        initModelStat();
        initTrait(card);

        // Counts live units per class for this side; the first unit of a class creates the entry
        // with 1.
        if (unitBase.unitClassNum.ContainsKey(unitClass))
        {
            unitBase.unitClassNum[unitClass]++;
        }
        else
        {
            unitBase.unitClassNum[unitClass] = 1;
        }

        // initObject must run last, because it reads unitType, unitClass and model.scale set
        // above.
        initObject(so);
    }

    /// <summary>
    /// World x of the spine object; getBound, move and knockback all work in world space.
    /// </summary>
    public float x
    {
        get { return spineObject.transform.position.x; }
    }

    /// <summary>
    /// Unknown or null types fall back to Sword.
    /// </summary>
    public static UnitClass getClassByString(string type)
    {
        switch (type)
        {
            case "sword": return UnitClass.Sword;
            case "spear": return UnitClass.Spear;
            case "horse": return UnitClass.Horse;
            case "bow": return UnitClass.Bow;
            case "magic": return UnitClass.Magic;
            case "shield": return UnitClass.Shield;
            case "car": return UnitClass.Car;
            default: return UnitClass.Sword;
        }
    }

    #region init
    /// <summary>
    /// Every Stat gets an entry, so later writes and reads always find a key; only Hit and Crit
    /// start above 0.
    /// </summary>
    private void initBaseStat()
    {
        foreach (Stat s in Enum.GetValues(typeof(Stat)))
        {
            stat[s] = 0f;
        }
        stat[Stat.Hit] = BASE_HIT;
        stat[Stat.Crit] = BASE_CRIT;
    }

    // ArmyModel 수치 + 연구 / 주인공 보너스
    private void initModelStat()
    {
        // Resets all stats first, so Speed and Range come only from the model lines below.
        initBaseStat();

        float atk = model.getAttack(level, reinforce);
        float def = model.getDefence(level, reinforce);
        float hpv = model.getHp(level, reinforce);

        // Left units get the player's research and bonuses; right units get the PVP opponent's
        // only in PVP and SUPERPVP; other right-side units keep raw model values.
        if (unitType != UnitType.Castle)
        {
            if (isLeft)
            {
                applyBonus(ref atk, ref def, ref hpv, DefenceMain.playerResearchList,
                    DefenceMain.unitAtkFixedBonus, DefenceMain.unitAtkRatioBonus,
                    DefenceMain.unitDefFixedBonus, DefenceMain.unitDefRatioBonus,
                    DefenceMain.unitHpFixedBonus, DefenceMain.unitHpRatioBonus,
                    DefenceMain.magicAtkMainBonus, DefenceMain.bowAtkMainBonus,
                    DefenceMain.swordHpMainBonus, DefenceMain.shieldHpMainBonus,
                    DefenceMain.horseHpMainBonus, DefenceMain.carHpMainBonus);
            }
            else if (InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.SUPERPVP)
            {
                applyBonus(ref atk, ref def, ref hpv, DefenceMain.pvpEnemyResearchList,
                    DefenceMain.pvpEnemyUnitAtkFixedBonus, DefenceMain.pvpEnemyUnitAtkRatioBonus,
                    DefenceMain.pvpEnemyUnitDefFixedBonus, DefenceMain.pvpEnemyUnitDefRatioBonus,
                    DefenceMain.pvpEnemyUnitHpFixedBonus, DefenceMain.pvpEnemyUnitHpRatioBonus,
                    DefenceMain.pvpEnemyMagicAtkMainBonus, DefenceMain.pvpEnemyBowAtkMainBonus,
                    DefenceMain.pvpEnemySwordHpMainBonus, DefenceMain.pvpEnemyShieldHpMainBonus,
                    DefenceMain.pvpEnemyHorseHpMainBonus, DefenceMain.pvpEnemyCarHpMainBonus);
            }
        }

        stat[Stat.Attack] = atk;
        stat[Stat.Defence] = def;
        stat[Stat.Range] = model.range;
        stat[Stat.Speed] = model.speed * MOVE_RATIO;
        // Attack interval: attack_speed 0 or less uses the 2 second default; otherwise
        // attack_speed * 0.1, raised to at least 0.3, and stored as its inverse (blows per
        // second).
        float atkTerm = model.attack_speed > 0 ? model.attack_speed * ATTACK_SPEED_RATIO : DEFAULT_ATTACK_TIME;
        stat[Stat.AttackSpeed] = 1f / (atkTerm < MIN_ATTACK_TIME ? MIN_ATTACK_TIME : atkTerm); // 초당 공격 횟수

        // maxHp is kept at 1 or more so the hp / maxHp ratios in the damage code never divide by
        // zero.
        maxHp = hpv > 1f ? hpv : 1f;
        hp = maxHp;
    }

    // 연구 (병종별 고정치는 연구 목록에서 직접), 연구 합계와 주인공 버프는 DefenceMain.initBonusStat 에서 계산됨
    private void applyBonus(ref float atk, ref float def, ref float hpv, Dictionary<int, ResearchModel> research,
        float atkFixed, float atkRatio, float defFixed, float defRatio, float hpFixed, float hpRatio,
        float magicAtkMain, float bowAtkMain, float swordHpMain, float shieldHpMain, float horseHpMain, float carHpMain)
    {
        // The bonus parameters are value copies, so the per-class research added here changes only
        // this unit's totals and not the DefenceMain fields. Spear has no case and gets only the
        // shared bonuses.
        switch (unitClass)
        {
            case UnitClass.Sword:
                atkFixed += getResearchEffect(research, DefenceMain.SWORD_ATK_FIX_ID);
                defFixed += getResearchEffect(research, DefenceMain.SWORD_DEF_FIX_ID);
                hpRatio += swordHpMain;
                break;
            case UnitClass.Bow:
                atkFixed += getResearchEffect(research, DefenceMain.BOW_ATK_FIX_ID);
                hpFixed += getResearchEffect(research, DefenceMain.BOW_HP_FIX_ID);
                atkRatio += bowAtkMain;
                break;
            case UnitClass.Magic:
                atkFixed += getResearchEffect(research, DefenceMain.MAGIC_ATK_FIX_ID);
                hpFixed += getResearchEffect(research, DefenceMain.MAGIC_HP_FIX_ID);
                atkRatio += magicAtkMain;
                break;
            case UnitClass.Horse:
                atkFixed += getResearchEffect(research, DefenceMain.HORSE_ATK_FIX_ID);
                defFixed += getResearchEffect(research, DefenceMain.HORSE_DEF_FIX_ID);
                hpRatio += horseHpMain;
                break;
            case UnitClass.Shield:
                defFixed += getResearchEffect(research, DefenceMain.SHIELD_DEF_FIX_ID);
                hpFixed += getResearchEffect(research, DefenceMain.SHIELD_HP_FIX_ID);
                hpRatio += shieldHpMain;
                break;
            case UnitClass.Car:
                defFixed += getResearchEffect(research, DefenceMain.CAR_DEF_FIX_ID);
                hpFixed += getResearchEffect(research, DefenceMain.CAR_HP_FIX_ID);
                hpRatio += carHpMain;
                break;
        }

        // Example: atk 100 with fixed 10 plus research 5, and ratio 0.2 plus main bonus 0.1, gives
        // (100 + 15) * 1.3 = 149.5.
        atk = (atk + atkFixed) * (1 + atkRatio);
        def = (def + defFixed) * (1 + defRatio);
        hpv = (hpv + hpFixed) * (1 + hpRatio);
    }

    /// <summary>
    /// A missing research dictionary, id or entry counts as effect 0.
    /// </summary>
    private static float getResearchEffect(Dictionary<int, ResearchModel> research, int id)
    {
        if (research == null || !research.ContainsKey(id) || research[id] == null)
        {
            return 0f;
        }
        return research[id].effect;
    }

    // 카드로 나온 유닛은 카드의 특성, 그 외(NPC, 소환)는 병종 모델의 특성
    private void initTrait(DefenceCard card)
    {
        traitList.Clear();

        Card ownCard = null;
        if (card != null && unitType == UnitType.Unit)
        {
            // The card is looked up in the list for this unit's side, matched on both card id and
            // level; the first match wins.
            List<Card> cardList = isLeft ? InterDefence.playerCardList : InterDefence.oppoCardList;
            if (cardList != null)
            {
                foreach (Card c in cardList)
                {
                    if (c != null && c.card_id == card.targetId && c.level == card.level)
                    {
                        ownCard = c;
                        break;
                    }
                }
            }
        }

        // A matching owned card supplies up to four traits; otherwise, and for NPC, summoned and
        // barrack units, the model's three trait ids are used.
        if (ownCard != null)
        {
            addTrait(ownCard.trait1);
            addTrait(ownCard.trait2);
            addTrait(ownCard.trait3);
            addTrait(ownCard.trait4);
        }
        else
        {
            addTrait(model.trait);
            addTrait(model.trait2);
            addTrait(model.trait3);
        }
    }

    /// <summary>
    /// Ids of 0 or less mean an empty slot, and ids without a TraitModel are dropped, so traitList
    /// holds only resolvable traits.
    /// </summary>
    private void addTrait(int id)
    {
        if (id <= 0)
        {
            return;
        }
        TraitModel tm = CardData.getTraitModel(id);
        if (tm == null)
        {
            return;
        }
        // Each DTrait is created with the current stage time DefenceStage.t.
        traitList.Add(new DTrait(this, tm, DefenceStage.t));
    }

    private void initObject(GameObject so)
    {
        spineObject = so;
        sa = so.GetComponent<SkeletonAnimation>();

        // A model scale of 0 or less is treated as 1. Castles use fixed extents and ignore the
        // scale.
        float scale = model.scale > 0 ? model.scale : 1f;
        if (unitType == UnitType.Castle)
        {
            width = CASTLE_WIDTH;
            height = CASTLE_HEIGHT;
        }
        else
        {
            width = UNIT_WIDTH * scale;
            height = UNIT_HEIGHT * scale;
        }

        // Only walking units get a random lane height; buildings keep the y they were spawned at.
        if (!isBuildingType())
        {
            calcUnitPosition(false);
        }

        // 상태이상 이펙트 자리
        GameObject condEff = new GameObject("condEff");
        condEffTransform = condEff.transform;
        condEffTransform.SetParent(so.transform);
        // The small negative z draws the effect anchor just in front of the unit body.
        condEffTransform.position = so.transform.position + new Vector3(0, height, -0.001f);

        initHpBar();

        // Starts the idle loop on track 1, which every later animation call also uses.
        if (sa != null && sa.state != null)
        {
            sa.state.SetAnimation(1, "idle", true);
        }
    }

    // 본진 체력은 상단 바(DefencePlayerHpBar)에 표시
    private void initHpBar()
    {
        // Without the prefab a bare GameObject stands in, and hpBar stays null, so updateHpBar
        // does nothing.
        GameObject prefab = Resources.Load<GameObject>("Defence/HpBar");
        hpBarObj = prefab != null ? GameObject.Instantiate<GameObject>(prefab) : new GameObject("HpBar");
        hpBarObj.transform.SetParent(spineObject.transform);
        hpBarObj.transform.position = spineObject.transform.position + new Vector3(0, height + 0.2f, -0.01f);

        // Castle hp is shown on the top bar instead, so the unit bar is hidden and hpBar is never
        // set.
        if (unitType == UnitType.Castle)
        {
            hpBarObj.SetActive(false);
            return;
        }

        hpBar = hpBarObj.GetComponent<DUnitHpBar>();
        if (hpBar != null)
        {
            hpBar.initHpBar(this);
            hpBar.updateHpBar();
        }
    }

    // 화살비 사거리 표시 (DefenceUI.checkCastleAttack 이 쿨타임에 따라 켜고 끔)
    // the far edge of the arrow rain (castle x + range), shown while the rain is ready
    private void initCastleRange()
    {
        GameObject prefab = Resources.Load<GameObject>("Defence/Object/CastleRange");
        GameObject obj = prefab != null ? GameObject.Instantiate<GameObject>(prefab) : new GameObject("CastleRange");
        obj.transform.SetParent(DefenceObject.unitLayer.transform);
        Vector3 pos = spineObject.transform.localPosition;
        // The marker is placed range units toward the opponent in the unit layer's local space
        // (for example, a left castle at x 2 with range 6 puts it at 8) and starts hidden.
        obj.transform.localPosition = new Vector3(pos.x + (isLeft ? stat[Stat.Range] : -stat[Stat.Range]), DefenceObject.castleRangeY, 0);
        obj.SetActive(false);
        DefenceMain.castleRange = obj;
    }

    // 병종별 세로 위치 (뒤: 공성차, 중간: 기마, 앞: 그 외), 보스는 맨 앞에 크게
    public void calcUnitPosition(bool isBoss)
    {
        float minY;
        float maxY;
        if (isBoss)
        {
            minY = DefenceObject.minUnitY;
            // Bosses get a band 0.1 high at the lowest lane y, which the z formula below draws
            // furthest in front.
            maxY = DefenceObject.minUnitY + 0.1f;
        }
        else if (unitClass == UnitClass.Car)
        {
            minY = DefenceObject.carMinY;
            maxY = DefenceObject.carMaxY;
        }
        else if (unitClass == UnitClass.Horse)
        {
            minY = DefenceObject.horseMinY;
            maxY = DefenceObject.horseMaxY;
        }
        else
        {
            minY = DefenceObject.etcMinY;
            maxY = DefenceObject.etcMaxY;
        }

        Vector3 pos = spineObject.transform.localPosition;
        pos.y = UnityEngine.Random.Range(minY, maxY);
        // z is derived from y so lower units draw in front: with minUnitY -2 and maxUnitY 0, y -1
        // gives z -0.5, and y -2 gives z -1.
        pos.z = -(DefenceObject.maxUnitY - pos.y) / (DefenceObject.maxUnitY - DefenceObject.minUnitY);
        spineObject.transform.localPosition = pos;

        if (isBoss)
        {
            spineObject.transform.localScale *= BOSS_SCALE;
            width *= BOSS_SCALE;
            height *= BOSS_SCALE;
        }
    }

    /// <summary>
    /// A missing prefab for the type means no aura; the aura sits just behind the body (z +0.001)
    /// and moves with it.
    /// </summary>
    public void initAuraEffect(string type)
    {
        GameObject prefab = Resources.Load<GameObject>("Defence/Effect/aura_" + type);
        if (prefab == null)
        {
            return;
        }
        GameObject aura = GameObject.Instantiate<GameObject>(prefab);
        aura.transform.SetParent(spineObject.transform);
        aura.transform.localPosition = new Vector3(0, 0, 0.001f);
    }
    #endregion

    #region get
    public DMBase getBase()
    {
        return unitBase;
    }

    /// <summary>
    /// Returns the same DMBase as getBase.
    /// </summary>
    public DMBase getAlly()
    {
        return unitBase;
    }

    public DMBase getOppo()
    {
        return unitBase.oppo;
    }

    public UnitState getState()
    {
        return state;
    }

    /// <summary>
    /// Buildings skip movement, knockback and harmful conditions, do not count toward the PVP side
    /// pool, and traps ignore them as targets.
    /// </summary>
    public bool isBuildingType()
    {
        return unitType == UnitType.Castle || unitType == UnitType.Barrack || unitType == UnitType.Totem
            || unitType == UnitType.Wall || unitType == UnitType.Trap;
    }

    // 앞쪽 끝 (상대를 향한 쪽)
    public float getBound()
    {
        // Left units face +x and right units face -x, so the front edge is x plus or minus width.
        return isLeft ? x + width : x - width;
    }

    // 투사체가 나가는 자리 (스파인 로컬 좌표: 몸 앞쪽, 머리 높이)
    public Vector3 getEffectPos()
    {
        // The result is in the spine object's local space, so width and height are divided by its
        // scale. A zero scale is treated as 1, and the sign is dropped because the direction comes
        // from isLeft.
        Vector3 ls = spineObject.transform.localScale;
        float sx = ls.x != 0 ? Mathf.Abs(ls.x) : 1f;
        float sy = ls.y != 0 ? Mathf.Abs(ls.y) : 1f;
        // Example: a boss with width 0.65 and local scale 1.3 gets local x 0.5, which is still its
        // front edge in world space.
        return new Vector3((isLeft ? width : -width) / sx, height / sy, 0);
    }

    // 버프 / 디버프 / 기지 버프가 더해진 스탯
    public float getStat(Stat s)
    {
        // Buff effects and the side's base buffs add into one ratio; debuff entries subtract their
        // eff.
        float value = stat.ContainsKey(s) ? stat[s] : 0f;
        float ratio = 0f;
        foreach (DBuff buff in buffList)
        {
            if (buff.stat == s)
            {
                ratio += isDebuff(buff.type) ? -buff.eff : buff.eff;
            }
        }
        if (unitBase != null && unitBase.baseBuffStat.ContainsKey(s))
        {
            ratio += unitBase.getBaseBuffStat(s);
        }

        // 확률은 더한다
        if (s == Stat.Crit || s == Stat.Hit || s == Stat.Dodge)
        {
            // Probabilities take the ratio as a flat addition and are not clamped: Crit 0.05 with
            // a +0.1 buff is 0.15.
            return value + ratio;
        }

        // Other stats scale: Attack 100 with a 0.2 buff and a 0.1 debuff gives 100 * 1.1 = 110. A
        // total ratio below -1 would make the value negative, so it is floored at 0.
        value *= 1 + ratio;
        return value < 0 ? 0 : value;
    }

    // 스킬 / 특성 효과 이름 -> 스탯 (AtkUp, DefDown, SpeedUp, CritUp, atk, def ...)
    public Stat getStatByString(string eff)
    {
        // Matching is by substring in a fixed order, and the first hit wins. Attack speed is
        // tested before "speed" because "AtkSpeed" also contains "speed". "AtkUp", empty or
        // unknown names all fall to Attack; "CritUp" gives Crit and "DefDown" gives Defence.
        if (string.IsNullOrEmpty(eff))
        {
            return Stat.Attack;
        }
        string e = eff.ToLower();
        if (e.Contains("atkspd") || e.Contains("atkspeed") || e.Contains("attackspeed") || e.Contains("atk_spd"))
        {
            return Stat.AttackSpeed;
        }
        if (e.Contains("speed") || e.Contains("spd") || e.Contains("move"))
        {
            return Stat.Speed;
        }
        if (e.Contains("cri"))
        {
            return Stat.Crit;
        }
        if (e.Contains("def"))
        {
            return Stat.Defence;
        }
        if (e.Contains("hp"))
        {
            return Stat.Hp;
        }
        if (e.Contains("range"))
        {
            return Stat.Range;
        }
        if (e.Contains("dodge") || e.Contains("avoid") || e.Contains("evasion"))
        {
            return Stat.Dodge;
        }
        if (e.Contains("hit") || e.Contains("acc"))
        {
            return Stat.Hit;
        }
        return Stat.Attack;
    }

    /// <summary>
    /// Only these two spellings count as a debuff; any other type string is treated as a buff.
    /// </summary>
    private static bool isDebuff(string type)
    {
        return type == "debuff" || type == "Debuff";
    }

    /// <summary>
    /// Matched case-insensitively; "ice" and "heal_dot" are aliases, and unknown names give None,
    /// which setUnitCond ignores.
    /// </summary>
    private static UnitCond getCondByString(string cond)
    {
        if (string.IsNullOrEmpty(cond))
        {
            return UnitCond.None;
        }
        switch (cond.ToLower())
        {
            case "stun": return UnitCond.Stun;
            case "freeze":
            case "ice": return UnitCond.Freeze;
            case "electric": return UnitCond.Electric;
            case "poison": return UnitCond.Poison;
            case "invincible": return UnitCond.Invincible;
            case "heal_dot":
            case "healdot": return UnitCond.HealDot;
            default: return UnitCond.None;
        }
    }

    private bool hasCond(UnitCond cond)
    {
        foreach (DUnitCond c in condList)
        {
            if (c.cond == cond)
            {
                return true;
            }
        }
        return false;
    }

    // 기절, 빙결, 감전 중에는 움직이지도 공격하지도 못한다
    private bool isStopped()
    {
        // Poison and HealDot tick but do not stop the unit; Electric both ticks and stops it.
        return hasCond(UnitCond.Stun) || hasCond(UnitCond.Freeze) || hasCond(UnitCond.Electric);
    }

    /// <summary>
    /// Range below 0.5 is raised to MELEE_RANGE.
    /// </summary>
    private float getAttackRange()
    {
        float range = getStat(Stat.Range);
        return range < MELEE_RANGE ? MELEE_RANGE : range;
    }

    /// <summary>
    /// AttackSpeed of 0 or less means the unit never reaches the attack term, which also stops
    /// barrack production.
    /// </summary>
    private float getAttackTime()
    {
        float perSecond = getStat(Stat.AttackSpeed);
        if (perSecond <= 0)
        {
            return float.MaxValue;
        }
        float term = 1f / perSecond;
        return term < MIN_ATTACK_TIME ? MIN_ATTACK_TIME : term;
    }

    // 내 앞쪽 끝과 상대 앞쪽 끝 사이 거리 (겹치면 음수)
    private float getDistance(DUnit target)
    {
        // Example: a left unit at x 0 with width 0.5 has its bound at 0.5; a right target at x 3
        // with width 0.5 has its bound at 2.5; the distance is 2.0.
        return isLeft ? target.getBound() - getBound() : getBound() - target.getBound();
    }

    // 범위 공격이 닿는가
    public bool isEffPosIn(DUnit unit)
    {
        if (unit == null || unit.isDead)
        {
            return false;
        }
        // Unlike getDistance this uses the absolute gap, so units on either side count, within
        // range plus SPLASH_RANGE (1.0).
        return Mathf.Abs(unit.getBound() - getBound()) <= getAttackRange() + SPLASH_RANGE;
    }
    #endregion

    #region update
    public void update(float time)
    {
        if (isDead || state == UnitState.Die)
        {
            return;
        }

        // OnInit traits fire on the first live frame, after the unit is in its DMBase and the
        // other units exist.
        if (!isInit)
        {
            isInit = true;
            checkTrait(DTrait.CheckType.OnInit);
        }

        // Aging runs before the type switch, so buildings also lose buffs, take dot ticks and fire
        // timed traits.
        updateBuff();
        updateCond(time);
        updateTimeTrait(time);
        // A dot tick or a timed trait above can kill the unit, so it stops here before acting.
        if (isDead)
        {
            return;
        }

        switch (unitType)
        {
            case UnitType.Castle:
            case UnitType.Wall:
            case UnitType.Totem:
                return;
            case UnitType.Barrack:
                updateBarrack(time);
                return;
            case UnitType.Trap:
                updateTrap();
                return;
        }

        // A knocked-back unit neither walks nor attacks until the push is done.
        if (knockbackDistance > 0)
        {
            updateKnockback(time);
            return;
        }

        if (isStopped())
        {
            setState(UnitState.Idle);
            return;
        }

        // Time banks up to one full term even while walking, so a unit that reaches range with a
        // full bank attacks on that same frame, but never gets two blows at once.
        float atkTerm = getAttackTime();
        atkTime += time;
        if (atkTime > atkTerm)
        {
            atkTime = atkTerm;
        }

        // Only the opponent's head unit, the front of its list, is ever targeted, and the castle
        // is reached only once no unit is in front of it.
        DUnit target = getOppo() != null ? getOppo().headUnit : null;
        if (target != null && getDistance(target) <= getAttackRange())
        {
            setState(UnitState.Attack);
            if (atkTime >= atkTerm)
            {
                atkTime = 0;
                attack(target);
            }
        }
        else
        {
            move(time, target);
        }
    }

    /// <summary>
    /// Moves toward the target by speed * time, without passing attack range or the map edge.
    /// </summary>
    private void move(float time, DUnit target)
    {
        float step = getStat(Stat.Speed) * time;
        if (target != null)
        {
            float gap = getDistance(target) - getAttackRange();
            // Example: speed 2 and a 0.1 second frame give a step of 0.2; if only 0.15 is left
            // before range, the step becomes 0.15 so the unit stops exactly at range.
            if (step > gap)
            {
                step = gap > 0 ? gap : 0;
            }
        }

        float nx = isLeft ? x + step : x - step;
        // 맵 끝에서 멈춤
        float edge = DefenceBGControl.maxCameraX - width;
        if (isLeft && nx > edge)
        {
            nx = Mathf.Max(edge, x);
        }
        else if (!isLeft && nx < -edge)
        {
            nx = Mathf.Min(-edge, x);
        }

        // A zero step (already in range or at the edge) plays idle instead of move.
        if (nx == x)
        {
            setState(UnitState.Idle);
            return;
        }
        setX(nx);
        setState(UnitState.Move);
    }

    private void setX(float nx)
    {
        Vector3 pos = spineObject.transform.position;
        pos.x = nx;
        spineObject.transform.position = pos;
    }

    private void attack(DUnit target)
    {
        if (sa != null && sa.state != null)
        {
            // The attack animation plays once, and idle is queued to follow it on the same track.
            sa.state.SetAnimation(1, "attack", false);
            sa.state.AddAnimation(1, "idle", true, 0);
        }

        // Ranged blows only spawn a DShot in the attacker's base here; damage, and any EndAtk
        // handling, happen when the shot lands.
        if (unitClass == UnitClass.Bow || unitClass == UnitClass.Magic)
        {
            // 화살, 마법은 날아가서 맞는다 (DShot.update -> attackBy)
            getBase().shotList.AddLast(new DShot(this));
        }
        else
        {
            // Melee damage is applied at once, then the attacker runs its own EndAtk traits on the
            // result.
            DAtkResult atkInfo = target.attackBy(this, null);
            if (unitClass == UnitClass.Car)
            {
                new DSkillEff(getBase(), 0).playAttackParticle(target.spineObject.transform.position);
            }
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "attack1");
            shotAttackResult(atkInfo);
        }
    }

    // 병영: 공격 속도마다 summon_unit 생산
    private void updateBarrack(float time)
    {
        prodTime += time;
        // The attack interval doubles as the production interval. The timer resets even when the
        // object cap blocks production, so the next try waits a full interval.
        if (prodTime < getAttackTime())
        {
            return;
        }
        prodTime = 0;
        if (model.summon_unit > 0 && !DefenceMain.isMaxObjectNum())
        {
            DefenceMain.produceUnit(this, model.summon_unit, level);
        }
    }

    // 함정: 적이 사거리에 들어오면 주변 적을 모두 공격하고 사라진다
    private void updateTrap()
    {
        DMBase oppo = getOppo();
        if (oppo == null)
        {
            return;
        }
        DUnit target = oppo.headUnit;
        // The trap fires only for a non-building head inside its plain attack range, but the blast
        // then reaches units up to range plus SPLASH_RANGE.
        if (target == null || target.isBuildingType() || getDistance(target) > getAttackRange())
        {
            return;
        }

        if (sa != null && sa.state != null)
        {
            sa.state.SetAnimation(1, "attack", false);
        }
        DUnit u = target;
        while (u != null)
        {
            // The next link is read before the hit, so the walk can go on even if the hit kills u.
            DUnit next = u.nextUnit;
            if (!u.isBuildingType() && getDistance(u) <= getAttackRange() + SPLASH_RANGE)
            {
                shotAttackResult(u.attackBy(this, null));
            }
            u = next;
        }

        // The trap records itself as its own killer, so death handling sees a valid result naming
        // the trap.
        DAtkResult selfInfo = new DAtkResult();
        selfInfo.atkUnit = this;
        selfInfo.targetUnit = this;
        selfInfo.isValid = true;
        selfInfo.isTargetDeath = true;
        lastAtkInfo = selfInfo;
        hp = 0;
        checkDeath();
    }

    private void updateKnockback(float time)
    {
        // Example: distance 1 over 0.5 seconds gives speed 2; with 0.1 second frames the unit
        // moves 0.2 a frame and stops after five frames.
        float step = knockbackSpeed * time;
        if (step > knockbackDistance)
        {
            step = knockbackDistance;
        }
        knockbackDistance -= step;

        float nx = isLeft ? x - step : x + step;
        // 자기 출격 지점 뒤로는 밀리지 않는다
        float limit = getBase().genPoint;
        if (isLeft && nx < limit)
        {
            nx = Mathf.Min(limit, x);
            knockbackDistance = 0;
        }
        else if (!isLeft && nx > limit)
        {
            nx = Mathf.Max(limit, x);
            knockbackDistance = 0;
        }
        setX(nx);

        if (knockbackDistance <= 0)
        {
            knockbackDistance = 0;
            setState(UnitState.Idle);
        }
    }

    private void updateBuff()
    {
        // Walks backwards so RemoveAt does not skip the next entry.
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].isBuffEnd())
            {
                buffList.RemoveAt(i);
            }
        }
    }

    private void updateCond(float time)
    {
        for (int i = condList.Count - 1; i >= 0; i--)
        {
            if (condList[i].isCondEnd())
            {
                UnitCond ended = condList[i].cond;
                condList.RemoveAt(i);
                // The effect is removed only when no other entry of the same kind remains, because
                // conditions can stack.
                if (!hasCond(ended))
                {
                    hideCondEffect(ended);
                }
            }
        }

        if (condList.Count == 0)
        {
            // With no conditions the timer resets, so a newly added poison waits a full second
            // before its first tick.
            dotTime = 0;
            return;
        }

        dotTime += time;
        if (dotTime < DOT_TERM)
        {
            return;
        }
        // Subtracting keeps the leftover time, so tick spacing does not drift with frame length.
        dotTime -= DOT_TERM;

        float dmg = 0;
        float heal = 0;
        // All active entries tick together: poison 10 and electric 5 deal 15 in one ignore-defence
        // hit. Heal is applied before damage.
        foreach (DUnitCond c in condList)
        {
            if (c.cond == UnitCond.Poison || c.cond == UnitCond.Electric)
            {
                dmg += c.effNum;
            }
            else if (c.cond == UnitCond.HealDot)
            {
                heal += c.effNum;
            }
        }
        if (heal > 0)
        {
            healBySkill(heal);
        }
        if (dmg > 0)
        {
            attackBySkill(dmg);
        }
    }

    // TimeCheck / OnAlive 특성: 각자의 간격(특성 지속시간, 없으면 1초)마다 확인
    private void updateTimeTrait(float time)
    {
        // The loop stops as soon as a trait's effect kills the unit.
        for (int i = 0; i < traitList.Count && !isDead; i++)
        {
            DTrait trait = traitList[i];
            if (trait.checkType != DTrait.CheckType.TimeCheck && trait.checkType != DTrait.CheckType.OnAlive)
            {
                continue;
            }
            trait.remainTime -= time;
            if (trait.remainTime > 0)
            {
                continue;
            }
            // The timer resets before the limit check, so a trait at its max_apply or max_nest
            // keeps cycling without firing.
            trait.remainTime = trait.getTrait().duration > 0 ? trait.getTrait().duration : TRAIT_TERM;
            if (canApplyTrait(trait))
            {
                trait.checkTraitCond(this, null);
            }
        }
    }
    #endregion

    #region state
    public void setState(UnitState newState)
    {
        // update calls setState every frame, so repeating the current state is ignored to avoid
        // restarting its animation.
        if (state == UnitState.Die || state == newState)
        {
            return;
        }
        state = newState;

        bool hasAnim = sa != null && sa.state != null;
        switch (newState)
        {
            case UnitState.Idle:
                if (hasAnim) sa.state.SetAnimation(1, "idle", true);
                break;
            case UnitState.Move:
                if (hasAnim) sa.state.SetAnimation(1, "move", true);
                break;
            case UnitState.Knockback:
                if (hasAnim) sa.state.SetAnimation(1, "hit", false);
                break;
            case UnitState.Die:
                // Marking dead here makes every update, damage and heal path return at once.
                isDead = true;
                if (hasAnim) sa.state.SetAnimation(1, "die", false);
                // 함정은 DMBase.kill 에서 바로 돌아오므로 여기서 치운다
                if (unitType == UnitType.Trap)
                {
                    DefenceMain.kill(this);
                }
                break;
        }
    }

    // 체력이 0 이하면 사망 처리 (OnDie 특성이 되살릴 수 있음)
    private void checkDeath()
    {
        if (isDead || hp > 0)
        {
            return;
        }
        // checkDie can decline the death, and the unit then stays alive at 0 hp or whatever hp it
        // is given.
        if (!getBase().checkDie(this))
        {
            return;
        }
        isDead = true;
        getBase().kill(this);
        if (unitType == UnitType.Castle)
        {
            // The castle's state is set directly, not through setState, so no die animation plays.
            state = UnitState.Die;
        }
    }

    /// <summary>
    /// Takes the unit out of unitGroup and destroys the spine object; the hp bar, the condition
    /// anchor and auras are its children, so they go with it.
    /// </summary>
    public void destroyUnit()
    {
        if (DefenceScriptControl.unitGroup != null)
        {
            DefenceScriptControl.unitGroup.Remove(this);
        }
        buffList.Clear();
        condList.Clear();
        condEffObj.Clear();
        sa = null;
        hpBar = null;
        if (spineObject != null)
        {
            GameObject.Destroy(spineObject);
        }
    }
    #endregion

    #region attack / damage
    // 일반 공격 (근접은 바로, 원거리는 DShot 이 맞았을 때)
    public DAtkResult attackBy(DUnit atkUnit, DShot shot)
    {
        DAtkResult atkInfo = new DAtkResult();
        atkInfo.atkUnit = atkUnit;
        atkInfo.targetUnit = this;
        // Attacks on a dead or 0-hp unit, or with no attacker, return an invalid result, which
        // shotAttackResult skips.
        if (isDead || hp <= 0 || atkUnit == null)
        {
            atkInfo.isValid = false;
            return atkInfo;
        }
        atkInfo.isValid = true;

        atkInfo.atk = atkUnit.getStat(Stat.Attack);
        atkInfo.def = getStat(Stat.Defence);
        // Hit chance is the attacker's Hit minus the target's Dodge: 1.0 - 0.2 means 80%. Crit is
        // rolled only on a hit.
        atkInfo.hitProb = atkUnit.getStat(Stat.Hit) - getStat(Stat.Dodge);
        atkInfo.criProb = atkUnit.getStat(Stat.Crit);
        atkInfo.criPower = atkUnit.criPower;
        atkInfo.beforeHpRatio = hp / maxHp;

        atkUnit.atkCount++;
        hitCount++;

        atkInfo.isHit = atkInfo.hitProb >= 1f || UnityEngine.Random.Range(0f, 1f) < atkInfo.hitProb;
        atkInfo.isCrit = atkInfo.isHit && UnityEngine.Random.Range(0f, 1f) < atkInfo.criProb;

        // OnAtk and OnHit traits run after the rolls but before the miss check and calcDamage, so
        // they also fire for misses.
        atkUnit.checkTrait(DTrait.CheckType.OnAtk, atkInfo);
        checkTrait(DTrait.CheckType.OnHit, atkInfo);

        if (!atkInfo.isHit)
        {
            atkInfo.afterHpRatio = atkInfo.beforeHpRatio;
            showText(DTextObject.TextType.MISS);
            return atkInfo;
        }

        atkInfo.calcDamage();
        // Invincibility zeroes the already computed damage, so the hit still counts and still
        // shows a 0.
        if (hasCond(UnitCond.Invincible))
        {
            atkInfo.finalDamage = 0;
        }

        // A dead unit still shows the number and hit effect below, after checkDeath has run.
        changeHp(-atkInfo.finalDamage);
        atkInfo.afterHpRatio = hp / maxHp;
        atkInfo.isTargetDeath = hp <= 0;
        lastAtkInfo = atkInfo;

        checkDeath();

        showNumber(atkInfo.finalDamage, atkInfo.isCrit ? NumObject.NumType.CriDmg : NumObject.NumType.Dmg);
        showHitEffect(atkUnit);
        DefenceMain.hitEffect(this, atkInfo.isCrit);

        return atkInfo;
    }

    // 공격한 쪽에서 결과 처리
    public void shotAttackResult(DAtkResult atkInfo)
    {
        // EndAtk traits run only for valid results and only while the attacker is alive.
        if (atkInfo == null || !atkInfo.isValid || isDead)
        {
            return;
        }
        checkTrait(DTrait.CheckType.EndAtk, atkInfo);
    }

    // 스킬, 지속 피해 (방어 무시)
    public void attackBySkill(float dmg, DUnit atkUnit = null)
    {
        if (isDead || hp <= 0)
        {
            return;
        }
        takeDirectDamage(dmg, atkUnit, NumObject.NumType.SkillDmg);
    }

    // 범위 피해 (특성 SplashDmg): 맞은 피해의 ratio 만큼
    public void attackBySplash(DUnit atkUnit, DAtkResult atkInfo, float ratio)
    {
        if (isDead || hp <= 0 || atkInfo == null)
        {
            return;
        }
        // Example: a blow of 80 with ratio 0.5 deals 40 to this unit.
        takeDirectDamage(atkInfo.finalDamage * ratio, atkUnit, NumObject.NumType.Dmg);
    }

    // 방어를 거치지 않는 피해: 결과를 남기고 죽음을 확인한다
    private void takeDirectDamage(float dmg, DUnit atkUnit, NumObject.NumType numType)
    {
        // Negative damage is raised to 0 so this path can never heal; invincibility also zeroes
        // it.
        if (hasCond(UnitCond.Invincible) || dmg < 0)
        {
            dmg = 0;
        }

        DAtkResult atkInfo = new DAtkResult();
        atkInfo.atkUnit = atkUnit;
        atkInfo.targetUnit = this;
        atkInfo.isValid = true;
        atkInfo.isHit = true;
        atkInfo.atk = dmg;
        atkInfo.finalDamage = dmg;
        atkInfo.beforeHpRatio = hp / maxHp;

        changeHp(-dmg);
        atkInfo.afterHpRatio = hp / maxHp;
        atkInfo.isTargetDeath = hp <= 0;
        // Keeping this result lets OnDie traits see the skill or splash that caused the death.
        lastAtkInfo = atkInfo;

        checkDeath();

        showNumber(dmg, numType);
        DefenceMain.hitEffect(this, false);
    }

    // hp 를 0 ~ maxHp 안에서 바꾸고, PVP 의 진영 체력과 체력바에 반영한다
    private void changeHp(float delta)
    {
        float before = hp;
        hp = Mathf.Clamp(hp + delta, 0, maxHp);
        // Only the change that really happened is passed on: hp 30 hit for 50 gives -30, so
        // overkill does not drain the PVP side pool further.
        float applied = hp - before;

        // In PVP each side's pool tracks the sum of its fighting units' hp changes; buildings are
        // left out.
        if ((InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.SUPERPVP) && !isBuildingType())
        {
            getBase().pvpHp = Mathf.Clamp(getBase().pvpHp + applied, 0, getBase().pvpMaxHp);
            updatePvpHpBar();
        }
        if (unitType == UnitType.Castle)
        {
            updateCastleHpBar();
        }
        updateHpBar();
    }

    public void healBySkill(float val)
    {
        // Zero or negative heals and heals on the dead are ignored. The heal is clamped at maxHp,
        // but the full val is still shown.
        if (isDead || hp <= 0 || val <= 0)
        {
            return;
        }
        changeHp(val);

        showNumber(val, NumObject.NumType.Heal);
        // OnHeal runs after every accepted heal, including dot heals from updateCond.
        checkTrait(DTrait.CheckType.OnHeal);
    }

    // 넉백: distance 만큼 duration 동안 뒤로 밀림
    public void checkKnockback(float distance, float duration, knockbackType type = knockbackType.Always)
    {
        if (isDead || isBuildingType() || distance <= 0)
        {
            return;
        }
        // Trait knockbacks do not move bosses or Car units; Always knockbacks move every
        // non-building unit.
        if (type == knockbackType.Trait && (isBoss || unitClass == UnitClass.Car))
        {
            return;
        }
        if (duration < KNOCKBACK_MIN_TIME)
        {
            duration = KNOCKBACK_MIN_TIME;
        }
        // A new knockback replaces any push still in progress, rather than adding to it.
        knockbackDistance = distance;
        knockbackSpeed = distance / duration;
        // The attack bank is emptied, so after the push the unit waits a full term before its next
        // blow.
        atkTime = 0;
        setState(UnitState.Knockback);
    }
    #endregion

    #region trait / buff / cond
    public void checkTrait(DTrait.CheckType type, DAtkResult atkInfo = null)
    {
        // The per-type guard stops loops such as buff -> OnBuff -> buff, while different types can
        // still nest (for example OnHit inside OnAtk).
        if (traitList.Count == 0 || checkingTrait.Contains(type))
        {
            return; // 특성 효과가 같은 확인을 다시 부르는 경우 (버프 -> OnBuff -> 버프 ...)
        }
        if (atkInfo == null && type == DTrait.CheckType.OnDie)
        {
            atkInfo = lastAtkInfo;
        }

        checkingTrait.Add(type);
        // Indexed loop: a trait effect may change this unit's state during the pass.
        for (int i = 0; i < traitList.Count; i++)
        {
            DTrait trait = traitList[i];
            if (trait.checkType == type && canApplyTrait(trait))
            {
                trait.checkTraitCond(this, atkInfo);
            }
        }
        checkingTrait.Remove(type);
    }

    // 발동 횟수(max_apply), 중첩(max_nest) 제한
    private bool canApplyTrait(DTrait trait)
    {
        if (!trait.isActive)
        {
            return false;
        }
        TraitModel tm = trait.getTrait();
        // A max_apply or max_nest of 0 means no limit.
        if (tm.max_apply > 0 && trait.curApply >= tm.max_apply)
        {
            return false;
        }
        if (tm.max_nest > 0 && trait.curNest >= tm.max_nest)
        {
            return false;
        }
        return true;
    }

    // 버프 / 디버프 (type: buff, debuff, Buff, Debuff), num 은 비율
    public void setSkillStat(string type, string eff, float duration, float num, DTrait trait = null)
    {
        if (isDead)
        {
            return;
        }
        Stat s = getStatByString(eff);
        if (s == Stat.Hp)
        {
            // 체력은 즉시 적용
            float diff = maxHp * num * (isDebuff(type) ? -1 : 1);
            maxHp += diff;
            if (maxHp < 1)
            {
                maxHp = 1;
            }
            hp = Mathf.Clamp(hp + diff, 1, maxHp);
            updateHpBar();
        }
        else
        {
            // Other stats get a timed ratio entry, which getStat adds in until updateBuff removes
            // it.
            buffList.Add(new DBuff(type, s, duration, num, trait));
        }
        // OnBuff or OnDebuff fires for every accepted change, the instant hp change included.
        checkTrait(isDebuff(type) ? DTrait.CheckType.OnDebuff : DTrait.CheckType.OnBuff);
    }

    public void setUnitCond(string condName, float duration, float eff, DTrait trait = null)
    {
        UnitCond cond = getCondByString(condName);
        if (cond == UnitCond.None || isDead)
        {
            return;
        }
        // 건물은 기절하지 않는다, 무적이면 해로운 상태이상을 받지 않는다
        bool harmful = cond != UnitCond.Invincible && cond != UnitCond.HealDot;
        if (harmful && (isBuildingType() || hasCond(UnitCond.Invincible)))
        {
            return;
        }

        // Conditions stack as separate entries with their own durations; only the visual effect is
        // shared per kind.
        condList.Add(new DUnitCond(cond, duration, eff, trait));
        if (cond == UnitCond.Stun || cond == UnitCond.Freeze || cond == UnitCond.Electric)
        {
            // Stopping conditions empty the attack bank, so the unit cannot swing on the frame the
            // stun ends.
            atkTime = 0;
            setState(UnitState.Idle);
        }

        showCondEffect(cond);
        // Only stopping conditions and invincibility show a floating label; poison and heal dot
        // show just the effect.
        if (cond == UnitCond.Stun || cond == UnitCond.Freeze || cond == UnitCond.Electric || cond == UnitCond.Invincible)
        {
            GameObject obj = makeTextObject();
            if (obj != null)
            {
                obj.GetComponent<DTextObject>().initCondText(cond);
            }
        }
    }
    #endregion

    #region view
    public void updateHpBar()
    {
        if (hpBar != null)
        {
            hpBar.updateHpBar();
        }
    }

    private void updateCastleHpBar()
    {
        // Each side's castle and PVP hp are drawn on that side's top bar; a missing bar is
        // skipped.
        GameObject bar = isLeft ? DefenceUI.playerBar : DefenceUI.enemyBar;
        if (bar != null)
        {
            bar.GetComponent<DefencePlayerHpBar>().updateHp(this);
        }
    }

    private void updatePvpHpBar()
    {
        GameObject bar = isLeft ? DefenceUI.playerBar : DefenceUI.enemyBar;
        if (bar != null)
        {
            bar.GetComponent<DefencePlayerHpBar>().updatePvpHp(getBase());
        }
    }

    public void setTraitTextObject(DTrait trait)
    {
        GameObject obj = makeTextObject();
        if (obj != null)
        {
            obj.GetComponent<DTextObject>().initTraitText(trait);
        }
    }

    private void showText(DTextObject.TextType type)
    {
        GameObject obj = makeTextObject();
        if (obj != null)
        {
            obj.GetComponent<DTextObject>().Init(type);
        }
    }

    /// <summary>
    /// Floating texts go in the unit layer, not under the unit, so they stay in place if the unit
    /// moves or is destroyed; z -0.5 draws them in front.
    /// </summary>
    private GameObject makeTextObject()
    {
        GameObject prefab = Resources.Load<GameObject>("Defence/TextObject");
        if (prefab == null || spineObject == null)
        {
            return null;
        }
        GameObject obj = GameObject.Instantiate<GameObject>(prefab);
        obj.transform.SetParent(DefenceObject.unitLayer.transform);
        obj.transform.position = spineObject.transform.position + new Vector3(0, height + 0.5f, -0.5f);
        return obj;
    }

    private void showNumber(float num, NumObject.NumType type)
    {
        GameObject prefab = Resources.Load<GameObject>("Defence/NumObject");
        if (prefab == null || spineObject == null)
        {
            return;
        }
        GameObject obj = GameObject.Instantiate<GameObject>(prefab);
        obj.transform.SetParent(DefenceObject.unitLayer.transform);
        // The small random x offset keeps numbers from quick hits from stacking exactly; the value
        // is truncated, so 12.7 shows as 12.
        obj.transform.position = spineObject.transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), height, -0.5f);
        obj.GetComponent<NumObject>().Init((int)num, type);
    }

    // 타격 이펙트 (DefenceMain.DEFENCE_EFFECT 에서 미리 로드)
    private void showHitEffect(DUnit atkUnit)
    {
        string effName;
        // Suffix from the attacker: bosses use "boss", grade 5 "5", grade 4 "4", and grades 1 to 3
        // "1".
        string suffix = atkUnit.isBoss ? "boss" : (atkUnit.grade >= 5 ? "5" : (atkUnit.grade == 4 ? "4" : "1"));
        if (atkUnit.unitClass == UnitClass.Bow)
        {
            effName = "bow_hit";
        }
        else if (atkUnit.unitClass == UnitClass.Magic)
        {
            effName = (atkUnit.model.action_type == "magic_electric" || atkUnit.model.action_type == "magic_ice")
                ? atkUnit.model.action_type + "_hit" : "magic_normal_hit";
        }
        else if (atkUnit.unitClass == UnitClass.Spear || atkUnit.unitClass == UnitClass.Horse)
        {
            // Spear and Horse share the pierce effect; every other class gets a slash, picked at
            // random between the down and up versions.
            effName = "pierce_" + suffix;
        }
        else
        {
            effName = (UnityEngine.Random.Range(0, 2) == 0 ? "slash_down_" : "slash_up_") + suffix;
        }

        GameObject prefab = Resources.Load<GameObject>("Defence/Effect/Action/" + effName);
        if (prefab == null || spineObject == null)
        {
            return;
        }
        GameObject eff = GameObject.Instantiate<GameObject>(prefab);
        eff.transform.SetParent(DefenceObject.unitLayer.transform);
        eff.transform.position = spineObject.transform.position + new Vector3(0, height / 2, -0.01f);
        // Effects from right-side attackers are turned to face the other way.
        if (!atkUnit.isLeft)
        {
            eff.transform.localRotation = new Quaternion(0, 180, 0, 0);
        }
        // The effect is destroyed after one second whatever its length.
        GameObject.Destroy(eff, 1.0f);
    }

    private void showCondEffect(UnitCond cond)
    {
        if (condEffObj.ContainsKey(cond) || condEffTransform == null)
        {
            return;
        }
        // The prefab is found by the lowercased condition name, for example "stun" or "healdot";
        // kinds without a prefab show nothing.
        GameObject prefab = Resources.Load<GameObject>("Defence/Effect/Skill/" + cond.ToString().ToLower());
        if (prefab == null)
        {
            return;
        }
        GameObject eff = GameObject.Instantiate<GameObject>(prefab);
        eff.transform.SetParent(condEffTransform);
        eff.transform.localPosition = Vector3.zero;
        condEffObj[cond] = eff;
    }

    private void hideCondEffect(UnitCond cond)
    {
        if (!condEffObj.ContainsKey(cond))
        {
            return;
        }
        GameObject.Destroy(condEffObj[cond]);
        condEffObj.Remove(cond);
    }
    #endregion
}
