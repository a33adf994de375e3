/*
 * Scene entry component that resizes the screen, links DefenceMain to the stage object and starts
 * preparation. During play it turns touch input into camera panning and pinch zoom. Static helpers
 * restart, end and tear down a run. Its coroutines delay skill effects and object removal by
 * adding up frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Defence : MonoBehaviour {

    public static Defence instance;
    public Texture2D[] backTexture;
    public Texture2D[] outlineTexture;
    public Texture2D[] classTexture;

    static StageModel sm;

    public static GameObject pausePopup;

    void Awake()
    {
        instance = this;
        // The width is fixed at 1280 and the height follows the device aspect: a 1920x1080 screen
        // gives 1280/1.777… = 720.
        float targetAspect = ((float)Screen.width) / ((float)Screen.height);
        Screen.SetResolution(1280, (int)(1280 / targetAspect), true);

        pausePopup = GameObject.Find("캔버스/옵션창");

        DefenceMain.init(this, GameObject.Find("/스테이지"));
    }

    public static void restartDefence()
    {
        pausePopup = GameObject.Find("캔버스/옵션창");


        // The restart reuses the MonoBehaviour stored by the first init; the popup and the stage
        // are looked up again by their hierarchy paths.
        DefenceMain.init(DefenceMain.mb, GameObject.Find("/스테이지"));
        PopupDefenceOver.prepare();
        defencePrepare();
    }

    public static void defenceEnd(int result)
    {
        if (InterDefence.isTestMode)
        {
            SceneManager.LoadScene("scDefenceTest");
        }
        else
        {
            DefenceLogic.defenceEnd(result);
        }
    }

    // Use this for initialization
    void Start () {
        if (InterDefence.onDefence)
        {
            DefenceMain.prepare();
        }
        else if (InterDefence.isTestMode)
        {
            // Test mode starts without the usual setup, so the sound and texture loaders are set
            // up here and marked as done before preparing.
            SoundManager.init(this);
            TextureLoader.init(this);
            InterDefence.isAlreadyInit = true;
            DefenceMain.prepare();
        }
    }

    public static void defencePrepare()
    {
        if(InterDefence.type == InterDefence.DefenceType.DEFENCE) PopupDefenceOver.setStageText(InterDefence.stageModel.section_id + "-" + InterDefence.stageModel.idx + " " + InterDefence.stageModel.name);
        DefenceMain.prepare();
    }

    public GameObject testEvent;

    // Update is called once per frame
    void Update () {
        if(InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            if (DefenceMain.state == DefenceMain.DefenceState.Play)
            {
                if (Input.touchCount == 1)
                {
                    cameraMove();
                }
                if (Input.touchCount == 2)
                {
                    // A second finger locks panning, and the lock clears only when touchCount
                    // reaches 0, so panning does not resume with one finger left after a pinch.
                    moveLock = true;
                    pinchZoom();
                }
                if (Input.touchCount == 0)
                {
                    moveLock = false;
                }
            }
        }
    }

    public bool moveLock;
    public bool zoomLock;

    float lastMouseX = -1;
    /// <summary>
    /// Reads the mouse API, which Unity also drives from the first touch. The drag distance in
    /// pixels is scaled by frame time and negated, so the view moves opposite to the finger.
    /// </summary>
    void cameraMove()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lastMouseX = Input.mousePosition.x;
        }

        if (Input.GetMouseButton(0))
        {
            if (moveLock) return;
            float mX = Input.mousePosition.x;
            float diff = (mX - lastMouseX) * Time.deltaTime * 1f;
            DefenceMain.translate(-diff);
            lastMouseX = mX;
        }
    }

    void pinchZoom()
    {
        Touch t1 = Input.GetTouch(0);
        Touch t2 = Input.GetTouch(1);
        Vector2 ppt1 = t1.position - t1.deltaPosition;
        Vector2 ppt2 = t2.position - t2.deltaPosition;
        float prevPinchDist = (ppt1 - ppt2).magnitude;
        float curPinchDist = (t1.position - t2.position).magnitude;
        // The previous finger positions come from subtracting this frame's deltas. Spreading the
        // fingers gives a negative difference and a positive scale argument: distances of 100 then
        // 110 give diffDist -10 and scale(20·deltaTime). Changes under 2 pixels are ignored.
        float diffDist = prevPinchDist - curPinchDist;
        if (Mathf.Abs(diffDist) >= 2)
        {
            DefenceMain.scale(diffDist * -2 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Each delay coroutine adds deltaTime until it reaches the effect's delayTime, then calls one
    /// effect method. It must be started with StartCoroutine on this component.
    /// </summary>
    IEnumerator delaySkillTime(DSkillEff eff)
    {
        float t = 0;
        while (t < eff.delayTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        eff.playSkill();
    }

    IEnumerator delayCastleAttack(DSkillEff eff)
    {
        float t = 0;
        while (t < eff.delayTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        eff.playCastleAttack();
    }

    IEnumerator delaySkillDamage(DSkillEff eff)
    {
        float t = 0;
        while (t < eff.delayTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        eff.doSkillEffect();
    }

    IEnumerator delayDeleteObject(GameObject go)
    {
        float t = 0;
        // A fixed two-second wait comes before the background cover is hidden and the object
        // destroyed.
        while (t < 2)
        {
            t += Time.deltaTime;
            yield return null;
        }
        DefenceBGControl.coverHide();
        Destroy(go);
    }

    public static void uninitDefence()
    {
        // The state is set to None first, so Update and the card objects stop their Play-only work
        // before the layers and UI are cleared.
        DefenceMain.state = DefenceMain.DefenceState.None;
        DefenceMain.clearUnitLayer();
        DefenceBGControl.clearBgLayer();
        DefenceUI.clearUI();
    }
}
