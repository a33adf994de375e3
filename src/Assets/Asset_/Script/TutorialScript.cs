/*
 * Plays a tutorial script for a quest: a leader character slides in, then the script's lines are
 * shown one click at a time. Build picks the script from the quest state and loads the Spine
 * character through TextureLoader. startAni runs the slide and waits until every line has been
 * shown. onEnd then clears the view, calls the Quest2Data callbacks and starts any quest queued
 * with setNextScript. Quest2Data.scriptOn stays true until that end step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class TutorialScript : MonoBehaviour
{
    public SkeletonGraphic charView;

    public GameObject objDialog;
    public Text textDetail;
    public GameObject objCover;
    public Button btnSkip;

    /// <summary>
    /// Holds a single quest to run after the current script ends, and a later setNextScript call
    /// replaces it.
    /// </summary>
    private Quest2 nextQuest;
    private bool openType = false;
    private bool chkLoadedSpine = false;

    private ScriptQuestModel scriptModel;
    private Queue<string> msgQueue;
    /// <summary>
    /// Keeps startAni waiting until onClick finds the queue empty.
    /// </summary>
    private bool msgLock = true;


    void Awake() {

        GameView.registerTutorialScript(this);
    }

    public void Clear() {
        this.charView.gameObject.SetActive(false);

        objDialog.SetActive(false);

        this.textDetail.text = string.Empty;

        btnSkip.gameObject.SetActive(false);

        objCover.SetActive(false);
    }

    public void setNextScript(Quest2 quest)
    {
        this.nextQuest = quest;
    }
    
    void unlockSpineLoad()
    {
        this.chkLoadedSpine = true;
    }

    public void Build(Quest2 quest, bool openPopup = false)
    {
        this.openType = openPopup;

        this.scriptModel = null;

        if (quest == null)
        {
            return;
        }

        Quest2Data.scriptOn = true;

        // States 1 and 2 take script1 or script2 from the quest itself. States 3 and 4 take them
        // from the group model found by group_id. Any other state leaves no script and goes to the
        // short end delay.
        if (quest.state == 1)
        {
            this.scriptModel = Quest2Data.getScriptQuestModel(quest.script1);
        }
        else if (quest.state == 2)
        {
            this.scriptModel = Quest2Data.getScriptQuestModel(quest.script2);
        }
        else if (quest.state == 3)
        {
            Quest2Model grpModel = Quest2Data.getModelOne(quest.group_id);

            this.scriptModel = Quest2Data.getScriptQuestModel(grpModel.script1);
        }
        else if (quest.state == 4)
        {
            Quest2Model grpModel = Quest2Data.getModelOne(quest.group_id);

            this.scriptModel = Quest2Data.getScriptQuestModel(grpModel.script2);
        }

        if (this.scriptModel != null)
        {
            this.chkLoadedSpine = false;

            msgQueue = scriptModel.getMsgQueue();

            // Starts the character off-screen at x = -600, and startAni moves it to 0.
            this.charView.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-600, 0);

            TextureLoader.reqCount += 1;
            TextureLoader.requestObjectDialoge("CharLeader", this.scriptModel.image, this.procCharSpineLeader, this.charView, false);
            // The flag is set right after the request, so startAni does not wait for
            // procCharSpineLeader to run.
            this.chkLoadedSpine = true;

            StartCoroutine(startAni(quest));
        }
        else
        {
            StartCoroutine(endDelay());
        }
    }

    /// <summary>
    /// Load callback: it assigns the skeleton data and the optional material, restarts the skeleton
    /// on a looping idle animation, shows it, and lowers reqCount to balance the increment in
    /// Build.
    /// </summary>
    void procCharSpineLeader(object objSpine, object objMaterial, object objTarget)
    {
        SkeletonGraphic target = objTarget as SkeletonGraphic;
        target.skeletonDataAsset = objSpine as SkeletonDataAsset;

        if (objMaterial != null)
        {
            target.material = objMaterial as Material;
        }

        target.startingLoop = true;
        target.startingAnimation = "idle";
        target.Initialize(true);

        target.gameObject.SetActive(true);

        TextureLoader.reqCount -= 1;
    }

    /// <summary>
    /// For a quest with no script, this waits 0.2 s and then runs the same end steps as onEnd.
    /// </summary>
    IEnumerator endDelay()
    {
        yield return new WaitForSeconds(0.2f);

        this.Clear();

        if (Quest2Data.mainPageShowChar != null)
        {
            Quest2Data.mainPageShowChar();

            if (Quest2Data.tutoDoChkComplete != null)
            {
                Quest2Data.tutoDoChkComplete();
            }
        }

        Quest2Data.scriptOn = false;

        if (this.nextQuest != null)
        {
            this.Build(this.nextQuest);
            this.nextQuest = null;
        }
    }

    IEnumerator startAni(Quest2 quest)
    {
        while (!this.chkLoadedSpine)
        {
            yield return null;
        }

        this.objCover.SetActive(true);

        float tmpNum = -600f;

        while (tmpNum < 0f)
        {
            // Moves 1200 units per second, so the 600-unit slide takes about half a second. Any
            // overshoot is clamped to 0 before the loop ends.
            tmpNum += (Time.deltaTime * 600f * 2f);

            if (tmpNum > 0f)
            {
                tmpNum = 0f;
                this.charView.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmpNum, 0f);
                break;
            }
            this.charView.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmpNum, 0f);

            yield return null;
        }

        this.objDialog.SetActive(true);

        this.onViewMsg();
        
        this.msgLock = true;
        while (this.msgLock)
        {
            yield return null;
        }
        this.onEnd();
    }

    void onEnd() 
    {
        this.Clear();

        // tutoDoChkComplete is called only when mainPageShowChar is set.
        if (Quest2Data.mainPageShowChar != null)
        {
            Quest2Data.mainPageShowChar();

            if (Quest2Data.tutoDoChkComplete != null)
            {
                Quest2Data.tutoDoChkComplete();
            }
        }

        Quest2Data.scriptOn = false;

        // nextQuest is cleared after Build starts the next script. That script's end step runs
        // only after a yield, by which time nextQuest is already null.
        if (this.nextQuest != null)
        {
            this.Build(this.nextQuest);
            this.nextQuest = null;
        }
    }

    void onViewMsg()
    {
        if (msgQueue.Count > 0)
        {
            string strDetail = msgQueue.Dequeue();
            this.textDetail.text = strDetail;

            btnSkip.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each click shows the next line. A click on an empty queue releases msgLock so startAni can
    /// finish.
    /// </summary>
    public void onClick()
    {
        if (msgQueue.Count > 0)
        {
            onViewMsg();
        } else
        {
            msgLock = false;
        }
    }

}
