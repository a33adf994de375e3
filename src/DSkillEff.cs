// skill 발동시 시각효과와 경우에 따른 데미지 계산. DMBase 등을 파라메터로 얻으므로 범용적. 

using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;


/// <summary>
/// Turns a skill card's data into on-screen effects and game-state changes for one side of a
/// two-base battle, and also spawns one-off visuals such as castle arrows, ghosts, hit sparks and
/// buff particles. A constructor records the using base and its opponent, the skill and the card
/// level, and resolves targetBase from the skill's target string. playSkill then dispatches each
/// type slot to particles, summons, buffs, heals or unit conditions. Attack skills place a particle
/// through setPosition, which stores the chosen point in skillPos, and hand doSkillEffect to the
/// particle component, so damage is applied later, measured from that point. Spine-based objects
/// listen to animation events and, on the "end" event, unsubscribe and destroy themselves.
/// </summary>
public class DSkillEff {

    // GameObject영역
    GameObject skillObject;
    /// <summary>
    /// Spine animation of the arrow or ghost object spawned last; the end-event handlers
    /// unsubscribe through it, so it must still refer to that same object when its end event fires.
    /// </summary>
    public SkeletonAnimation sa;

    // 이하 스킬발동필요정보
    private SkillModel skill;
    /// <summary>
    /// Source of level, and passed on to every summoned DUnit as the card it came from.
    /// </summary>
    private DefenceCard card;
    /// <summary>
    /// Card level captured at construction; every getEffectNum, getEffectNum2 and getDuration call
    /// in this class uses it.
    /// </summary>
    private int level;
    private DMBase ally;
    private DMBase oppo;
    /// <summary>
    /// Base whose unit chain buffs, heals, conditions and ranged attacks walk: oppo for the Oppo*
    /// target strings, otherwise ally.
    /// </summary>
    private DMBase targetBase;
    /// <summary>
    /// Optional single target. When set, setPosition centres on its spine object and
    /// doSkillEffect's last branch damages only this unit.
    /// </summary>
    private DUnit targetUnit;
    /// <summary>
    /// Written by the two delay methods just before their coroutine starts; only this object is
    /// handed to the coroutine, so the delay travels in this field.
    /// </summary>
    public float delayTime;
    /// <summary>
    /// Counter-like value from the effect constructors. The blizzard branch of doSkillEffect and
    /// castleAttackEvent compare it with a fixed value, so only the matching call deals damage.
    /// </summary>
    public int effectNum;
    /// <summary>
    /// Either the point given to the placed constructor or the last result of setPosition;
    /// doSkillEffect measures knockback and area ranges from its x.
    /// </summary>
    private Vector3 skillPos;
    /// <summary>
    /// True only from the Vector3 constructor; it makes setPosition keep skillPos.x and randomize
    /// only height and depth.
    /// </summary>
    bool isPlaced;
    /// <summary>
    /// Vertical band for spawned objects. Depth is z = -(maxY - y) / (maxY - minY): y 3.5 gives 0,
    /// y 2.75 gives -0.5 and y 2 gives -1, so lower objects get more negative z.
    /// </summary>
    float maxY = 3.5f;
    float minY = 2f;

    // for delegate에서 쓰기위한 자료형 선언
    private static Action aax;
    private static Action aay;

    // 생성자. 
    public DSkillEff(DMBase useBase, SkillModel skill, DefenceCard card, DUnit target = null)
    {
        targetUnit = target;
        ally = useBase;
        oppo = useBase.oppo;
        this.skill = skill;
        this.card = card;
        level = card.level;

        // Only these five Oppo* strings select the opponent; any other target string, including
        // the Ally* ones, resolves to the using base.
        if( skill.target == "OppoHead" || skill.target == "OppoMid" || skill.target == "OppoTail" ||
            skill.target == "OppoBase" || skill.target == "OppoUnit" )
            targetBase = oppo;
        else
            targetBase = ally;
    }

    /// <summary>
    /// Variant for skills dropped at a chosen point: pos becomes skillPos and isPlaced is set, so
    /// setPosition randomizes only y and z around it.
    /// </summary>
    public DSkillEff(DMBase useBase, SkillModel skill, DefenceCard card, Vector3 pos)
    {
        skillPos = pos;
        isPlaced = true;
        ally = useBase;
        oppo = useBase.oppo;
        this.skill = skill;
        this.card = card;
        level = card.level;

        if (skill.target == "OppoHead" || skill.target == "OppoMid" || skill.target == "OppoTail" ||
            skill.target == "OppoBase" || skill.target == "OppoUnit")
            targetBase = oppo;
        else
            targetBase = ally;
    }

    // 기타 이펙트 발동용 생성자
    public DSkillEff(DMBase useBase, int num)
    {
        // Only effectNum, ally and oppo are set here. skill, card and targetBase stay null, so
        // this form suits helpers that read none of them, such as the castle arrow and ghost
        // spawns.
        effectNum = num;
        ally = useBase;
        oppo = useBase.oppo;
    }

    /// <summary>
    /// Same skill data and target resolution as the first constructor, plus an effectNum, but with
    /// no target unit or placed position.
    /// </summary>
    public DSkillEff(DMBase useBase, SkillModel skill, DefenceCard card, int num)
    {
        ally = useBase;
        oppo = useBase.oppo;
        this.skill = skill;
        this.card = card;
        level = card.level;

        effectNum = num;
        ally = useBase;
        oppo = useBase.oppo;

        if (skill.target == "OppoHead" || skill.target == "OppoMid" || skill.target == "OppoTail" ||
            skill.target == "OppoBase" || skill.target == "OppoUnit")
            targetBase = oppo;
        else
            targetBase = ally;
    }


    // 프레임 단위로 스킬 발동.
    public void playSkillWithDelay(float delay = 0.0f)
    {
        delayTime = delay;
        // The coroutine is started by name on DefenceMain.mb with this object as its argument.
        DefenceMain.mb.StartCoroutine("delaySkillTime", this);
    }

    public void playCastleAttackWithDelay(float delay = 0.0f)
    {
        delayTime = delay;
        DefenceMain.mb.StartCoroutine("delayCastleAttack", this);
    }

    // 소환함수 통합하기용. delay를 피해서 넣어줘.
    public void doSummonKnockback(float posX, float distance = 3.0f)
    {
        // Walks the opposing chain from headUnit, following nextUnit links, while the current unit
        // has a next link.
        for (DUnit u = oppo.headUnit; u.nextUnit != null; u = u.nextUnit)
        {
            // 너무 가까운 경우에는 영향받지 않음
            if (ally.isLeft)
            {
                // Left side example: with posX 4, non-building enemies whose bound is below 7 are
                // pushed with force 6 and the given distance. The fixed 3 widens the reach; the
                // distance parameter does not affect it.
                if (posX + 3 > u.getBound() && !u.isBuildingType())
                    u.checkKnockback(6.0f, distance, DUnit.knockbackType.Always);
            }
            else
            {
                // Mirror of the left-side test for a right-side user: with posX 10, enemies whose
                // bound is above 7 are pushed.
                if (posX - 3 < u.getBound() && !u.isBuildingType())
                    u.checkKnockback(6.0f, distance, DUnit.knockbackType.Always);
            }
        }

    }

    public void playSkill()
    {
        // Slot 1 always runs; slot 2 runs only when the skill defines a non-empty second type.
        playSkill(1);

        if (skill.type2.Length > 0)
            playSkill(2);

    }

    public void playSkill(int typeNum)
    {
        // Picks type, effect name and strength from slot 1 or 2. Both slots share skill.image, and
        // any other typeNum does nothing.
        string type, effName, img;
        float num;
        if (typeNum == 1)
        {
            type = skill.type;
            effName = skill.effect;
            img = skill.image;
            num = skill.getEffectNum(level);
        }
        else if (typeNum == 2)
        {
            type = skill.type2;
            effName = skill.effect2;
            img = skill.image;
            num = skill.getEffectNum2(level);
        }
        else
            return;

        // attack or healing
        if (type == "attack" || type == "attackAll")
        {
            // Attack types only spawn the particle here; the damage itself comes from
            // doSkillEffect through the particle component.
            playSkillParticle();
        }
        // 유닛 소환
        else if (type == "summon")
        {
            // The summoned unit's model comes from skill.summon_unit, while the kind of summon is
            // chosen by skill.effect.
            ArmyModel m = CardData.getArmyModel(skill.summon_unit);
            if (skill.effect == "SummonBarrack")
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "drop");
                // Traits are checked for the summoned-object event before the barrack is built;
                // barracks, totems, walls and traps do this, plain SummonUnit does not.
                ally.checkAllTrait(DTrait.CheckType.SummonObj, null);
                GameObject obj = DefenceObject.makeObject(ally, m.image);
                // setPosition also writes skillPos, and the new unit is added to the ally chain
                // before enemies near its bound are knocked back.
                obj.transform.position = setPosition();
                DUnit u = new DUnit(m, obj, ally, card, DUnit.UnitType.Barrack);

                ally.addUnit(u);

                // Knockback starts from the new structure's own bound with the default distance 3.
                doSummonKnockback(u.getBound());
            }
            else if (skill.effect == "SummonTotem")
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "drop2");
                ally.checkAllTrait(DTrait.CheckType.SummonObj, null);
                GameObject obj = DefenceObject.makeObject(ally, m.image);
                obj.transform.position = setPosition();

                // The init effect name is derived from the model image, e.g. image "totem" would
                // load "totem_init"; if that prefab is missing, playEffectInstant silently skips
                // it.
                playEffectInstant(obj.transform.position, m.image + "_init");
                DUnit u = new DUnit(m, obj, ally, card, DUnit.UnitType.Totem);

                ally.addUnit(u);
                doSummonKnockback(u.getBound());
            }
            else if (skill.effect == "SummonWall")
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "drop2");
                ally.checkAllTrait(DTrait.CheckType.SummonObj, null);
                GameObject obj = DefenceObject.makeObject(ally, m.image);
                obj.transform.position = setPosition();
                Vector3 pos = obj.transform.position;

                playEffectInstant(pos, m.image + "_init");
                DUnit u = new DUnit(m, obj, ally, card, DUnit.UnitType.Wall);

                ally.addUnit(u);
                doSummonKnockback(u.getBound());

            }
            else if (skill.effect == "SummonUnit") {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "summon");
                // Regular units are created through DefenceObject.make rather than makeObject, and
                // get no init effect, trait check or knockback.
                GameObject obj = DefenceObject.make(ally, m.image, false);
                obj.transform.position = setPosition();
                DUnit u = new DUnit(m, obj, ally, card, DUnit.UnitType.ProdUnit);

                ally.addUnit(u);
            }
            else if (skill.effect == "SummonTrap") {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "drop2");
                ally.checkAllTrait(DTrait.CheckType.SummonObj, null);
                GameObject obj = DefenceObject.make(ally, m.image, false);
                obj.transform.position = setPosition();

                // Traps use one shared "trap_init" effect instead of an image-based name.
                playEffectInstant(obj.transform.position, "trap_init");
                DUnit u = new DUnit(m, obj, ally, card, DUnit.UnitType.Trap);

                ally.addUnit(u);
                doSummonKnockback(u.getBound());
            }
        }
        else if (type == "buff" || type == "debuff")
        {
            // The type string itself ("buff" or "debuff") is used as the sound name.
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, type);
            if (skill.target_sub == "all")
            {
                // Buildings are skipped, so only units receive the stat change.
                for (DUnit u = targetBase.headUnit; u.nextUnit != null; u = u.nextUnit)
                {
                    if (u.isBuildingType()) continue;
                    // The stat is keyed by strings: type, the slot's effect name, the duration at
                    // this level and the slot's strength.
                    u.setSkillStat(type, effName, skill.getDuration(level), num);   // enum이 어려워서 string으로 씀. 쳇.
                    // The visual is played only for slot 1, so a skill with two slots shows one
                    // effect per unit.
                    if(typeNum == 1)
                        playBuffEffect(u, img, true);

                }

            }
            else
            {
                // 각 유닛별 타입
                DUnit.UnitClass type_class = DUnit.UnitClass.Sword;

                // Maps the target_sub string to a unit class; any unlisted value returns before
                // any unit is touched.
                if (skill.target_sub == "unit_bow")
                    type_class = DUnit.UnitClass.Bow;
                else if (skill.target_sub == "unit_shield")
                    type_class = DUnit.UnitClass.Shield;
                else if (skill.target_sub == "unit_magic")
                    type_class = DUnit.UnitClass.Magic;
                else if (skill.target_sub == "unit_horse")
                    type_class = DUnit.UnitClass.Horse;
                else if (skill.target_sub == "unit_sword")
                    type_class = DUnit.UnitClass.Sword;
                else if (skill.target_sub == "unit_car")
                    type_class = DUnit.UnitClass.Car;
                else return;

                // Applies the stat only to non-building units of the chosen class, using the same
                // slot rules as the "all" branch.
                for (DUnit u = targetBase.headUnit; u.nextUnit != null; u = u.nextUnit)
                {
                    if (u.isBuildingType()) continue;
                    if (u.unitClass == type_class)
                    {
                        u.setSkillStat(type, effName, skill.getDuration(level), num);
                        if (typeNum == 1)
                            playBuffEffect(u, img, true);
                    }
                }
            }

        }
        else if (type == "heal")
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "heal");
            if (skill.target_sub == "all")
            {
                // This loop runs until the link is null, so every unit in the chain is considered,
                // buildings excluded.
                for (DUnit u = targetBase.headUnit; u != null; u = u.nextUnit)
                {
                    if (u.isBuildingType()) continue;
                    u.healBySkill(num);
                    if (typeNum == 1)
                        playBuffEffect(u, img, true);
                }
            }
            else if(skill.target_sub == "minHpOrder")
            {
                // Heals the target_num units with the lowest hp ratio instead of the whole army.
                int target_num = skill.target_num;
                // When there are fewer army units than target_num, every non-building unit in
                // targetBase is healed instead.
                if (ally.getArmyCount() < target_num)
                {
                    for (DUnit u = targetBase.headUnit; u != null; u = u.nextUnit)
                    {
                        if (u.isBuildingType()) continue;
                        u.healBySkill(num);
                        if (typeNum == 1)
                            playBuffEffect(u, img, true);
                    }
                }
                else
                {
                    // 1. 비교를 통해 확실한 배열의 크기를 선언해 준다. 
                    // 2. base의 vector가 아니라 headUnit부터 tailUnit으로 전진하며 비교한다. 
                    DUnit[] unitArray = new DUnit[target_num];
                    // Seeds the selection with the first target_num army units from getArmyByNum.
                    for (int i = 0; i < target_num; i++)
                    {
                        unitArray[i] = targetBase.getArmyByNum(i);
                    }

                    for (DUnit u = targetBase.headUnit; u.nextUnit != null; u = u.nextUnit)
                    {
                        if (u.isBuildingType()) { continue; }
                        // Units already in the selection are skipped, so the same unit is never
                        // selected twice.
                        if (Array.IndexOf(unitArray, u) >= 0) { continue; }
                        int maxIdx = 0;
                        // Finds the selected entry with the highest hp/maxHp ratio, which is the
                        // one to replace first.
                        for (int i = 1; i < target_num; i++)
                        {
                            if (unitArray[i].hp / unitArray[i].maxHp > unitArray[maxIdx].hp / unitArray[maxIdx].maxHp)
                                maxIdx = i;
                        }
                        float u_hpP = u.hp / u.maxHp;
                        float ua_hpP = unitArray[maxIdx].hp / unitArray[maxIdx].maxHp;
                        // Replaces that entry when the candidate is lower. Example with target_num
                        // 2: seeds at 0.9 and 0.5, then a unit at 0.3 replaces the 0.9 entry,
                        // leaving 0.5 and 0.3.
                        if (u_hpP < ua_hpP)
                            unitArray[maxIdx] = u;
                    }

                        // Each selected unit is healed by the slot strength; the visual plays only
                        // for slot 1.
                        for (int i = 0; i < unitArray.Length; i++)
                    {
                        unitArray[i].healBySkill(num);
                        if (typeNum == 1)
                            playBuffEffect(unitArray[i], img, true);
                    }
                }
            }
        }
        else if (type == "heal_dot"|| type == "Stun"|| type == "Freeze" || type == "Poison" || type == "Invincible" || type == "Electric")
        {
            // For these types the type name is the condition name, applied with this level's
            // duration and the slot strength.
            var list = getTargetList(skill.target_sub);

            foreach (DUnit u in list)
            {
                u.setUnitCond(type, skill.getDuration(level), num);
            }
        }
        else if (type == "cond")     // 기존 타입에 추가될 타입 cond. 
        {
            // "cond" uses the slot's effect name as the condition name instead of the type.
            var list = getTargetList(skill.target_sub);

            foreach (DUnit u in list)
            {
                 u.setUnitCond( effName, skill.getDuration(level), num);
            }
        }
        
    }

    // 고유 목록 출력만 따로 함수화한다.
    LinkedList<DUnit> getTargetList( string target_sub)
    {
        // Builds a new list on every call, so callers may keep or iterate it freely.
        LinkedList<DUnit> list = new LinkedList<DUnit>();
        list.Clear();

        DUnit u = targetBase.headUnit;

        // Walks the full chain up to null, skipping buildings. Any target_sub other than the
        // listed values yields an empty list, so the caller applies nothing.
        if (target_sub == "all")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                list.AddLast(u);
            }
        }

        else if (target_sub == "unit_bow")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                if (u.unitClass == DUnit.UnitClass.Bow)
                    list.AddLast(u);
            }
        }
        else if (target_sub == "unit_sword")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                if (u.unitClass == DUnit.UnitClass.Sword)
                    list.AddLast(u);
            }
        }
        else if (target_sub == "unit_shield")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                if (u.unitClass == DUnit.UnitClass.Shield)
                    list.AddLast(u);
            }
        }
        else if (target_sub == "unit_horse")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                if (u.unitClass == DUnit.UnitClass.Horse)
                    list.AddLast(u);
            }
        }
        else if (target_sub == "unit_magic")
        {
            for (; u != null; u = u.nextUnit)
            {
                if (u.isBuildingType()) continue;
                if (u.unitClass == DUnit.UnitClass.Magic)
                    list.AddLast(u);
            }
        }

        return list;
    }

    public void playCastleAttack()
    {
        // The castle attack consists only of the arrow Spine object; its hit event does the
        // damage.
        playCastleArrowSpine();

    }


    // 캐슬소환 사거리 관련. 
    void playCastleArrowSpine()
    {
        // A new ArrowObject is spawned on every call; this instance keeps only the latest one in
        // skillObject and sa.
        skillObject = GameObject.Instantiate(
            Resources.Load<GameObject>("Defence/Object/ArrowObject")
            );

        sa = skillObject.GetComponent<SkeletonAnimation>();            // 초기화
        // Initialize(true) sets the skeleton up before handlers are attached and an animation is
        // set.
        sa.Initialize(true);

        // 이벤트 연결
        sa.state.Event += castleAttackEvent;
        // The Complete handler is empty; it is subscribed together with Event so both can be
        // removed in castleAttackEvent's end branch.
        sa.state.Complete += spineComplete;

        // 레이어 끼우기
        skillObject.transform.SetParent(DefenceObject.unitLayer.transform);

        // The castle and its range are always read from DefenceMain.base1, whichever base ally is.
        DUnit castle = DefenceMain.base1.castle;

        // 위치 계산
        Vector3 pos = new Vector3(0, 0, 0);
        // x is random between base1's genPoint and its castlePoint plus the castle range; e.g.
        // genPoint 0, castlePoint 1 and range 5 give x in [0, 6].
        pos.x += UnityEngine.Random.Range(DefenceMain.base1.genPoint, DefenceMain.base1.castlePoint + castle.stat[DUnit.Stat.Range]);
        pos.y = UnityEngine.Random.Range(minY, maxY);
        // Same depth rule as setPosition, so lower arrows get more negative z.
        pos.z = -(maxY - pos.y) / (maxY - minY);

        // 스파인 뒤집기. 
        if (!ally.isLeft)
            sa.skeleton.FlipX = true;
        
        // Track 1 plays "attack" once; its "hit" and "end" events drive the damage and cleanup in
        // castleAttackEvent.
        sa.state.SetAnimation(1, "attack", false);                 // 1번째 트랙에서 애니메이션 실행
        skillObject.transform.position = pos;
    }

    // 죽었을 때 유령
    public void playGhostSpine(DUnit unit, Vector3 pos)
    {

        // The ghost prefab depends on which side the dying unit was on.
        if (unit.isLeft)
        {
            skillObject = GameObject.Instantiate(
            Resources.Load<GameObject>("Defence/Object/GhostObject")
            );
        }
        else
            skillObject = GameObject.Instantiate(
            Resources.Load<GameObject>("Defence/Object/NpcGhostObject")
            );

        sa = skillObject.GetComponent<SkeletonAnimation>();            // 초기화
        sa.Initialize(true);

        // 이벤트 연결
        sa.state.Event += ghostEvent;
        // Paired with the Event handler so ghostEvent can remove both on end.
        sa.state.Complete += spineComplete;

        // 레이어 끼우기
        skillObject.transform.SetParent(DefenceObject.unitLayer.transform);

        // 위치 계산
        Vector3 newPos = pos;
        // Shifts the ghost one unit toward its own side: left units move to lower x, right units
        // to higher x.
        if (unit.isLeft) pos.x -= 1;
        else pos.x += 1;

        // 스파인 뒤집기. 
        if (!ally.isLeft)
            sa.skeleton.FlipX = true;

        // 보스 유령의 경우 1.3배로 더욱 크게. 
        float scale = 1;
        // Bosses grow to 1.3. Other ghosts get a scale between 0.5 and 0.9, and the hit
        // animation's TimeScale is 2 - scale, e.g. 0.6 plays at 1.4 speed and a boss at 0.7.
        if (unit.isBoss) scale = 1.3f;
        else
            scale = 1 - UnityEngine.Random.Range(0.1f, 0.5f);
        // Multiplies the prefab's own scale. The defaultMix change below is made on the skeleton
        // data asset, which every instance built from that asset shares.
        skillObject.transform.localScale *= scale;

        // 중간 mix 없이 바로 변경.
        sa.skeletonDataAsset.defaultMix = 0f;

        // 작다면 더 빨리 사라지게.
        sa.state.SetAnimation(1, "hit", false).TimeScale = (2 - scale);                 // 1번째 트랙에서 애니메이션 실행

        // The position is applied last, after parenting, scaling and animation setup.
        skillObject.transform.position = pos;
    }

    // particle 이펙트. 다른건 스파인임. 
    public void playSkillParticle()
    {
        // The effect prefab is named by skill.image; a missing prefab falls back to fireball.
        GameObject vfx = Resources.Load<GameObject>("Defence/Effect/" + skill.image);
        if (vfx == null) vfx = Resources.Load<GameObject>("Defence/Effect/fireball");
        skillObject = GameObject.Instantiate(vfx);
        // A child named "ground" is pinned to world z 0 so it lies on the ground plane, whatever
        // depth the parent gets.
        if (skillObject.transform.Find("ground") != null)
        {
            Vector3 groundY = skillObject.transform.Find("ground").transform.position;
            groundY.z = 0;
            skillObject.transform.Find("ground").transform.position = groundY;
        }

        // 레이어 끼우기
        skillObject.transform.SetParent(DefenceObject.unitLayer.transform);
        // setPosition also stores the result in skillPos, which doSkillEffect later uses for range
        // checks.
        skillObject.transform.position = setPosition();

        // The sound is chosen from the image name; blizzard plays none, and unknown images use the
        // fireball sound.
        if (skill.image == "lightning" || skill.image == "lightning_big" || skill.image == "lightning_small")
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "lightning");
        else if (skill.image == "fireball" || skill.image == "fireball_small" || skill.image == "fireball_big")
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "fireball");
        else if (skill.image == "hurricane" || skill.image == "hurricane_big")
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "hurricane");
            // Hurricanes drift 3 units toward the opponent over 1 second: +3 x for a left-side
            // user, -3 for a right-side one.
            iTween.MoveTo(skillObject, skillObject.transform.localPosition + new Vector3(3 * (ally.isLeft? 1:-1), 0, 0), 1);
        }
        else if (skill.image == "blizzard")
        {
        }
        else
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "fireball");
        
        // Damage is not applied here. doSkillEffect is handed to the particle's DParticleEffect
        // together with the background cover show and hide calls, and that component calls them.
        skillObject.GetComponent<DParticleEffect>().setFunc(doSkillEffect, DefenceBGControl.coverShow, DefenceBGControl.coverHide);

        // The particle is turned around when the target base is on the right side.
        if (!targetBase.isLeft)
            skillObject.transform.localRotation = new Quaternion(0, 180, 0, 0);

    }

    // 부수적인 이펙트들. 
    public void playEffectInstant(Vector3 pos, string effName)
    {
        // A missing prefab is skipped silently. This call replaces skillObject, so no earlier
        // object is reachable through that field afterwards.
        GameObject vfx = Resources.Load<GameObject>("Defence/Effect/" + effName);
        if (vfx == null) return;
        skillObject = GameObject.Instantiate(vfx);
        // 레이어 끼우기
        skillObject.transform.SetParent(DefenceObject.unitLayer.transform);
        // Pulls the effect 0.001 toward negative z so it sits just in front of the object at pos.
        pos.z -= 0.001f;
        skillObject.transform.position = pos;
    }
    // 공격 시 이펙트. 일단 car 공격만 처리한다. 
    // 타격 이펙트. 
    public void playAttackParticle(Vector3 pos)
    {
        // Always the car_attack effect, placed at the given world position under the unit layer.
        GameObject vfx = GameObject.Instantiate(
            Resources.Load<GameObject>("Defence/Effect/car_attack")
            );

        // 레이어 끼우기
        vfx.transform.SetParent(DefenceObject.unitLayer.transform);
        vfx.transform.position = pos;
    }

    // 범용. 
    public void playInstantParticle(string effName ,Vector3 pos)
    {
        // Generic version of the hit effect: any prefab under Defence/Effect, with car_attack as
        // the fallback.
        GameObject vfx = Resources.Load<GameObject>("Defence/Effect/" + effName);
        if (vfx == null)
            vfx = Resources.Load<GameObject>("Defence/Effect/car_attack");

        GameObject go = GameObject.Instantiate(vfx);

        // 레이어 끼우기
        go.transform.SetParent(DefenceObject.unitLayer.transform);
        go.transform.position = pos;
    }

    public void playCastleBreak(Vector3 pos)
    {
        // The castle-break effect is placed at pos under the unit layer and no reference to it is
        // kept.
        GameObject vfx = GameObject.Instantiate(
            Resources.Load<GameObject>("Defence/Effect/Castle_Broke")
            );

        // 레이어 끼우기
        vfx.transform.SetParent(DefenceObject.unitLayer.transform);
        vfx.transform.position = pos;
    }

    // ---------------- 각 스킬의 효과 모음 -----------

    public void doSkillEffect()
    {
        // Only attack types have an effect here; the heal branch below does nothing. Damage is
        // cast to int before use, e.g. 12.7 becomes 12.
        if (skill.type == "attack" || skill.type == "attackAll")
        {
            DUnit u = targetBase.headUnit;
            // AttackAll and KnockbackAttack hit the opponent chain directly, not targetBase.
            if (skill.effect == "AttackAll")
            {
                if (skill.image == "blizzard") {
                    int a = skill.target_num;
                    // Blizzard deals damage only when effectNum equals (target_num / 4) * 3 with
                    // integer division, e.g. target_num 8 or 10 both give 6.
                    if (effectNum == (a/4) * 3) {
                        for (DUnit eu = oppo.headUnit; eu != null; eu = eu.nextUnit)
                        {
                            // If a second type exists, its effect name is applied as a condition
                            // with strength 0.
                            eu.attackBySkill((int)skill.getEffectNum(level));
                            if (skill.type2.Length > 0)
                                eu.setUnitCond(skill.effect2, skill.getDuration(level), 0);
                        }
                    }
                }
                // 이하는 즉시 공격 처리됨.
                else if (skill.image == "acid_rain") {
                    for (DUnit eu = oppo.headUnit; eu != null; eu = eu.nextUnit)
                    {
                        // Acid rain doubles damage to buildings after the int cast, e.g. 12.7
                        // becomes 12 and then 24.
                        if (eu.isBuildingType())
                            eu.attackBySkill((int)skill.getEffectNum(level) * 2);
                        else
                            eu.attackBySkill((int)skill.getEffectNum(level));
                    }
                } 

            }
            else if(skill.effect == "KnockbackAttack")
            {
                // Every enemy in front of skillPos within effect_range is hit, and non-buildings
                // also get a knockback check with force 6 and distance 3.
                for (DUnit eu = oppo.headUnit; eu != null; eu = eu.nextUnit)
                {
                    if (ally.isLeft)
                    {
                        // Left-side example: skillPos.x 5 and effect_range 2 hit enemies whose
                        // bound is below 7.
                        if (skillPos.x + skill.effect_range > eu.getBound())
                        {
                            eu.attackBySkill((int)skill.getEffectNum(level));

                            // 건물이 아닐 경우에는 넉백 판정 발생. 
                            if (!eu.isBuildingType())
                                eu.checkKnockback(6.0f, 3.0f);
                        }
                    }
                    else
                        if (skillPos.x - skill.effect_range < eu.getBound())
                        {
                            // Right-side mirror: with skillPos.x 5 and range 2, enemies whose
                            // bound is above 3 are hit.
                            eu.attackBySkill((int)skill.getEffectNum(level));

                            // 건물이 아닐 경우에는 넉백 판정 발생. 
                            if (!eu.isBuildingType())
                                eu.checkKnockback(6.0f, 3.0f);
                        }
                }
            }
            else if (skill.target_sub == "on" || skill.effect_range > 0)
            {
                // Area damage along targetBase's chain for skills with target_sub "on" or a
                // positive effect_range.
                for (; u != null; u = u.nextUnit)
                {
                    float uPos = u.getBound();
                    // Bounds are exclusive and dead units are ignored: skillPos.x 5 with range 2
                    // hits bounds strictly between 3 and 7.
                    if (uPos > skillPos.x - skill.effect_range && uPos < skillPos.x + skill.effect_range && u.hp > 0)
                    {
                        u.attackBySkill((int)skill.getEffectNum(level));
                    }
                }
            }
            else
            {
                // Single-target fallback; without a targetUnit nothing is damaged.
                if (targetUnit != null)
                    targetUnit.attackBySkill((int)skill.getEffectNum(level));
            }

            // Every attack shakes the camera except the plain "hurricane" image.
            if(skill.image != "hurricane")
                DefenceMain.cameraShake();
        }
        else if (skill.type == "heal")
        {

        }



    }

    // 캐슬소환 - 캐슬어택 타이밍에 count를 연동하려다가...... 그냥 애니매이션 하나더 두기로.
    void castleAttackEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // 타격 판정
        if (e.ToString().Equals("hit"))
        {
            // Damage lands only when effectNum equals (30 / 3) * 2 = 20; other effectNum values
            // play the arrow without damage.
            int max = 30;
            if (effectNum == (max / 3) * 2)
            {
                // These locals hide the fields, so the castle hit always uses base1's castle
                // against base2's units.
                DMBase ally = DefenceMain.base1;
                DMBase oppo = DefenceMain.base2;
                DUnit u = oppo.headUnit;
                DUnit castle = ally.castle;

                Vector3 castlePos = ally.castle.spineObject.transform.position;

                for (; u.nextUnit != null; u = u.nextUnit)
                {
                    Vector3 uVector = u.spineObject.transform.position;
                    // Hits units strictly between the castle's x and that x plus its Range stat,
                    // e.g. castle at 2 with range 6 hits x in (2, 8).
                    if (uVector.x > castlePos.x && uVector.x < castlePos.x + castle.stat[DUnit.Stat.Range])
                    {
                        // Damage equals the castle's Attack stat.
                        u.attackBySkill(castle.stat[DUnit.Stat.Attack]);
                    }
                }
            }
        }
        // 스파인 정리 
        else if (e.ToString().Equals("end"))
        {
            // Both handlers are removed before the object is destroyed.
            sa.state.Event -= castleAttackEvent;
            sa.state.Complete -= spineComplete;
            GameObject.Destroy(skillObject);
        }
    }

    // 유령 이벤트
    void ghostEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // 스파인 정리 
        if (e.ToString().Equals("end"))
        {
            // Same cleanup for the ghost: unsubscribe both handlers, then destroy the ghost
            // object.
            sa.state.Event -= ghostEvent;
            sa.state.Complete -= spineComplete;
            GameObject.Destroy(skillObject);
        }
    }



    // for 스파인. 
    void spineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
    }

    // 기본 위치결정.
    Vector3 setPosition()
    {
        // Placed skills keep their x and only get a random height and the matching depth; skillPos
        // itself is not changed on this path.
        if (isPlaced)
        {
            Vector3 tp = skillPos;
            tp.y = UnityEngine.Random.Range(minY,  maxY);
            tp.z = -(maxY - tp.y) / (maxY - minY);

            return tp;
        }
        else
        {
            // 땅으로 내릴것. 공격 하기 유닛이 있으면 그 근처. 
            Vector3 pos = new Vector3(0, 0, 0);
            // Height for the target-based cases; a target string that matches none of the cases
            // leaves pos.x at 0 until the final clamp.
            float Y = UnityEngine.Random.Range(minY,  maxY );

            // Without a target unit, the x position is derived from the skill's target string and
            // the state of targetBase's chain.
            if (targetUnit == null)
            {
                // AttackAll picks a random x between the two bases' genPoints.
                if (skill.effect == "AttackAll")
                {
                    float allyPos = ally.genPoint;
                    float oppoPos = oppo.genPoint;
                    Vector3 sPos = new Vector3(0, 0, 0);
                    sPos.x = UnityEngine.Random.Range(allyPos, oppoPos);
                    pos.x = sPos.x;
                    pos.y = UnityEngine.Random.Range(minY, maxY);
                    pos.z = -(maxY - pos.y) / (maxY - minY);
                }
                else
                {
                    if (skill.target == "OppoHead" || skill.target == "AllyHead")
                    {
                        // 헤드 대신 nbase가 들어가게. 
                        if(skill.effect == "KnockbackAttack")
                        {
                            // For KnockbackAttack, when the head unit is the castle (no army in
                            // front), the base's genPoint is used instead of the head's x.
                            if(targetBase.headUnit != targetBase.castle) {
                                pos.x = targetBase.headUnit.spineObject.transform.position.x;
                            }
                            else {
                                pos.x = targetBase.genPoint;
                            }
                        }
                        // 캐슬의 경우 중간에 설치. 
                        else if (skill.effect == "SummonWall")
                        {
                            // A wall in front of a castle is placed midway: with the ally head at
                            // x 2 and genPoint 10, it goes to 6.
                            if (targetBase.headUnit == targetBase.castle)
                            {
                                pos.x = (ally.headUnit.spineObject.transform.position.x + targetBase.genPoint) / 2;
                            }
                            else {
                                pos.x = targetBase.headUnit.spineObject.transform.position.x;
                            }
                        }
                        else {
                            pos.x = targetBase.headUnit.spineObject.transform.position.x;
                        }
                        pos.y = Y;
                        pos.z = -(maxY - Y) / (maxY - minY);
                    }
                    else if (skill.target == "OppoMid" || skill.target == "AllyMid")
                    {
                        // 캐슬의 경우 중간에 설치. 
                        if (targetBase.headUnit != targetBase.castle)
                        {
                            // Midpoint between head and castle, e.g. 4 and 12 give 8; with only
                            // the castle at the head, genPoint is used.
                            pos.x = (targetBase.headUnit.spineObject.transform.position.x + targetBase.castle.spineObject.transform.position.x) / 2;
                            pos.y = Y;
                            pos.z = -(maxY - Y) / (maxY - minY);
                        }
                        else {
                            pos.x = targetBase.genPoint;
                            pos.y = Y;
                            pos.z = -(maxY - Y) / (maxY - minY);
                        }
                    }
                    else if (skill.target == "OppoTail" || skill.target == "AllyTail")
                    {
                        // Tail targets use the tail unit's x.
                        pos.x = targetBase.tailUnit.spineObject.transform.position.x;
                        pos.y = Y;
                        pos.z = -(maxY - Y) / (maxY - minY);
                    }
                    else if(skill.target == "OppoUnit" || skill.target == "AllyUnit")
                    {
                        // OppoUnit and AllyUnit aim at the head unit's x.
                        pos.x = targetBase.headUnit.spineObject.transform.position.x;
                        pos.y = Y;
                        pos.z = -(maxY - Y) / (maxY - minY);
                    }
                    // "front" moves x by target_num toward the opponent and caps it at the
                    // opponent's genPoint.
                    if (skill.target_sub == "front")
                    {
                        if (targetBase.isLeft)
                        {
                            pos += new Vector3(skill.target_num, 0, 0);
                            if (pos.x > targetBase.oppo.genPoint)
                                pos.x = targetBase.oppo.genPoint;
                        }
                        else
                        {
                            pos -= new Vector3(skill.target_num, 0, 0);
                            if (pos.x < targetBase.oppo.genPoint)
                                pos.x = targetBase.oppo.genPoint;
                        }
                    }
                    else if (skill.target_sub == "back")
                    {
                        // "back" moves x by target_num toward the base's own side. Passing
                        // genPoint resets x to 2 inside it, e.g. genPoint 0 and x 3 minus 5 gives
                        // -2, which becomes 2.
                        if (targetBase.isLeft)
                        {
                            pos -= new Vector3(skill.target_num, 0, 0);
                            if (pos.x < targetBase.genPoint)
                                pos.x = targetBase.genPoint + 2;
                        }
                        else
                        {
                            pos += new Vector3(skill.target_num, 0, 0);
                            if (pos.x > targetBase.genPoint)
                                pos.x = targetBase.genPoint - 2;
                        }
                    }
                }
            }
            else
            {
                // With a target unit, its full spine position (x, y and z) is used.
                pos = targetUnit.spineObject.transform.position;
            }

            // 조정값. 
            // _ALL의 옵션이 붙은경우, 가운데 정중앙을 노리도록 변경한다. 
            if (skill.effect == "AttackAll")
            {
                // Applied after the branches above, so AttackAll replaces even a target unit's
                // position with a random x between the genPoints.
                float allyPos = ally.genPoint;
                float oppoPos = oppo.genPoint;
                Vector3 sPos = new Vector3(0, 0, 0);
                sPos.x = UnityEngine.Random.Range(allyPos, oppoPos);
                pos.x = sPos.x;
                pos.y = UnityEngine.Random.Range(minY, maxY);
                pos.z = -(maxY - pos.y) / (maxY - minY);
            }
            if (skill.effect == "KnockbackAttack")
            {
                // Knockback attacks sit at the bottom of the band, which gives z -1.
                pos.y = minY;
                pos.z = -(maxY - pos.y) / (maxY - minY);
            }
            // summon인 경우 따로 처리된다. 
            if (skill.effect == "SummonUnit")
            {
                // Summoned units get a small x jitter of ±0.2 and a fresh random height.
                pos.x += UnityEngine.Random.Range(-0.2f, 0.2f);
                pos.y = UnityEngine.Random.Range(minY, maxY);
                pos.z = -(maxY - pos.y) / (maxY - minY);
            }
            // summon인 경우 따로 처리된다. 
            else if (skill.effect == "SummonBarrack")
            {
                // Barracks go to the top of the band at 3.499, with z fixed at -0.001.
                pos.y = maxY - 0.001f;
                pos.z = -0.001f;
            }
            
            // Final clamp: x never lies behind targetBase's genPoint on its own side.
            if (targetBase.isLeft)
            {
                if (pos.x < targetBase.genPoint)
                    pos.x = targetBase.genPoint;
            }
            else
            {
                if (pos.x > targetBase.genPoint)
                    pos.x = targetBase.genPoint;
            }
            // Stored so doSkillEffect's range checks measure from the same point the effect was
            // shown at.
            skillPos = pos;

            return pos;

        }
    }

    // 스킬효과 - 버프/디버프 구분은 없다. effect에서 결정한다. 
    public static void playBuffEffect(DUnit unit, string effName, bool isLeft = true)
    {
        // Static, so it needs no instance. Normal units and missing prefabs are skipped silently.
        if (unit.unitType == DUnit.UnitType.Normal)
            return;

        var targetObj = unit.spineObject;
        // Buff prefabs live under Defence/Effect/Skill and are named by the skill image.
        GameObject prefab = Resources.Load<GameObject>("Defence/Effect/Skill/" + effName);
        if (prefab == null)
            return;
        GameObject obj = GameObject.Instantiate(prefab);

        // Parented to the unit's spine object so it follows the unit, then scaled by the model
        // scale.
        obj.transform.SetParent(targetObj.transform);
        obj.transform.localScale *= unit.model.scale;
        Vector3 front = Vector3.zero;
        front.z = -0.001f;
        // Slightly in front of the unit: local z -0.001.
        obj.transform.localPosition = front;
        // A "ground" child is pushed back by the unit's world z, which cancels the unit's depth
        // offset. Afterwards each child's scale is set to the model scale outright, replacing any
        // scale it had.
        if (obj.transform.Find("ground") != null)
            obj.transform.Find("ground").transform.position -= new Vector3(0, 0, targetObj.transform.position.z);


        // 추가 최종 스케일. 
        for (int i = 0, count = obj.transform.childCount; i < count; i++)
            obj.transform.GetChild(i).localScale = new Vector3(unit.model.scale, unit.model.scale, unit.model.scale);

    }
}
