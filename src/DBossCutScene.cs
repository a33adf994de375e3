/*
 * Plays a full-screen boss introduction during defence play, one at a time. Callers run prepare,
 * then showCutScene. It either plays the scene at once or queues it behind the one on screen. Each
 * scene pauses DefenceMain, loads the boss art and text onto a cut-scene object, slides its parts
 * in and shows a colour effect. A delayed iTween fade then calls returnCutScene1, which plays the
 * next queued boss or hides the scene, clears isCutPlaying and sets the game back to Play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class DBossCutScene : MonoBehaviour {

    /// <summary>
    /// Set in Start and passed to iTween as the oncomplete target, so returnCutScene1 is invoked on
    /// this object.
    /// </summary>
    public static GameObject instance;

    /// <summary>
    /// With a value of 1, cutCount wraps back to 0 after every scene, so bossCutScene[0] is reused
    /// each time.
    /// </summary>
    private const int MAX_SCENE = 1;
    public Dictionary<string, RawImage> imgDict;
    public Dictionary<string, RawImage> bgDict;
    public Dictionary<string, RawImage> nameBgDict;
    public GameObject[] bossCutScene;
    public GameObject[] bossColorEffect;
    GameObject currentColorEffect;
    /// <summary>
    /// Index into bossCutScene for the next scene to play; prepare resets it to 0.
    /// </summary>
    public static int cutCount;
    /// <summary>
    /// Bosses that arrived while a scene was playing. returnCutScene1 drains it one per fade
    /// completion.
    /// </summary>
    public Queue<ArmyModel> queue;
    private bool isCutPlaying = false;

    void Start() {
        instance = gameObject;
        queue = new Queue<ArmyModel>();
    }

    /// <summary>
    /// Needs bossCutScene to hold at least MAX_SCENE entries.
    /// </summary>
    public void prepare() {
        for (int i = 0; i < MAX_SCENE; i++) {
            bossCutScene[i].SetActive(false);
        }
        imgDict = new Dictionary<string, RawImage>();
        bgDict = new Dictionary<string, RawImage> ();
        nameBgDict = new Dictionary<string, RawImage> ();

        imgDict.Clear();
        bgDict.Clear();
        nameBgDict.Clear();

        cutCount = 0;
    }

    //현재 스테이지에 등장 가능한 보스카드 정보 미리 세팅.
    public void initBossCutScene(GameObject go, ArmyModel army) {
        string imgName = army.image;
        string color = getColor (imgName);
        TextureLoader.request("BossBase", army.image, bossImageLoaded, go.transform.Find ("이미지").gameObject, "png");
        TextureLoader.request("BossEtc", color + "_back", bossImageLoaded, go.transform.Find ("배경").gameObject, "png");
        TextureLoader.request("BossEtc", color + "_title", bossImageLoaded, go.transform.Find ("이름백판").gameObject, "png");

        go.transform.Find ("보스 이름").GetComponent<Text>().text = CardData.getModel(army.id).name1;
        go.transform.Find ("멘트").GetComponent<Text>().text = army.npc_desc;
    }

    /// <summary>
    /// Maps a boss image name to the prefix of its BossEtc textures. Any name not listed falls
    /// through to "violet".
    /// </summary>
    public string getColor(string name)
    {
        string color = string.Empty;

        if (name == "s4_giryeong" || name == "s4_janghap" || name == "s4_jangryo")
        {
            color = "blue";
        }
        else if (name == "s4_gwanu" || name == "s4_jangbi" || name == "s4_joun" || name == "s4_seoseo" || name == "s4_yubi" || name == "s4_hwangchung")
        {
            color = "green";
        }
        else if (name == "s4_gongsonchan" || name == "s4_jeonpung" || name == "s4_jutae" || name == "s4_juyu" || name == "s4_songwon" || name == "s4_yeopo" || name == "s4_yukson")
        {
            color = "red";
        }
        else if (name == "s4_dongtak" || name == "s4_gosun" || name == "s4_hwanggae" || name == "s4_hwaung" || name == "s4_iyu" || name == "s4_yeomong")
        {
            color = "violet";
        }
        else if (name == "s4_anryang" || name == "s4_gamnyeong" || name == "s4_janggak" || name == "s4_munchu" || name == "s4_wonso" || name == "s4_wonsul")
        {
            color = "yellow";
        }
        else
        {
            color = "violet";
        }
        return color;
    }

    /// <summary>
    /// Index into bossColorEffect for the same groups as getColor: red 0, yellow 1, green 2, blue
    /// 3, violet 4, and 5 for any unlisted name. bossColorEffect therefore needs six entries.
    /// </summary>
    private int getColorIdx(string name)
    {
        int idx = 0;

        if (name == "s4_giryeong" || name == "s4_janghap" || name == "s4_jangryo")
        {
            idx = 3;
        }
        else if (name == "s4_gwanu" || name == "s4_jangbi" || name == "s4_joun" || name == "s4_seoseo" || name == "s4_yubi" || name == "s4_hwangchung")
        {
            idx = 2;
        }
        else if (name == "s4_gongsonchan" || name == "s4_jeonpung" || name == "s4_jutae" || name == "s4_juyu" || name == "s4_songwon" || name == "s4_yeopo" || name == "s4_yukson")
        {
            idx = 0;
        }
        else if (name == "s4_dongtak" || name == "s4_gosun" || name == "s4_hwanggae" || name == "s4_hwaung" || name == "s4_iyu" || name == "s4_yeomong")
        {
            idx = 4;
        }
        else if (name == "s4_anryang" || name == "s4_gamnyeong" || name == "s4_janggak" || name == "s4_munchu" || name == "s4_wonso" || name == "s4_wonsul")
        {
            idx = 1;
        }
        else
        {
            idx = 5;
        }
        return idx;
    }

    /// <summary>
    /// Texture callback. It expects identifier to be the child GameObject passed to
    /// TextureLoader.request in initBossCutScene, and that child must carry a RawImage.
    /// </summary>
    private static void bossImageLoaded(Texture2D tex, object identifier)
    {
        GameObject go = identifier as GameObject;
        go.GetComponent<RawImage>().texture = tex;
    }


    /// <summary>
    /// While a scene is on screen, later bosses wait in the queue instead of interrupting it.
    /// </summary>
    public void showCutScene(ArmyModel army)
    {
        if (!isCutPlaying)
        {
            playCutScene(army);
        }
        else
        {
            queue.Enqueue(army);
        }
    }

    private void playCutScene(ArmyModel army)
    {
        // The game stays paused from here until returnCutScene1 finds the queue empty.
        DefenceMain.state = DefenceMain.DefenceState.Pause;
        isCutPlaying = true;
        GameObject cg = bossCutScene[cutCount];
        // Draws the cut scene above its sibling UI.
        cg.transform.SetAsLastSibling();
        initBossCutScene(cg, army);
        cg.SetActive(true);
        Vector3 orgPos = cg.transform.position;
        iTween.FadeFrom(cg.transform.Find("배경").gameObject, 1.0f, 0.5f);
        // The MoveFrom calls start the text parts 1280 units to the left and the image 1280 units
        // to the right, then slide each one back to its own position over 0.5s.
        iTween.MoveFrom(cg.transform.Find("멘트").gameObject, cg.transform.Find("멘트").position - new Vector3(1280.0f, 0.0f, 0.0f), 0.5f);
        iTween.MoveFrom(cg.transform.Find("보스 이름").gameObject, cg.transform.Find("보스 이름").position - new Vector3(1280.0f, 0.0f, 0.0f), 0.5f);
        iTween.MoveFrom(cg.transform.Find("이름백판").gameObject, cg.transform.Find("이름백판").position - new Vector3(1280.0f, 0.0f, 0.0f), 0.5f);
        iTween.MoveFrom(cg.transform.Find("보스헤더").gameObject, cg.transform.Find("보스헤더").position - new Vector3(1280.0f, 0.0f, 0.0f), 0.5f);
        iTween.MoveFrom(cg.transform.Find("이미지").gameObject, iTween.Hash("position", cg.transform.Find("이미지").position + new Vector3(1280.0f, 0.0f, 0.0f), "time", 0.5f));


        showColorEffect(getColorIdx(army.image));
        // Starts the timed fade whose completion ends this scene.
        playCutScene1(cg);
        cutCount = (cutCount + 1) % MAX_SCENE;

        // Any other BGM is stopped before the boss voice plays, while boss battle music keeps
        // running.
        if (!SoundManager.isPlayingNow("bossbattle"))
        {
            SoundManager.stopBgm();
        }

        SoundManager.playDefenceEffect(SoundManager.Ch.UI, army.image + "_voice");
    }

    public void showColorEffect(int colorIdx)
    {
        // Stored so returnCutScene1 can turn off the same effect.
        currentColorEffect = bossColorEffect[colorIdx];
        currentColorEffect.SetActive(true);
    }

    public void playCutScene1(GameObject go) {
        // The fade waits 1s, runs 0.5s, then calls returnCutScene1 with go. The scene therefore
        // stays up for about 1.5s.
        iTween.FadeFrom (go.transform.Find ("배경").gameObject, iTween.Hash ("alpha", 1.0f, "delay", 1.0f, "time", 0.5f,
            "oncomplete", "returnCutScene1", "oncompletetarget", DBossCutScene.instance, "oncompleteparams", go));
    }

    public void returnCutScene1(GameObject go)
    {
        currentColorEffect.SetActive(false);
        // A queued boss starts straight away without unpausing, so the state stays Pause across
        // back-to-back scenes.
        if (queue.Count > 0)
        {
            playCutScene(queue.Dequeue());
        }
        else
        {
            go.SetActive(false);

            isCutPlaying = false;
            DefenceMain.state = DefenceMain.DefenceState.Play;
            if (!SoundManager.isPlayingNow("bossbattle"))
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.BGM, "bossbattle");
            }
        }
    }

}
