/*
 * Plays short cut-in banners for the player side (left) and the enemy side (right), each drawing
 * from five panels found by hierarchy path in prepare. showCutScene fills the next panel in
 * rotation with the army's description. It picks a portrait, background and effect by the army's
 * image key, plays a voice clip, and starts a chain of iTween moves. Each tween's oncomplete calls
 * the next method on the static instance object: slide the panel in, slide the portrait, slide the
 * panel back after a pause, then reset the portrait and hide the panel. prepare must run, and
 * Start must have set instance, before any cut scene is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefenceCutScene : MonoBehaviour
{
    /// <summary>
    /// Set in Start and used as the oncompletetarget of every tween, so the callbacks run on this
    /// component's object.
    /// </summary>
    public static GameObject instance;
    public Sprite[] charImage;
    public Sprite[] bgColor;
    public GameObject[] playerEffect;
    public GameObject[] enemyEffect;

    /// <summary>
    /// Each side has five panels, found in prepare; the counters point to the panel the next cut
    /// scene will use.
    /// </summary>
    public static GameObject[] playerCutScene;
    public static int playerCutCount;

    public static GameObject[] enemyCutScene;
    public static int enemyCutCount;

    void Start()
    {
        instance = gameObject;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void prepare()
    {
        playerCutScene = new GameObject[5];
        enemyCutScene = new GameObject[5];
        // Every panel starts inactive; showCutScene activates the one it uses and the hide
        // callbacks deactivate it again.
        for (int i = 0; i < 5; i++)
        {
            playerCutScene[i] = GameObject.Find("캔버스/상단/컷씬/플레이어1컷씬/컷씬" + (i + 1));
            playerCutScene[i].SetActive(false);
            enemyCutScene[i] = GameObject.Find("캔버스/상단/컷씬/플레이어2컷씬/컷씬" + (i + 1));
            enemyCutScene[i].SetActive(false);
        }
        playerCutCount = 0;
        enemyCutCount = 0;
    }

    public void showEffect(bool isLeft, int colorIdx)
    {
        if (isLeft)
        {
            // Deactivating before activating makes the effect object go through enabling again
            // even when it is already active.
            playerEffect[colorIdx].SetActive(false);
            playerEffect[colorIdx].SetActive(true);
        }
        else
        {
            enemyEffect[colorIdx].SetActive(false);
            enemyEffect[colorIdx].SetActive(true);
        }
    }

    public void showCutScene(bool isLeft, ArmyModel army)
    {
        GameObject go;
        GameObject img;
        if (isLeft)
        {
            // The left side shows the player-facing description and the right side the NPC one.
            go = playerCutScene[playerCutCount];
            img = go.transform.Find("텍스트").gameObject;
            img.gameObject.GetComponent<Text>().text = army.player_desc;
        }
        else
        {
            go = enemyCutScene[enemyCutCount];
            img = go.transform.Find("텍스트").gameObject;
            img.gameObject.GetComponent<Text>().text = army.npc_desc;
        }

        int colorIdx = 0;

        // As last sibling, this panel draws over any others still animating.
        go.transform.SetAsLastSibling();
        go.SetActive(true);
        // Each branch groups image keys that share one background sprite and one effect index; the
        // inner checks choose the portrait. A key not matched by any branch falls to the final
        // default.
        if (army.image == "s4_gwanu" || army.image == "s4_s4_jangbi" || army.image == "s4_joun")
        {
            if (army.image == "s4_gwanu") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[1];
            else if (army.image == "s4_jangbi") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[8];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[10];
            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[5];
            colorIdx = 2;
        }
        else if (army.image == "s4_jojo" || army.image == "s4_heojeo" || army.image == "s1_sonkwon")
        {
            if (army.image == "s4_jojo") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[11];
            else if (army.image == "s1_sonkwon") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[19];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[15];

            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[7];
            colorIdx = 4;
        }
        else if (army.image == "s4_yubi" || army.image == "s4_hwangchung" || army.image == "s3_gwanu")
        {
            if (army.image == "s4_yubi") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[7];
            else if (army.image == "s3_gwanu") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[20];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[17];

            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[4];
            colorIdx = 3;
        }
        else if (army.image == "s4_gangyu" || army.image == "s4_samaui" || army.image == "s4_jwajwa")
        {
            if (army.image == "s4_gangyu") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[0];
            else if (army.image == "s4_samaui") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[3];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[12];

            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[6];
            colorIdx = 4;
        }
        else if(army.image == "s4_sonchaek" || army.image == "s4_juyu" || army.image == "s4_yeopo" || army.image == "s4_yukson")
        {
            if (army.image == "s4_sonchaek") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[5];
            else if (army.image == "s4_juyu") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[13];
            else if (army.image == "s4_yeopo") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[6];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[18];

            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[3];
            colorIdx = 0;
        }
        else if (army.image == "s4_songwon")
        {
            go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[4];
            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[2];
            colorIdx = 0;
        }
        else if (army.image == "s4_hahuyeon" || army.image == "s4_dongtak" || army.image == "s4_hwanggae")
        {
            if(army.image == "s4_hahuyeon") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[14];
            else if (army.image == "s4_dongtak") go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[2];
            else go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[16];
            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[1];
            colorIdx = 5;
        }
        else if (army.image == "s4_jegalryang")
        {
            go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[9];
            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[0];
            colorIdx = 1;
        }
        else
        {
            // Default: portrait 8, background 5 and effect index 2.
            go.transform.Find("이미지").GetComponent<Image>().sprite = charImage[8];
            go.transform.Find("배경").GetComponent<Image>().sprite = bgColor[5];
            colorIdx = 2;
        }
        showEffect(isLeft, colorIdx);
        // The clip name is the image key with "_voice" appended, so key k plays k_voice.
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, army.image + "_voice");
        if (isLeft)
        {
            // Left panels slide 640 units right in 0.1s, then playCutScene1 runs with the panel as
            // its parameter.
            iTween.MoveTo(go, iTween.Hash("position", go.transform.position + new Vector3(640, 0, 0), "time", 0.1f, "oncomplete", "playCutScene1", "oncompletetarget", instance, "oncompleteparams", go));
            playerCutCount = (playerCutCount + 1) % 5; //5는 컷씬 개수
        }
        else
        {
            // Right panels slide 640 units left in 0.1s, then playCutScene2 takes over.
            iTween.MoveTo(go, iTween.Hash("position", go.transform.position + new Vector3(-640, 0, 0), "time", 0.1f, "oncomplete", "playCutScene2", "oncompletetarget", instance, "oncompleteparams", go));
            enemyCutCount = (enemyCutCount + 1) % 5; //5는 컷씬 개수
        }
    }

    /// <summary>
    /// Moves the portrait 520 more units the same way over 0.2s, then hands off to returnCutScene1.
    /// </summary>
    public void playCutScene1(GameObject go)
    {
        iTween.MoveTo(go.transform.Find("이미지").gameObject, iTween.Hash("position", go.transform.Find("이미지").position + new Vector3(520, 0, 0), "time", 0.2f, "oncomplete", "returnCutScene1", "oncompletetarget", instance, "oncompleteparams", go));
    }
    public void playCutScene2(GameObject go)
    {
        // Moves the portrait 520 units left over 0.2s, then hands off to returnCutScene2.
        iTween.MoveTo(go.transform.Find("이미지").gameObject, iTween.Hash("position", go.transform.Find("이미지").position + new Vector3(-520, 0, 0), "time", 0.2f, "oncomplete", "returnCutScene2", "oncompletetarget", instance, "oncompleteparams", go));
    }

    public void returnCutScene1(GameObject go)
    {
        // Waits 1 second, then slides the panel back 640 units over 0.2s and calls hideCutScene1.
        iTween.MoveTo(go, iTween.Hash("position", go.transform.position - new Vector3(640, 0, 0), "time", 0.2f, "delay", 1, "oncomplete", "hideCutScene1", "oncompletetarget", instance, "oncompleteparams", go));
    }

    public void returnCutScene2(GameObject go)
    {
        // Undoes the earlier -640 shift after a 1-second pause, then calls hideCutScene2.
        iTween.MoveTo(go, iTween.Hash("position", go.transform.position + new Vector3(640, 0, 0), "time", 0.2f, "delay", 1, "oncomplete", "hideCutScene2", "oncompletetarget", instance, "oncompleteparams", go));
    }

    public void hideCutScene1(GameObject go)
    {
        // Undoes the portrait's 520-unit offset before hiding, so the panel has its starting
        // layout when the rotation reuses it.
        go.transform.Find("이미지").position -= new Vector3(520, 0, 0);
        go.SetActive(false);
    }

    public void hideCutScene2(GameObject go)
    {
        // Undoes the portrait's -520 offset so the panel can be reused from its starting layout.
        go.transform.Find("이미지").position += new Vector3(520, 0, 0);
        go.SetActive(false);
    }
}
