/*
 * Runs a story dialogue scene by preloading every character portrait as a Spine SkeletonGraphic
 * and every background texture named by DialogueMain, then playing the script one DScript entry at
 * a time. Start builds the portraits and issues the load requests, raising loadCount once per
 * request; the callbacks procCharSpine and bgTextureLoaded lower it again. playScript idles until
 * the count is zero before it shows the stage. Each entry first runs its action list (portrait
 * moves, tints, sounds, backgrounds, effects), then either types out its text and waits for a tap,
 * or performs a timed fade, wipe or pause. When nextScript returns null, or skip is called,
 * SceneControl.dialogueEnd ends the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Spine.Unity;
using Spine;
using UnityEngine.UI;

/// <summary>
/// 스토리 씬의 대화기능(탭, 원터치)을 처리하는 스크립트
/// </summary>
public class Dialogue : MonoBehaviour
{
    /// <summary>
    /// Portrait objects keyed by the script's character key, filled in Start; every portrait action
    /// indexes it directly, so an unknown key throws.
    /// </summary>
    private Dictionary<string, GameObject> portObject = new Dictionary<string, GameObject>();
    /// <summary>
    /// Background textures keyed by background name, filled only by bgTextureLoaded and read
    /// directly by the bg action.
    /// </summary>
    private Dictionary<string, Texture2D> bgDict = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Maps the same character keys as portObject to an image name, used to fetch the CardModel
    /// whose dialogue_pos gives a portrait's vertical offset.
    /// </summary>
    private Dictionary<string, string> imageNameDict = new Dictionary<string, string>();

    /// <summary>
    /// Kept so skip can stop the running playScript coroutine.
    /// </summary>
    IEnumerator coroutineHandle;

    private GameObject flameEffect;
    private Text textName;
    private Text textContents;
    private CanvasGroup stageCanvas;
    private CanvasGroup stageCanvas2;
    private GameObject nextArrow;
    private Transform portStage; //portSkeletonList
    private Vector2[] portV;
    private RawImage bgImage;
    private RectTransform maskRect1;
    private RectTransform maskRect2;
    private RawImage coverRect1;
    private GameObject objFlash;
    private Animator aniFlash;
    /// <summary>
    /// Inspector font size saved in Awake, so font_init can restore it after font_size changes.
    /// </summary>
    private int fontSize;
    /// <summary>
    /// Off-screen spot where portraits wait before being shown and return to after hide.
    /// </summary>
    private Vector2 hidePos;
    /// <summary>
    /// Y position of the contents text: the first entry when a speaker name is shown, the second
    /// when the name is empty.
    /// </summary>
    private float[] dialogePos;

    /// <summary>
    /// Number of asset requests still pending; playScript does not start the dialogue while this is
    /// above zero.
    /// </summary>
    private int loadCount = 0;

    /// <summary>
    /// 스쿨웨디 초기화
    /// </summary>
    void Awake()
    {
        //테스트 코드
        if (InterDialogue.textName == null) {
            // When no scene data was passed in, fixed sample values are filled in and the loaders
            // initialized, so the scene can be played on its own.
            InterDialogue.textName = "5_3";
            InterDialogue.textName2 = null;
            InterDialogue.playerName = "파덕";
            TextureLoader.init(this);
            SoundManager.init(this);
        }

        // Must run before Start, which reads charImageDict and bgSet from DialogueMain.
        DialogueMain.init();
        //대화(DialogueMain)가 start보다 늦게 되면 오류 발생
        textName = GameObject.Find("/캔버스/대화메인/공통/공통하단/하단/이름").GetComponent<Text>();
        textContents = GameObject.Find("/캔버스/대화메인/공통/공통하단/하단/내용").GetComponent<Text>();
        // This size is the baseline restored by font_init.
        fontSize = textContents.fontSize;

        // CanvasGroups are added at runtime so the two stage groups can be faded together through
        // their alpha.
        stageCanvas = GameObject.Find("/캔버스/대화메인/공통/공통상단").AddComponent<CanvasGroup>();
        stageCanvas2 = GameObject.Find("/캔버스/대화메인/공통/공통하단").AddComponent<CanvasGroup>();

        nextArrow = GameObject.Find("/캔버스/대화메인/공통/공통하단/하단/다음");
        portStage = GameObject.Find("/캔버스/대화메인/공통/포트").transform;
        bgImage = GameObject.Find("/캔버스/대화메인/공통/공통상단/배경마스크/배경").GetComponent<RawImage>();
        maskRect1 = GameObject.Find("/캔버스/대화메인/암막1").GetComponent<RectTransform>();
        // Both wipe masks start with zero width, so nothing is covered until a wipe_out entry
        // widens them.
        maskRect1.sizeDelta = new Vector2(0, 720);

        coverRect1 = GameObject.Find("/캔버스/대화메인/암막1/암막").GetComponent<RawImage>();

        maskRect2 = GameObject.Find("/캔버스/대화메인/암막2").GetComponent<RectTransform>();
        maskRect2.sizeDelta = new Vector2(0, 720);

        //불꽃
        flameEffect = GameObject.Find("/캔버스/대화메인/공통/공통상단/불꽃").gameObject;

        //섬광
        objFlash = GameObject.Find("/캔버스/대화메인/공통/공통하단/섬광").gameObject;

        //포트 위치 정보
        portV = new Vector2[]
        {
            new Vector2(-400, 0),
            new Vector2(0, 0),
            new Vector2(400, 0)
        };

        //대화창(?) 위치
        dialogePos = new float[]
        {
            -68f,
            -38.9f
        };

        //스파인 포트 숨기는 위치
        hidePos = new Vector2(-1200, 0);
    }

    /// <summary>
    /// 스쿨웨디 시작
    /// 동시에 비동기로 대화에 표시할 포트, 배경를 미리 로딩
    /// </summary>
    void Start()
    {
        // The stage stays invisible until playScript finds every asset loaded.
        stageCanvas.alpha = 0;
        stageCanvas2.alpha = 0;

        imageNameDict.Clear();
        // One hidden portrait object is built per character key; its Spine data arrives later
        // through procCharSpine.
        foreach (string key in DialogueMain.charImageDict.Keys)
        {
            GameObject obj = new GameObject("port");
            obj.AddComponent<SkeletonGraphic>();
            obj.transform.SetParent(portStage);

            SkeletonGraphic charSpine = obj.GetComponent<SkeletonGraphic>();
            charSpine.gameObject.SetActive(true);

            // Counted before the request is issued, and matched by the decrement in procCharSpine.
            loadCount++;
            imageNameDict.Add(key, DialogueMain.charImageDict[key]);
            //캐릭터 다이얼로그 스파인 데이터 로딩
            TextureLoader.requestObjectDialoge("CharMain", DialogueMain.charImageDict[key], procCharSpine, charSpine, true);

            //해상도별 화면 수정
            //22.8.25 안드로이드11 기본 대화창 캐릭터 위치 재설정
            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition3D = new Vector3(0, 0, 0);
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            // The pivot is at the top centre, so anchoredPosition places the portrait's top edge
            // and dialogue_pos shifts it vertically.
            rect.pivot = new Vector2(0.5f, 1f);
            // The scale is 0.6 times the card's dialogue_scale, or plain 0.6 without a model; for
            // example, a dialogue_scale of 1.5 gives 0.9.
            CardModel model = CardData.getImageCardModel(DialogueMain.charImageDict[key]);
            float scale = 0.0f;
            if (model != null)
            {
                scale = 0.6f * model.dialogue_scale;
            }
            else
            {
                scale = 0.6f;
            }
            rect.localScale = new Vector3(scale, scale, scale);
            // Portraits wait at hidePos until a show, side_in or mid_in action moves them into a
            // slot.
            rect.anchoredPosition = hidePos;
            portObject.Add(key, obj);
        }

        // Each background name is requested once, bg0D as jpg and every other as png. The name is
        // passed as callback state so bgTextureLoaded can key the texture by it.
        foreach(string key in DialogueMain.bgSet)
        {
            if (key.Equals("bg0D"))
            {
                TextureLoader.request("bg", key, bgTextureLoaded, key, "jpg");
            }
            else
            {
                TextureLoader.request("bg", key, bgTextureLoaded, key, "png");
            }
            loadCount++;
        }

        // The flame and flash effects start hidden and are toggled only by their script actions.
        flameEffect.SetActive(false);
        objFlash.SetActive(false);

        // The coroutine starts at once but only polls loadCount until every load has finished.
        coroutineHandle = playScript();
        StartCoroutine(coroutineHandle);
    }

    /// <summary>
    /// 스킵
    /// </summary>
    public void skip()
    {
        // Ends the scene through the same call playScript makes after its last entry, without
        // running the remaining entries.
        StopCoroutine(coroutineHandle);
        //배틀홈화면 추가
        SceneControl.dialogueEnd();
    }

    /// <summary>
    /// 포트 스파인 데이터 가져와 연결
    /// </summary>
    /// <param name="objSpine">스파인 데이터(SkeletonDataAsset)</param>
    /// <param name="objMaterial">스파인 마테리얼(있을 때만 적용)</param>
    /// <param name="objTarget">연결할 대상(CharImageSpine-스파인 이미지)</param>
    public void procCharSpine(object objSpine, object objMaterial, object objTarget)
    {
        // objTarget is the SkeletonGraphic passed to requestObjectDialoge in Start, so each
        // callback fills its own portrait.
        SkeletonGraphic charSpine = objTarget as SkeletonGraphic;

        //1.9.0 변경
        charSpine.skeletonDataAsset = objSpine as SkeletonDataAsset;
        if (objMaterial != null)
        {
            charSpine.material = objMaterial as Material;
        }
        // Every portrait begins looping the basic animation; show, state and hide later replace
        // track 0.
        charSpine.startingLoop = true;
        charSpine.startingAnimation = "basic";
        // Initialize(true) rebuilds the skeleton with the newly assigned data asset and starting
        // animation.
        charSpine.Initialize(true);

        //22.4.9 기본 이미지 가림 문제 수정
        charSpine.gameObject.SetActive(true);

        // Balances the increment made in Start for this portrait.
        loadCount--;
    }

    /// <summary>
    /// Load callback for backgrounds; obj is the background name from the request, and
    /// Dictionary.Add throws if the same name arrives twice.
    /// </summary>
    private void bgTextureLoaded(Texture2D tex, object obj) {
        bgDict.Add(obj as string, tex);
        loadCount--;
    }

    /// <summary>
    /// 로딩이 완료되면 대화 시작
    /// </summary>
    /// <returns>대화 연출(코루틴)</returns>
    IEnumerator playScript() {
        // Waits frame by frame until every portrait and background callback has brought loadCount
        // back to zero.
        while(loadCount > 0) {
            yield return null;
        }

        stageCanvas.alpha = 1f;
        stageCanvas2.alpha = 1f;

        DScript ds = DialogueMain.nextScript();
        // Paces the typing below: getCount's result for each frame's delta time is the number of
        // characters appended that frame.
        DeltaCount dc = new DeltaCount(0.01f);

        // Set on the frame a tap is handled. This stops one tap from both finishing the typing and
        // advancing past the line, or from also skipping the next line's typing.
        bool isClick = false;

        textContents.text = string.Empty;
        textName.text = string.Empty;

        // Scratch values shared by the motion effects: factoy is a per-step speed, calValue a
        // remaining offset, and anchPosY a portrait's vertical offset.
        float factoy = 0;
        float calValue = 0;
        float anchPosY = 0;

        while (ds != null) {

            // Actions run in list order. Those that yield (show, side_in, mid_in, hide, knock,
            // flash) hold back both later actions and the text.
            if (ds.actionList != null) {
                foreach (DScript.DAction action in ds.actionList) {
                    switch (action.type) {
                        case DScript.DAction.DActionType.show:
                            SkeletonGraphic showCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();

                            Spine.AnimationState animationState1 = showCharImage.AnimationState;
                            // show plays basic_in and waits about 0.125 seconds, since the timer
                            // grows by deltaTime times 8 up to 1; only then does it move the
                            // portrait into its slot.
                            animationState1.SetAnimation(0, "basic_in", false);

                            //포트 페이드인
                            float timeCount = 0;
                            while (timeCount < 1f) {
                                timeCount += Time.deltaTime * 8f;
                                yield return null;
                            }

                            anchPosY = 0f;
                            if (imageNameDict.ContainsKey(action.c))
                            {
                                CardModel model = CardData.getImageCardModel(imageNameDict[action.c]);
                                if (model != null)
                                {
                                    anchPosY = model.dialogue_pos;
                                }
                            }
                            // action.port is 1-based: 1, 2 and 3 select x of -400, 0 and 400, with
                            // y taken from the card's dialogue_pos or 0.
                            Vector2 newPosVector = new Vector2(portV[action.port - 1].x, anchPosY);
                            portObject[action.c].GetComponent<RectTransform>().anchoredPosition = newPosVector;

                            //포트 연출 텀
                            timeCount = 0;
                            // Holds about one second after placing the portrait before the next
                            // action runs.
                            while (timeCount < 1f) {
                                timeCount += Time.deltaTime * 1;
                                yield return null;
                            }
                            break;
                        case DScript.DAction.DActionType.state:
                            SkeletonGraphic stateCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();
                            Spine.AnimationState animationState2 = stateCharImage.AnimationState;
                            // Plays the animation named in data[0] once on track 0, replacing the
                            // current one, without waiting for it.
                            animationState2.SetAnimation(0, action.data[0], false);
                            break;
                        case DScript.DAction.DActionType.side_in:
                            // side_in slides the portraits named in data[0] and data[1] in from
                            // the left and right, with the y offset taken from the card for
                            // action.c.
                            if (action.data != null && action.data.Count > 0)
                            {
                                SkeletonGraphic leftCharImage = portObject[action.data[0]].GetComponent<SkeletonGraphic>();
                                SkeletonGraphic rightCharImage = portObject[action.data[1]].GetComponent<SkeletonGraphic>();

                                RectTransform leftCharRect = portObject[action.data[0]].GetComponent<RectTransform>();
                                RectTransform rightCahrRect = portObject[action.data[1]].GetComponent<RectTransform>();

                                anchPosY = 0f;
                                if (imageNameDict.ContainsKey(action.c))
                                {
                                    CardModel model = CardData.getImageCardModel(imageNameDict[action.c]);
                                    if (model != null)
                                    {
                                        anchPosY = model.dialogue_pos;
                                    }
                                }
                                // Both portraits start 600 units outside their end slots and are
                                // tinted gray.
                                calValue = 600;
                                leftCharRect.anchoredPosition = new Vector2(portV[0].x - calValue, anchPosY);
                                leftCharImage.color = Color.gray;
                                rightCahrRect.anchoredPosition = new Vector2(portV[2].x + calValue, anchPosY);
                                rightCharImage.color = Color.gray;

                                //이펙트 연출
                                float countTmp = 1;
                                factoy = 1.2f;
                                // Step n removes n times 1.2 units, so after n frames 0.6·n(n+1)
                                // is gone. After 31 frames 595.2 is gone and 4.8 remains; frame 32
                                // passes zero.
                                while (calValue > 0) {
                                    float minValue = countTmp * factoy;
                                    calValue -= minValue;

                                    leftCharRect.anchoredPosition = new Vector2(portV[0].x - calValue, anchPosY);
                                    rightCahrRect.anchoredPosition = new Vector2(portV[2].x + calValue, anchPosY);

                                    countTmp++;
                                    yield return null;
                                }

                                // Snaps to the exact slots because the last step overshoots past
                                // zero.
                                leftCharRect.anchoredPosition = new Vector2(portV[0].x, anchPosY);
                                rightCahrRect.anchoredPosition = new Vector2(portV[2].x, anchPosY);
                            }
                            break;
                        case DScript.DAction.DActionType.mid_in:
                            SkeletonGraphic midCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();
                            RectTransform midCharRect = portObject[action.c].GetComponent<RectTransform>();

                            anchPosY = 0f;
                            if (imageNameDict.ContainsKey(action.c))
                            {
                                CardModel model = CardData.getImageCardModel(imageNameDict[action.c]);
                                if (model != null)
                                {
                                    anchPosY = model.dialogue_pos;
                                }
                            }
                            // mid_in starts the portrait 800 units right of the centre slot,
                            // tinted gray, and slides it left.
                            calValue = 800;
                            midCharRect.anchoredPosition = new Vector2(portV[1].x + calValue, anchPosY);
                            midCharImage.color = Color.gray;

                            //이펙트 연출
                            float countTmp2 = 1;
                            factoy = 1f;
                            // Step n removes n units: after 39 frames 780 are gone, and frame 40
                            // reaches 820. The portrait is then snapped onto the centre slot.
                            while (calValue > 0) {
                                float minValue = countTmp2 * factoy;
                                calValue -= minValue;

                                midCharRect.anchoredPosition = new Vector2(portV[1].x + calValue, anchPosY);

                                countTmp2++;
                                yield return null;
                            }

                            midCharRect.anchoredPosition = new Vector2(portV[1].x, anchPosY);
                            break;
                        case DScript.DAction.DActionType.hide:
                            SkeletonGraphic hideCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();

                            Spine.AnimationState animationState3 = hideCharImage.AnimationState;
                            animationState3.SetAnimation(0, "basic_out", false);

                            // Gives basic_out 0.6 seconds to play before the text is cleared and
                            // the portrait moves off screen.
                            yield return new WaitForSeconds(0.6f);

                            textContents.text = string.Empty;
                            textName.text = string.Empty;

                            portObject[action.c].GetComponent<RectTransform>().anchoredPosition = hidePos;
                            // Resets the tint to white, since show does not set a colour and would
                            // otherwise keep a gray from dark, side_in or mid_in.
                            hideCharImage.color = new Color(1f, 1f, 1f);

                            break;
                        case DScript.DAction.DActionType.dark:
                            SkeletonGraphic darkCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();
                            darkCharImage.color = Color.gray;
                            break;
                        case DScript.DAction.DActionType.dark_all:
                            // Names without a portrait are skipped.
                            List<SkeletonGraphic> darkList = new List<SkeletonGraphic>();
                            if (action.data != null && action.data.Count > 0)
                            {
                                foreach (string name in action.data)
                                {
                                    if (portObject.ContainsKey(name))
                                    {
                                        darkList.Add(portObject[name].GetComponent<SkeletonGraphic>());
                                    }
                                }

                                foreach (SkeletonGraphic graphic in darkList)
                                {
                                    graphic.color = Color.gray;
                                }
                            }
                            break;
                        case DScript.DAction.DActionType.light_all:
                            List<SkeletonGraphic> loghtList = new List<SkeletonGraphic>();
                            if (action.data != null && action.data.Count > 0)
                            {
                                foreach (string name in action.data)
                                {
                                    loghtList.Add(portObject[name].GetComponent<SkeletonGraphic>());
                                }

                                foreach (SkeletonGraphic graphic in loghtList)
                                {
                                    // Only portraits whose red channel is below 1, such as gray
                                    // ones, are reset to white.
                                    if (graphic.color.r < 1f)
                                        graphic.color = new Color(1f, 1f, 1f);
                                }
                            }
                            break;
                        case DScript.DAction.DActionType.knock:

                            // Original positions are stored so every shaken portrait can be
                            // restored exactly afterwards.
                            Dictionary<string, RectTransform> knockDict = new Dictionary<string, RectTransform>();
                            Dictionary<string, Vector2> orgDict = new Dictionary<string, Vector2>();

                            if (action.data != null && action.data.Count > 0)
                            {
                                foreach (string name in action.data)
                                {
                                    RectTransform rect = portObject[name].GetComponent<RectTransform>();
                                    knockDict.Add(name, rect);
                                    orgDict.Add(name, rect.anchoredPosition);
                                }
                                //포트 연출
                                float knockTime = 0;
                                // knockTime reaches 1 after about 0.3 seconds. In the first half
                                // each frame moves the portraits 1 unit down, in the second half 1
                                // unit up, so at 60 fps that is roughly 9 frames each way.
                                while (knockTime < 1f)
                                {
                                    knockTime += Time.deltaTime / 0.3f;
                                    if (knockTime <= 0.5f)
                                    {
                                        foreach(RectTransform rect in knockDict.Values)
                                        {
                                            Vector2 knockPos = rect.anchoredPosition;
                                            knockPos.y -= 1f;
                                            rect.anchoredPosition = knockPos;
                                        }
                                    }
                                    else
                                    {
                                        foreach (RectTransform rect in knockDict.Values)
                                        {
                                            Vector2 knockPos = rect.anchoredPosition;
                                            knockPos.y += 1f;
                                            rect.anchoredPosition = knockPos;
                                        }
                                    }
                                    yield return null;
                                }
                                // The down and up frame counts need not match, so positions are
                                // reset from orgDict.
                                foreach(string key in knockDict.Keys)
                                {
                                    knockDict[key].anchoredPosition = orgDict[key];
                                }
                            }
                            break;
                        case DScript.DAction.DActionType.light:
                            SkeletonGraphic lightCharImage = portObject[action.c].GetComponent<SkeletonGraphic>();
                            lightCharImage.color = new Color(1, 1, 1);
                            break;
                        case DScript.DAction.DActionType.bg:
                            // The indexer throws unless the name was in bgSet and its texture has
                            // loaded.
                            bgImage.texture = bgDict[action.c];
                            bgImage.enabled = true;
                            break;
                        case DScript.DAction.DActionType.bg_off:
                            bgImage.enabled = false;
                            break;
                        case DScript.DAction.DActionType.clear_text:
                            textContents.text = string.Empty;
                            textName.text = string.Empty;
                            break;
                        case DScript.DAction.DActionType.bgm_on:
                            // action.c names the clip for the BGM channel; effect plays its clip
                            // on the UI channel instead.
                            SoundManager.playSound(SoundManager.Ch.BGM, action.c);
                            break;
                        case DScript.DAction.DActionType.bgm_off:
                            SoundManager.stopBgm();
                            break;
                        case DScript.DAction.DActionType.effect:
                            SoundManager.playSound(SoundManager.Ch.UI, action.c);
                            break;
                        case DScript.DAction.DActionType.flame_on:
                            flameEffect.SetActive(true);
                            break;
                        case DScript.DAction.DActionType.flame_off:
                            flameEffect.SetActive(false);
                            break;
                        case DScript.DAction.DActionType.flash:
                            objFlash.SetActive(true);
                            // The flash object stays active for 0.7 seconds and holds back later
                            // actions meanwhile.
                            yield return new WaitForSeconds(0.7f);
                            objFlash.SetActive(false);
                            break;
                        case DScript.DAction.DActionType.font_size:
                            // action.c is parsed as an integer size, which stays in effect until
                            // font_init.
                            textContents.fontSize = int.Parse(action.c);
                            break;
                        case DScript.DAction.DActionType.font_init:
                            textContents.fontSize = fontSize;
                            break;

                    }
                }
            }

            // Reset for each entry to the y used when a speaker name is present.
            textContents.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(181, dialogePos[0]);

            if (ds.text != null) {
                textName.text = ds.textName;
                if (ds.textName == null || ds.textName.Length <= 0) {
                    // With no speaker name, the contents text moves to dialogePos[1] instead.
                    textContents.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(181, dialogePos[1]);
                }

                // The text appears a few characters per frame. A tap while typing shows the whole
                // line at once and plays the click sound.
                int tIdx = 0;
                dc.start();

                textContents.text = string.Empty;
                nextArrow.SetActive(false);
                while (tIdx < ds.text.Length) {
                    if(!isClick && Input.GetMouseButtonDown(0)) {
                        SoundManager.playSound(SoundManager.Ch.UI, "click");
                        textContents.text = ds.text;
                        isClick = true;
                        break;
                    }
                    isClick = false;

                    int count = dc.getCount(Time.deltaTime);

                    // If the frame's count would run past the end, only one character is added,
                    // keeping Substring in range. For example, length 10, index 9 and count 3
                    // append one character.
                    if(tIdx + count > ds.text.Length) {
                        count = 1;
                    }

                    textContents.text += ds.text.Substring(tIdx, count);
                    tIdx += count;

                    yield return null;
                }


                // Once the text is complete, the arrow shows and the loop waits for a new tap to
                // advance.
                nextArrow.SetActive(true);
                while (true) {
                    // A tap that just finished the typing still has isClick set on this same
                    // frame, so it is ignored here; the flag is cleared before the next frame.
                    if (!isClick && Input.GetMouseButtonDown(0)) {
                        SoundManager.playSound(SoundManager.Ch.UI, "click");
                        isClick = true;
                        break;
                    }
                    isClick = false;

                    yield return null;
                }
            } else if (ds.wait > 0) {
                // Entries without text but with a positive wait run a timed transition, where
                // ds.wait is seconds or a speed depending on the type.
                switch(ds.waitType) {
                    case DScript.DWaitType.fin:
                        stageCanvas.alpha = 0f;
                        stageCanvas2.alpha = 0f;
                        // Alpha rises by deltaTime/wait each frame, so both groups reach full
                        // opacity after about ds.wait seconds and the loop stops.
                        while (stageCanvas.alpha < 1f) {
                            stageCanvas.alpha += Time.deltaTime / ds.wait;
                            stageCanvas2.alpha += Time.deltaTime / ds.wait;
                            yield return null;
                        }
                        break;
                    case DScript.DWaitType.fout:
                        stageCanvas.alpha = 1f;
                        stageCanvas2.alpha = 1f;
                        // fout mirrors fin, fading both groups from 1 to 0 over about ds.wait
                        // seconds.
                        while (stageCanvas.alpha > 0f) {
                            stageCanvas.alpha -= Time.deltaTime / ds.wait;
                            stageCanvas2.alpha -= Time.deltaTime / ds.wait;
                            yield return null;
                        }
                        break;
                    case DScript.DWaitType.wipe_out:
                        factoy = ds.wait;
                        float ct = 0;
                        // wipe_out opens the first mask to the full 1280x720 and darkens its cover
                        // from transparent to opaque over ds.wait seconds.
                        coverRect1.color = new Color(0, 0, 0, 0);
                        maskRect1.sizeDelta = new Vector2(1280f, 720);
                        while (ct < 1) {
                            ct += Time.deltaTime / ds.wait;
                            coverRect1.color = new Color(0, 0, 0, ct);
                            yield return null;
                        }
                        // The first mask then closes and the second opens at full width, handing
                        // the covered screen over to maskRect2 for a later wipe_in.
                        maskRect1.sizeDelta = new Vector2(0, 720);
                        coverRect1.color = new Color(0, 0, 0, 1f);
                        maskRect2.sizeDelta = new Vector2(1280f, 720);
                        break;
                    case DScript.DWaitType.wipe_in:
                        // Here ds.wait is a speed rather than a duration: a larger value shrinks
                        // the mask faster.
                        factoy = ds.wait;
                        Vector2 vecter = new Vector2(1280f, 720);
                        maskRect2.sizeDelta = vecter;
                        float tmpNum = 1280f;
                        float countTmp = 1;
                        //이펙트 연출
                        while (tmpNum > 0) {
                            // Each frame removes countTmp times factoy, and countTmp grows by 5.
                            // With wait 1 the steps are 1, 6, 11 and so on; the 23rd brings the
                            // total to 1288, so the width reaches 0 after 22 yielded frames.
                            tmpNum -= countTmp * factoy;
                            if (tmpNum > 0) {
                                vecter.x = tmpNum;
                                maskRect2.sizeDelta = vecter;
                                yield return null;
                            } else {
                                // The overshooting step sets the width to 0 without yielding,
                                // which ends the loop.
                                vecter.x = 0;
                                maskRect2.sizeDelta = vecter;
                            }
                            countTmp += 5;
                        }
                        break;
                    case DScript.DWaitType.none:
                        // none just pauses for ds.wait seconds.
                        yield return new WaitForSeconds(ds.wait);
                        break;
                }
            }

            //다음 스크립트 실행
            ds = DialogueMain.nextScript();
        }//endwhile

        //배틀홈화면 추가
        SceneControl.dialogueEnd();

    }
}
