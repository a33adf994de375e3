/*
 * Drives the gacha reveal screen. Static calls collect the drawn cards into a shared list.
 * initGacha then turns that list into a queue, result slots, thrown scroll sprites and Spine asset
 * requests keyed by each card's image. Start zooms the camera and plays the box intro, while
 * gachaPlay opens the box, throws the scrolls and pans the camera up, and iTween completion
 * callbacks chain into firstScrollOpen and showGachaResultOne. Each showGachaResultOne dequeues
 * one card, sets up the scroll, stamp, stars and name for its grade and plays the opening, and
 * playNextGachaItem advances only after isResultPlaying clears. An empty queue or a skip shows the
 * summary panel, from which the player exits or retries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.UI;

public class Gacha : MonoBehaviour
{
    #region 変数
    /// <summary>
    /// Static handle that startEffect uses to run its coroutine on this component.
    /// </summary>
    public static Gacha instance;

    /// <summary>
    /// Highest card grade; grades are expected as 1..MAX_GRADE, and setResultGrade shifts them to
    /// 0-based indices for the star sprites, effects, grade textures and name colors.
    /// </summary>
    private const int MAX_GRADE = 5;
    private const int TMP_GACHA_LENGTH = 10;
    /// <summary>
    /// Start and gachaStart shrink orthographicSize toward ZOOM_CAMERA_SIZE; after the pan to
    /// MAX_CAMERA_Y, firstScrollOpen snaps the size back to DEFAULT_CAMERA_SIZE and y to
    /// DEFAULT_CAMERA_Y.
    /// </summary>
    private const float DEFAULT_CAMERA_SIZE = 3.55f;
    private const float ZOOM_CAMERA_SIZE = 3f;
    private const float DEFAULT_CAMERA_Y = 0;

    //巻物を開いた時のカメラの位置
    private const float MAX_CAMERA_Y = 3.5f;

    /// <summary>
    /// True when the current gacha's costType is cash_item; set in initGacha before the scrolls are
    /// built, since buildScroll reads it to pick the scale and boxAnimation reads it for the shake
    /// sound.
    /// </summary>
    private bool isSpecial = false;
    /// <summary>
    /// True only while the revealed card has grade MAX_GRADE; playOpenScroll then plays the fanfare
    /// instead of the normal open sound.
    /// </summary>
    private bool isSpecialScroll = false;

    public Camera gachaCamera;

    public GameObject bgStart;
    public GameObject bgResult;
    public GameObject arrowObj;

    //ガチャ箱のOBJ
    public GameObject boxObj;
    //箱を開けた時のエフェクト
    private GameObject boxOpenEff; 
    //通常の箱のデータ
    public SkeletonDataAsset normalBox;
    //特別の箱のデータ
    public SkeletonDataAsset specialBox;
    //通常の箱のエフェクト
    public GameObject normalEffect;
    //特別の箱のエフェクト
    public GameObject specialEffect;


    //キャラカードのOBJ
    public GameObject gachaItemObject;
    //ガチャ結果表示OBJ
    public GameObject gachaResultObject;
    //キャラのスパインのOBJ
    public GameObject charSpineObj;
    //SDのスパインのOBJ
    public GameObject sdSpineObj;
    //取得した時の演出の巻物のOBJ
    public GameObject scrollObj;
    //取得時演出をした時の巻物のスパインデータ　NORMAL
    public SkeletonDataAsset normalScroll;
    //取得時演出をした時の巻物のスパインデータ　SPECIAL
    public SkeletonDataAsset specialScroll;
    //取得時演出をした時の巻物のスパインデータ　SUPERSPECIAL
    public SkeletonDataAsset superSpecialScroll;
    //通常巻物開封エフェクト
    public GameObject normalScrollOpenEff;
    //★↑とは別。特別巻物開封エフェクト
    public GameObject specialScrollOpenEff;
    //e審査済みの文字
    public GameObject sprStamp;
    //審査中のスタンプOBJ
    public GameObject stampObj;
    //審査中のスタンプスパインデータ　N
    public SkeletonDataAsset normalStamp;
    //審査中のスタンプスパインデータ　S
    public SkeletonDataAsset specialStamp;
    //審査中のスタンプスパインデータ　SS
    public SkeletonDataAsset superSpecialStamp;
    //名前の下にある文字＝レアリティかな
    public GameObject gradeObj;
    //カードの名前の表示の為の物トナル
    public TextMesh textName;
    //星OBJ
    public GameObject starObject;
    //星のスプライト　ノーマルかなんかのガチャの色でいいのかしら
    public Sprite[] sprStar;
    //星を生成したのをストックしておく場所
    private List<GameObject> starList;
    //星をもう一回生成するような時に使う物らしい
    private List<GameObject> showStarList;
    //巻物の方にくっつける、巻物が消える演出らしい
    public GameObject effectObject;
    //レアリティで変わるエフェクト
    public GameObject[] effectList;
    /// <summary>
    /// Card currently on the scroll; set by setResultItem and read by playOpenScroll to pick its
    /// timing and opening effect.
    /// </summary>
    private GachaCard currentGc;
    //巻物が生成される場所らしい
    public GameObject scrollPos;
    //巻物のスプライト　
    public Sprite sprNormalScroll;
    public Sprite sprSpecialScroll;
    public Sprite sprSuperSpecialScroll;

    //生成されたカードゴールちゃんの保管場所
    private List<GameObject> scrollList;
    //今表示してる結果カードが見える演出の奴のカードの箱？んー？
    private List<GameObject> resultItemSlot;
    //キャラのカードのリスト
    private static List<GachaCard> cardList;
    //ガチャのなんか
    private List<Sprite> gradeTexture;
    //スパインのアセットデータ　キャラ(spriteになんとかしてるので関係なし)
    private Dictionary<string, SkeletonDataAsset> charSaDict;
    //スパインのアセットデータ　SD
    private Dictionary<string, SkeletonDataAsset> sdSaDict;
    //リソースダウンロードしてる間操作をできなくしてるなんか
    private bool lockPreload = false;

    //見た目系のボタン類、上からスタート・スキップ・ネクスト・リトライ
    public Button btnStart;
    public Button btnSkip;
    public Button btnNext;
    public Button btnRetry;
    //ポイントのリトライ・ガチャの時の画像　Hard同じ
    public Image imgTryCash;
    public Image imgTryPoint;
    //ガチャの値段、　BOOKENデータから持ってくる
    public Text textPrice;

    //結果表示再生中のフラグ
    private  bool isResultPlaying = false;

    /// <summary>
    /// Animator trigger name for the arrow, chosen in initGacha from the cost type and fired by
    /// boxAnimation.
    /// </summary>
    private string arrow_anim;

    #endregion


    //結果カードのグレードによる色の違い
    private Color32[] nameColor = new Color32[]
    {
        new Color32(44, 44, 44, 255),
        new Color32(43, 85, 4, 255),
        new Color32(28, 41, 128, 255),
        new Color32(74, 29, 129, 255),
        new Color32(134, 26, 26, 255)
    };


    //ガチャの箱かな
    private Queue<GachaCard> gcQueue = new Queue<GachaCard>();

    /// <summary>
    /// Deactivates every reveal piece so each new phase starts blank; boxOpenEff is assigned in
    /// initGacha, so this must run after it.
    /// </summary>
    public void hideItemObject()
    {
        normalScrollOpenEff.SetActive(false);
        specialScrollOpenEff.SetActive(false);


        boxOpenEff.SetActive(false);
        arrowObj.SetActive(false);
        charSpineObj.SetActive(false);
        sdSpineObj.SetActive(false);
        effectObject.SetActive(false);

        bgResult.SetActive(false);

        scrollObj.SetActive(false);

        sprStamp.SetActive(false);
        stampObj.SetActive(false);

        gradeObj.SetActive(false);
        textName.gameObject.SetActive(false);

        starObject.SetActive(false);
    }

    void Start()
    {
        // initGacha must run first: it assigns boxOpenEff, which hideItemObject deactivates, and
        // fills the queue and scrolls used later.
        initGacha();
        hideItemObject();

        //ボタンの有効化消す
        btnStart.enabled = false;
        // Both buttons stay disabled until initCameraZoom re-enables btnStart and firstScrollOpen
        // re-enables btnNext.
        btnNext.enabled = false;
        SoundManager.playSound(SoundManager.Ch.BGM, "gacha");
        // Started by name so it can also be stopped by name; with duration 1 the zoom lasts one
        // second before btnStart is enabled.
        StartCoroutine("initCameraZoom", 1f);

        StartCoroutine(boxAnimation());
        btnStart.gameObject.SetActive(true);
    }

    /**
     * ガチャを引くときに最初に流すやつ
     * 箱がブルブルする
     **/
    IEnumerator boxAnimation()
    {
        // Plays init once and waits for it to finish, then loops idle and shows the arrow; the
        // shake sound plays only for the cash_item box.
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "drob_box");
        var anim =  boxObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "init", false);
        yield return new WaitForSpineAnimationComplete(anim);
        boxObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "idle", true);
        arrowObj.SetActive(true);
        arrowObj.GetComponent<Animator>().SetTrigger(arrow_anim);
        if (isSpecial)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "shake_box");
        }

    }

    //テスト
    public void testInitGacha() {
    }

    /// <summary>
    /// Loading callback that releases preLoadingAndStart's wait loop and unsubscribes itself, so it
    /// acts once per subscription.
    /// </summary>
    private void unlock() {
		lockPreload = false;
        GameView.loadingCallBack -=  unlock;
    }

	//なんか実行されるやつ
    public static void startEffect() {
        // Runs on the static instance, so that instance must be set before any call.
        instance.StartCoroutine(instance.preLoadingAndStart());
    }

    //preLoadingAndStartするやーつ
    private IEnumerator preLoadingAndStart() {
		// Subscribes and sets the flag before loading starts, so a callback fired during loading
		// still releases the loop below, which polls once per frame until unlock clears
		// lockPreload.
		GameView.loadingCallBack += unlock;
		lockPreload = true;
		TextureLoader.startLoading(1f);
        TextureLoader.loadComplete();
        while (lockPreload) {
            yield return null;
        }

        gachaStart();
        yield break;
    }

    /// <summary>
    /// Resets the screen like Start but without initGacha or BGM; the box init animation plays
    /// without waiting and without showing the arrow.
    /// </summary>
    private void gachaStart()
    {
        hideItemObject();

        //ボタンの有効化消す
        btnStart.enabled = false;
        btnNext.enabled = false;


        StartCoroutine("initCameraZoom", 1f);
        boxObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "init", false);
        btnStart.gameObject.SetActive(true);
    }

    /**
     * カードのリストのイニシャライズ
     **/
    public static void initCardList()
    {
        // Must be called before addGachaCard, which adds to this shared static list without
        // creating it; initGacha later reads the list to build the reveal.
        cardList = new List<GachaCard>();
        cardList.Clear();
    }

    /**
     * ガチャで取得したカードのマスターデータ？が
     * ガチャで取得したカード (N,X,R,SR,ER枚目)の
     * ガチャで取得したカードのリストに
     **/
    public static void addGachaCard(Card c)
    {
        // Null cards are ignored, and cards are collected only while GachaData.gachaCallback is
        // set; exitGacha clears that callback.
        if (c == null)
        {
            return;
        }

        if (GachaData.gachaCallback != null)
        {
            Card master = CardData.get(c.card_id);
            var tmpGacha = c.gacha;
            // A card with no gacha string yields one entry with count 0.
            if (tmpGacha == null || tmpGacha.Length <= 0)
            {
                master.gacha_count = 0;
                GachaCard gc = new GachaCard(master, master.gacha_count);
                cardList.Add(gc);
            }
            else
            {
                // The gacha string holds space-separated counts, and each positive count adds its
                // own entry: "3 0 2" adds entries with counts 3 and 2 and drops the 0. int.Parse
                // throws FormatException on a piece that is not a number.
                var gcArray = System.Text.RegularExpressions.Regex.Split(tmpGacha, "[ ]");
                foreach (var tmp in gcArray)
                {
                    var gacha_count = int.Parse(tmp);

                   
                    if (gacha_count > 0)
                    {
                        // The count is written onto the master card before each GachaCard is
                        // built, so the master keeps the last count added.
                        master.gacha_count = gacha_count;
                        GachaCard gc = new GachaCard(master, master.gacha_count);
                        cardList.Add(gc);
                    }
                }
            }
        }
    }

    /**
     * ゲームビューにある奴削除
     **/
    private void clearGachaData()
    {
        //強引に削除してる
        for(int i = 0; i < scrollList.Count; i++)
        {
            // Scroll sprites were created in buildScroll and are destroyed here; stars and result
            // slots are scene children, so their lists are only cleared.
            Destroy(scrollList[i]);
        }
        scrollList.Clear();

        starList.Clear();
        showStarList.Clear();

        // Clears the static card list too, so a retry or exit holds no cards until addGachaCard
        // runs again.
        cardList.Clear();
        gcQueue.Clear();

        charSaDict.Clear();
        sdSaDict.Clear();
    }

    //ガチャから出る用のやーつ
    public void exitGacha()
    {
        clearGachaData();

        // 前画面のキー
        MapData.prev_page_key = "gacha";

        // With the callback cleared, addGachaCard stops collecting cards after the player leaves.
        GachaData.setGachaCallback(null, null, null);

        //メイン画面に戻るんだよん
        SceneControl.gachaToMain();
    }

    public void retryGacha()
    {
        clearGachaData();
        // Clears this screen's data first so the next draw's cards do not mix with this one's.
        GachaLogic.reGacha();
    }

    //ガチャ画面の初期化
    //ガチャのIDをもとに必要データ読み込んだり値を入れたりを行ってるらしーい
    public void initGacha()
    {
        int gachaId = GachaLogic.lastId;
        var gacha = GachaData.get(gachaId);

        // Only cash_item counts as special: it gets the special arrow trigger, open effect and box
        // skeleton, and every other cost type gets the normal set. Initialize(true) rebuilds the
        // skeleton from the newly assigned asset.
        if (gacha.costType == "cash_item")
        {
            isSpecial = true;
            arrow_anim = "special_arrow";
            boxOpenEff = specialEffect;
            boxObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = specialBox;
            boxObj.GetComponent<SkeletonAnimation>().Initialize(true);
        }
        else
        {
            arrow_anim = "normal_arrow";
            isSpecial = false;
            boxOpenEff = normalEffect;
            boxObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = normalBox;
            boxObj.GetComponent<SkeletonAnimation>().Initialize(true);
        }

        scrollList = new List<GameObject>();
        scrollList.Clear();

        resultItemSlot = new List<GameObject>();
        resultItemSlot.Clear();
        // Every child of result_layout is a result slot; all are hidden here and re-shown only for
        // slots that get a card below. Slot i is indexed directly, so the card count must not
        // exceed the child count.
        Transform layoutTr = gachaResultObject.transform.Find("result_layout");
        for (int i = 0; i < layoutTr.childCount; i++)
        {
            var tmpObj = layoutTr.GetChild(i).gameObject;
            resultItemSlot.Add(tmpObj);
            tmpObj.SetActive(false);
        }

        starList = new List<GameObject>();
        showStarList = new List<GameObject>();
        starList.Clear();
        showStarList.Clear();
        // Star objects are the children of starObject in order; setResultGrade picks them by index
        // up to 8, so grade 5 needs nine children.
        for (int i = 0; i < starObject.transform.childCount; i++)
        {
            var tmpObj = starObject.transform.GetChild(i).gameObject;
            starList.Add(tmpObj);
            tmpObj.SetActive(false);
        }

        charSaDict = new Dictionary<string, SkeletonDataAsset>();
        charSaDict.Clear();
        sdSaDict = new Dictionary<string, SkeletonDataAsset>();
        sdSaDict.Clear();
        
        //gacha_countっていう奴でカード枚数の分な～　結果次第でレアリティとか名前とかセットするな～
        for (int i = 0;i < cardList.Count; i++)
        {
            var tmp = cardList[i].card;
            var gc = cardList[i];
            // Queue order follows cardList, so cards are revealed in the order addGachaCard added
            // them.
            gcQueue.Enqueue(gc);

            resultItemSlot[i].GetComponent<GachaCardSlot>().Build(tmp, gc.count, false);
            resultItemSlot[i].SetActive(true);


            // Scrolls are built after isSpecial was set above, so their scale matches the box
            // type.
            scrollList.Add(buildScroll(tmp.getGrade()));

            var image = CardData.getArmyModel(tmp.card_id).image;
            // Both Spine assets are requested by the card's image name, which is also passed back
            // as the dictionary key; setResultItem later looks them up by that name.
            TextureLoader.requestGachaSpineObject("ArmyBase", image, addSdToDict, image);
            TextureLoader.requestGachaSpineObject("CharMain", image, addCharToDict, image);
        }

        gradeTexture = new List<Sprite>();
        // Requests one grade sprite per grade, gacha_0 through gacha_4, into gradeTexture;
        // setResultGrade indexes it by grade minus one.
        for(int i = 0; i <MAX_GRADE; i++)
        {
            TextureLoader.request(Setting.locale_image, "gacha_" + i, ImageLoader.procSprTexture, gradeTexture, "png");
        }
        initGachaResultObject();
    }

    private void addSdToDict(SkeletonDataAsset skelData, object obj)
    {
        var key = obj as string;

        // The first asset per key wins; two cards sharing an image request it twice, and the
        // second callback is ignored instead of throwing on a duplicate Add.
        if (sdSaDict.ContainsKey(key))
        {
            return;
        }

        sdSaDict.Add(key, skelData);
    }

    /// <summary>
    /// Same first-wins rule as addSdToDict, for the character Spine assets.
    /// </summary>
    private void addCharToDict(SkeletonDataAsset skelData, object obj)
    {
        var key = obj as string;

        if (charSaDict.ContainsKey(key))
        {
            return;
        }

        charSaDict.Add(key, skelData);
    }

    public void gachaPlay()
    {
        StartCoroutine(gachaPlay_01());
    }

    /**
     * ガチャの演出開始
     **/
    IEnumerator gachaPlay_01()
    {
        // Start is disabled at once so a second tap cannot restart the sequence.
        btnStart.enabled = false;
        arrowObj.SetActive(false);
        Spine.TrackEntry anim =  boxObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "attack", false);
        boxOpenEff.SetActive(true);

        // The 0.7s pause lets the attack animation open the box before the scrolls are thrown.
        yield return new WaitForSeconds(0.7f);

        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "open_box");
        StartCoroutine(spreadScroll());

        Vector3 pos = gachaCamera.transform.position;
        pos.y = MAX_CAMERA_Y;
        
        // iTween calls firstScrollOpen by name on this GameObject when the 2s pan ends, so
        // renaming that method breaks the chain.
        iTween.MoveTo(gachaCamera.gameObject, iTween.Hash(
            "position", pos,
            "time",2f,
            "delay",0f,
            "oncomplete","firstScrollOpen",
            "oncompletetarget", gameObject
            ));
    }


    /**
     * スクロールエフェクト撒く用のやーつ
     **/
    IEnumerator spreadScroll()
    {
        GameObject[] pos = new GameObject[5];
        // Looks up scrollPos by name; its children fill pos in order, so the array holds at most
        // five of them.
        GameObject tmpObj = GameObject.Find("scrollPos");
        for(int j = 0; j < tmpObj.transform.childCount; j++)
        {
            pos[j] = tmpObj.transform.GetChild(j).gameObject;
        }

        // Each scroll is activated, spun by a random 180 to 359 degrees and lifted 10 units over
        // 2s, with starts 0.1s apart; with 10 cards the last one starts at 0.9s.
        for (int i = 0;i < scrollList.Count; i++)
        {
            GameObject gObj = scrollList[i];
            gObj.SetActive(true);
            iTween.RotateAdd(gObj, new Vector3(0f, 0f, UnityEngine.Random.Range(180, 360)), 2f);
            iTween.MoveTo(gObj, gObj.transform.position + new Vector3(0f, 10f, 0f), 2f);
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "up_scroll");
            yield return new WaitForSeconds(0.1f);
        }
    }

    /**
     * スキップされた時の再生
     **/
    public void gachaSkip()
    {
        // Stops every coroutine running on this component, including the zoom and reveal
        // coroutines, then shows the summary at once.
        StopAllCoroutines();
        showGachaResult();
    }


    /**
     * ガチャ結果を表示する巻物を作成するやつ
     **/
    public void setResultItem()
    {
        // Dequeue throws on an empty queue; showGachaResultOne calls this only when cards remain.
        GachaCard gc = gcQueue.Dequeue();

        currentGc = gc;

        string image = gc.getImage();
        string name = gc.getName();
        int grade = gc.getGrade();

        // Grade MAX_GRADE uses the super-special scroll and stamp and is the only grade marked for
        // the fanfare; MAX_GRADE-1 uses the special set, and lower grades use the normal set.
        if (grade == MAX_GRADE)
        {   
            isSpecialScroll = true;
            scrollObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = superSpecialScroll;
            scrollObj.GetComponent<SkeletonAnimation>().Initialize(true);
            stampObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = superSpecialStamp;
            stampObj.GetComponent<SkeletonAnimation>().Initialize(true);
        }
        else if (grade == MAX_GRADE - 1)
        {
            isSpecialScroll = false;
            scrollObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = specialScroll;
            scrollObj.GetComponent<SkeletonAnimation>().Initialize(true);
            stampObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = specialStamp;
            stampObj.GetComponent<SkeletonAnimation>().Initialize(true);
        }
        else
        {
            isSpecialScroll = false;
            scrollObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = normalScroll;
            scrollObj.GetComponent<SkeletonAnimation>().Initialize(true);
            stampObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = normalStamp;
            stampObj.GetComponent<SkeletonAnimation>().Initialize(true);
        }

        // The dictionary indexers throw KeyNotFoundException if this image's asset has not yet
        // arrived through addCharToDict or addSdToDict.
        charSpineObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = charSaDict[image];
        sdSpineObj.GetComponent<SkeletonAnimation>().skeletonDataAsset = sdSaDict[image];
        charSpineObj.GetComponent<SkeletonAnimation>().Initialize(true);
        sdSpineObj.GetComponent<SkeletonAnimation>().Initialize(true);

        charSpineObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "basic", true);
        sdSpineObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "idle", true);

        textName.text = name;

        // Everything is hidden after setup; playOpenScroll reveals the pieces once the scroll
        // opens.
        charSpineObj.SetActive(false);
        sdSpineObj.SetActive(false);
        textName.gameObject.SetActive(false);
        gradeObj.SetActive(false);
        sprStamp.SetActive(false);
        stampObj.SetActive(false);

        setResultGrade(grade);
    }

    /**
     * 結果カードを作るときに実行される
     * スタンプを置くね
     **/
    private void setResultGrade(int grade)
    {
        // Grades are 1-based; the decrement turns them into indices for sprStar, effectList,
        // gradeTexture and nameColor, so grade 3 uses index 2.
        grade--;
        foreach (var star in starList)
        {
            star.GetComponent<SpriteRenderer>().sprite = sprStar[grade];
            star.SetActive(false);
        }

        for (int i = 0; i < effectList.Length; i++)
        {
            effectList[i].SetActive(false);
        }
        // Only the effect matching this grade is left active.
        effectList[grade].SetActive(true);

        effectObject.SetActive(false);

        showStarList.Clear();

        //何レア、どの位置、ガチャ箱の個数、カードレアリティ
        switch (grade)
        {
            // Index g selects g+1 stars centered on slot 4 and two slots apart: slots 4-g, 4-g+2,
            // ..., 4+g. For index 2 (grade 3) that is slots 2, 4 and 6.
            case 0:  
                showStarList.Add(starList[4]); break;
            case 1: 
                showStarList.Add(starList[3]);
                showStarList.Add(starList[5]); break;
            case 2: 
                showStarList.Add(starList[2]);
                showStarList.Add(starList[4]);
                showStarList.Add(starList[6]); break;
            case 3: 
                showStarList.Add(starList[1]);
                showStarList.Add(starList[3]);
                showStarList.Add(starList[5]);
                showStarList.Add(starList[7]); break;
            case 4: 
                showStarList.Add(starList[0]);
                showStarList.Add(starList[2]);
                showStarList.Add(starList[4]);
                showStarList.Add(starList[6]);
                showStarList.Add(starList[8]); break;
        }

        for (int i = 0;i < showStarList.Count; i++)
        {
            // The chosen stars stay hidden here; playStarAppear shows them one by one.
            showStarList[i].SetActive(false);
        }

        gradeObj.GetComponent<SpriteRenderer>().sprite = gradeTexture[grade];

        textName.color = nameColor[grade];
    }


    /**
     * ガチャ結果を表示するときに流す演出
     **/
    public void playResultItem()
    {
        StartCoroutine(playOpenScroll());
    }


    /**
     * 巻物が展開されたりスタンプを置く演出
     **/
    IEnumerator playOpenScroll()
    {
        scrollObj.SetActive(true);

        float waitTime = 1f;
        float scrollWaitTime = 1f;
        // Grades MAX_GRADE-1 and up use the special opening effect and longer timing: 2s before
        // the sound and 1s more before the reveal, against 1s and 0.5s for lower grades.
        if (currentGc.getGrade() >= MAX_GRADE-1)
        {
            specialScrollOpenEff.SetActive(true);
            waitTime = 3f;
            scrollWaitTime = 2f;
        }
        else
        {
            normalScrollOpenEff.SetActive(true);
            waitTime = 1.5f;
            scrollWaitTime = 1f;
        }

        // waitTime becomes the gap after the scroll sound, so the total time before the reveal
        // keeps its original value: 3s for special grades, 1.5s otherwise.
        waitTime = waitTime - scrollWaitTime;

        //巻物が開く
        var track = scrollObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "init", false);
        yield return new WaitForSeconds(scrollWaitTime);

        if(isSpecialScroll)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "fanfare");
        }
        else
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "open_scroll");
        }

        yield return new WaitForSeconds(waitTime);

        charSpineObj.SetActive(true);
        sdSpineObj.SetActive(true);
        gradeObj.SetActive(true);

        stampObj.SetActive(true);

        textName.gameObject.SetActive(true);
        effectObject.SetActive(true);

        //スター生成
        StartCoroutine(playStarAppear());

        //審査中のスタンプが生成
        var stampAnim = stampObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "init", false);

        // The stamp sound and the stamp text come 0.5s after the reveal.
        yield return new WaitForSeconds(0.5f);

        specialScrollOpenEff.SetActive(false);
        normalScrollOpenEff.SetActive(false);
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "stamp");

        sprStamp.SetActive(true);
        yield return new WaitForSpineAnimationComplete(stampAnim);
        // Clearing the lock here, after the stamp animation completes, is what lets
        // playNextGachaItem advance to the next card.
        setPlayLock(false);
    }

    /**
     * 結果カードのグレードに合わせて流す演出
     * 結果カード一枚表示するときに使う
     **/
    IEnumerator playStarAppear()
    {
        starObject.SetActive(true);
        for (int i = 0; i < showStarList.Count; i++)
        {
            var star = showStarList[i];
            star.SetActive(true);
            // ScaleFrom starts each star at twice its scale and shrinks it to normal over 0.5s,
            // with stars starting 0.2s apart.
            iTween.ScaleFrom(star, star.transform.localScale*2f, 0.5f);
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "star");
            yield return new WaitForSeconds(0.2f);
        }
    }


    /**
     * 演出を表示した後の結果表示系の初期化っぽい
     **/
    public void initGachaResultObject()
    {
        // The summary panel stays hidden until showGachaResult.
        gachaResultObject.SetActive(false);
        //ガチャの値段を反映させるやーつー？
        int gachaId = GachaLogic.lastId;
        var gacha = GachaData.get(gachaId);

        // Shows the cost with comma grouping; the point icon is used only for the point cost type,
        // and every other type shows the cash icon.
        textPrice.text = Number.commaInt(gacha.value);
        if (gacha.costType.Equals("point"))
        {
            imgTryPoint.enabled = true;
            imgTryCash.enabled = false;
        }
        else
        {
            imgTryPoint.enabled = false;
            imgTryCash.enabled = true;
        }

        // While tutorial is 0 or less, retry is grayed and non-interactable, and the price text is
        // replaced by the localized free label.
        if (PlayerData.player.tutorial <= 0)
        {
            btnRetry.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnRetry.interactable = false;
            textPrice.text = L.get("ID_PAGE_GACHA_MSG_FREE_BTN");
        }
        else
        {
            btnRetry.GetComponent<Image>().material = null;
            btnRetry.interactable = true;
        }
    }

    /**
     * 演出が終わった時にやる奴
     **/
    public void showGachaResult()
    {
        // Reached from an empty queue or from gachaSkip; hides the reveal pieces and shows the
        // summary.
        hideItemObject();

        bgResult.SetActive(true);
        gachaResultObject.SetActive(true);
    }

    private void playStampAnim()
    {
        stampObj.SetActive(true);
        stampObj.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "init", false);
    }

    //カメラズームを動かす
    IEnumerator initCameraZoom(float duration = 0)
    {
        float time = 0;
        // Zooms linearly from the current size to ZOOM_CAMERA_SIZE, each frame removing addSize
        // times that frame's share of duration. From 3.55 over 1s, addSize is 0.55, about 0.009
        // per frame at 60fps. A duration of 0 skips the loop and enables btnStart at once.
        float addSize = gachaCamera.orthographicSize - ZOOM_CAMERA_SIZE;
        while (time < duration)
        {
            time += Time.deltaTime;
            gachaCamera.orthographicSize -= addSize * (Time.deltaTime / duration);
            yield return null;
        }

        btnStart.enabled = true;
    }

    //巻物が開く
    private void firstScrollOpen()
    {
        // Undoes the pan and zoom so the single-card reveal is framed by the default camera, then
        // enables Next.
        boxOpenEff.SetActive(false);
        btnNext.enabled = true;
        Vector3 pos = gachaCamera.transform.position;
        pos.y = DEFAULT_CAMERA_Y;
        gachaCamera.transform.position = pos;
        gachaCamera.orthographicSize = DEFAULT_CAMERA_SIZE;
        bgResult.SetActive(true);
        
        // iTween calls showGachaResultOne by name when the 0.5s scale-in of the result background
        // ends.
        iTween.ScaleFrom(bgResult, iTween.Hash(
            "scale", bgResult.transform.localScale * 1.2f,
            "time", 0.5f,
            "oncomplete", "showGachaResultOne",
            "oncompletetarget", gameObject
        ));
    }

    //動画終わったりまたは
    private void showGachaResultOne()
    {
        // Locks before starting a reveal so Next taps are ignored until playOpenScroll clears the
        // lock.
        setPlayLock(true);
        if (gcQueue.Count > 0)
        {
            setResultItem();
            playResultItem();
        }
        else
        {
            showGachaResult();
        }

    }

    public void playNextGachaItem()
    {
        // Taps made while a reveal is playing are dropped, not queued.
        if (!isResultPlaying)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click");
            showGachaResultOne();
        }
        else
        {
            return;
        }
    }

    //isResultPlayingていうフラグの操作をする
    private void setPlayLock(bool state)
    {
        isResultPlaying = state;
    }

    //何グレードかによって流す画像を変えるやつ
    private GameObject buildScroll(int grade)
    {
        // Creates a bare sprite object, rotated 90 degrees and placed at the local origin of
        // scrollPos. It is shrunk to 80% for non-special gachas and left inactive until
        // spreadScroll shows it.
        GameObject go = new GameObject();
        go.AddComponent<SpriteRenderer>();


        // Grade 5 gets the super-special sprite, grade 4 the special one and all others the normal
        // one, matching the scroll choice in setResultItem.
        if (grade == MAX_GRADE)
        { //SSだよ
            go.GetComponent<SpriteRenderer>().sprite = sprSuperSpecialScroll;
        }
        else if (grade == MAX_GRADE - 1)
        {//Sだよ
            go.GetComponent<SpriteRenderer>().sprite = sprSpecialScroll;
        }
        else
        {//Nだよ
            go.GetComponent<SpriteRenderer>().sprite = sprNormalScroll;
        }

        if (!isSpecial){
            go.transform.localScale *= 0.8f;
        }

        go.transform.localEulerAngles = new Vector3(0, 0, 90f);

        //適当に巻物放る感じのそのエフェクトの位置らへんを指定
        go.transform.SetParent(scrollPos.transform);
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.SetActive(false);

        return go;
    }

    //使ってない何かやるや～つ
    private static Sprite tmpGradeBg = new Sprite();  

}
