/*
 * Runs the per-frame loop of a defence match while DefenceMain is in the Play state. Each frame it
 * advances the match clock, steps the tutorial, asks DefenceScriptControl for units to spawn
 * outside PVP, and updates DefenceMain. It also gates the player's card, upgrade and castle-attack
 * buttons on the match state. The time scale is stored encrypted with InterDefence.ENCRYPT_KEY, so
 * that key must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceStage : MonoBehaviour
{
    /// <summary>
    /// Tick counter fed with frame deltas; its output builds up genTime.
    /// </summary>
    DeltaCount time = new DeltaCount(0.1f);
    
    public static float time_scale = 0;
    /// <summary>
    /// Match clock summed from frame deltas; it is static and reset to 0 in Start.
    /// </summary>
    public static float t = 0;
    /// <summary>
    /// Last generation time checked. It starts at -1 so the first frame checks time 0 even if
    /// genTime has not advanced.
    /// </summary>
    float s= 0;

    float genTime = 0;

    /// <summary>
    /// Stored encrypted, and reading decrypts with the current key, so the key must not change
    /// between a set and a get.
    /// </summary>
    public static float timeScale
    {
        get { return SimpleEncrypt.decryptFloat(time_scale, InterDefence.ENCRYPT_KEY); }
        set { time_scale = SimpleEncrypt.encryptFloat(value, InterDefence.ENCRYPT_KEY); }
    }

    bool tutorialEnd = false;

    void Start()
    {
        timeScale = 1.0f;
        t = 0;
        s = -1;

        genTime = 0;
    }

    void Update()
    {
        if (DefenceMain.state == DefenceMain.DefenceState.Play)
        {
            procPlay();
        }
        else if (DefenceMain.state == DefenceMain.DefenceState.Pause)
        {

        }
        
    }

    void procPlay()
    {
        float deltaTime = Time.deltaTime;

        t += deltaTime;

        genTime += time.getCount(Time.deltaTime);

        if (InterDefence.isTutorial)
        {
            DTutorialControl.UpdateTutorial(deltaTime);
        }

        // PVP never spawns scripted units. The script is checked only when genTime rises past the
        // last checked value, and it receives s / 10.0f.
        if (InterDefence.type != InterDefence.DefenceType.PVP && genTime > s)
        {
            s = genTime;

            List<DefenceCard> spawnUnit = DefenceScriptControl.check(s / 10.0f);

            if (spawnUnit != null)
            {
                foreach (DefenceCard defenceCard in spawnUnit)
                {
                    DefenceMain.npcGenerate(defenceCard, defenceCard.group);
                }
            }
        }

        DefenceMain.update(deltaTime);
    }

    public float getTime()
    {
        return t;
    }

    /// <summary>
    /// Cards are played only in Play or TutorialPause and only while the camera is not locked.
    /// </summary>
    public void useCard(int idx)
    {
        if (DefenceMain.state == DefenceMain.DefenceState.Play || DefenceMain.state == DefenceMain.DefenceState.TutorialPause)
        {
            if (!DefenceMain.getCamera().GetComponent<DCameraControl>().isLock())
            {
                DefenceMain.playHand(idx);
            }
        }
    }

    /// <summary>
    /// The tutorial also allows upgrades during TutorialPause, while normal runs need Play.
    /// </summary>
    public void doUpgrade()
    {
        if (InterDefence.isTutorial)
        {
            if (DefenceMain.state == DefenceMain.DefenceState.Play || DefenceMain.state == DefenceMain.DefenceState.TutorialPause)
            {
                DefenceMain.doUpgrade(true);
            }
        }
        else
        {
            if (DefenceMain.state == DefenceMain.DefenceState.Play)
            {
                DefenceMain.doUpgrade(true);
            }
        }
    }

    /// <summary>
    /// Rains arrows from the player's castle once the cooldown has run out, then restarts the
    /// cooldown. The tutorial branch also accepts TutorialPause and reports the action to the
    /// tutorial.
    /// </summary>
    public void doCastleAttack()
    {
        if (InterDefence.isTutorial)
        {
            if (DefenceMain.state == DefenceMain.DefenceState.Play || DefenceMain.state == DefenceMain.DefenceState.TutorialPause)
            {
                if (InterDefence.isTutorial)
                {
                    DTutorialControl.tutorialAction(DTutorialControl.ActionType.ArrowRain, 0);
                }

                DMBase my = DefenceMain.base1;
                DMBase opp = DefenceMain.base2;

                if (my.curAtkCool <= 0)
                {
                    // Toggled off and then on so the effect object is re-activated even when it is
                    // already active.
                    DefenceUI.castleAtkEffObject.SetActive(false);
                    DefenceUI.castleAtkEffObject.SetActive(true);

                    DUnit head = opp.headUnit;

                    DUnit castle = my.castle;

                    Vector3 pos = my.castle.spineObject.transform.position;

                    // The arrow count is three times the castle's Range stat, and delays spread
                    // from 0 to just under 0.2; for example, Range 4 gives 12 arrows at 0, 1/60,
                    // ..., 11/60.
                    int cnt = (int)castle.stat[DUnit.Stat.Range] * 3;

                    SoundManager.playDefenceEffect(SoundManager.Ch.UI, "rainofarrow");

                    for (int i = 0; i < cnt; i++)
                    {
                        DSkillEff skillEffect = new DSkillEff(castle.getBase(), i);
                        skillEffect.playCastleAttackWithDelay(i * 1.0f / (cnt * 5));
                    }

                    my.curAtkCool = my.castleAtkCoolTime;
                }
            }

        }
        else
        {
            // Same sequence as the tutorial branch, but only in Play and without notifying the
            // tutorial.
            if (DefenceMain.state == DefenceMain.DefenceState.Play)
            {
                DMBase my = DefenceMain.base1;
                DMBase opp = DefenceMain.base2;

                if (my.curAtkCool <= 0)
                {
                    DefenceUI.castleAtkEffObject.SetActive(false);
                    DefenceUI.castleAtkEffObject.SetActive(true);

                    DUnit head = opp.headUnit;

                    DUnit castle = my.castle;

                    Vector3 pos = my.castle.spineObject.transform.position;
                    
                    int cnt = (int)castle.stat[DUnit.Stat.Range] * 3;

                    SoundManager.playDefenceEffect(SoundManager.Ch.UI, "rainofarrow");

                    for (int i = 0; i < cnt; i++)
                    {
                        DSkillEff skillEffect = new DSkillEff(castle.getBase(), i);
                        skillEffect.playCastleAttackWithDelay(i * 1.0f / (cnt * 5));
                    }

                    my.curAtkCool = my.castleAtkCoolTime;
                }
            }
        }
    }
}
