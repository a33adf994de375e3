/*
 * Moves the game between scenes loaded additively, running every step as a coroutine on the
 * MonoBehaviour given to init. A transition sets unloadChk, unloads the current scene, waits for
 * the flag to clear, then loads the next scene behind a loading overlay with a tip and a progress
 * bar. Trips through the dialogue scene record where they came from in flow, so dialogueEnd knows
 * whether to continue to defence or main.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneControl {
    public static bool isInit = false;

    private static MonoBehaviour m;

    private static GameObject loading;
    private static RectTransform barTransform;
    private static Image imgTip;
    private static Text textTip;
    private static string sceneName;

    private enum Flow {
        none, m2d, d2m, m2m, l2t, t2m,
        g2m, m2g, g2g,
    }
    private static Flow flow;

    public SceneControl() {
    }

    public static string getCurSceneName() {
        return sceneName;
    }

    public static void gotoFirst() {
        SceneManager.LoadScene("scLoading");
    }


    /// <summary>
    /// Must run before any load or transition. m hosts every coroutine, and the bar, tip image and
    /// tip text are found by child path under loading. The overlay starts hidden.
    /// </summary>
    public static void init(MonoBehaviour m, GameObject loading) {
        isInit = true;
        SceneControl.m = m;
        SceneControl.loading = loading;
        barTransform = loading.transform.Find("로딩-바닥/로딩-바").gameObject.GetComponent<RectTransform>();
        imgTip = loading.transform.Find("이미지/img_tip").gameObject.GetComponent<Image>();
        textTip = loading.transform.Find("로딩 설명/text_loading_msg").gameObject.GetComponent<Text>();

        hideLoading();
    }

    public static void loadMain() {
        GoogleAnalyticsV4.getInstance().LogScreen("씬-메인");
        m.StartCoroutine(loadScene("scMain"));
    }

    public static void loadDefence() {
        GoogleAnalyticsV4.getInstance().LogScreen("씬-디펜스");
        m.StartCoroutine(loadScene("scDefence"));
    }

    public static void loadDialogue() {
        m.StartCoroutine(loadScene("scDialogue"));
    }

    public static void loadTitle() {
        m.StartCoroutine(loadNoViewScene("scTitle"));
    }


    /// <summary>
    /// Shows the tip from NoticeData.getTipOne, or an empty tip when it returns null, then loads
    /// the scene additively. sceneName stays null until the load finishes, so closeCurLoadTitle
    /// does nothing mid-load.
    /// </summary>
    static IEnumerator loadScene(string name) {
        TipModel model = NoticeData.getTipOne();
        if (model == null) {
            imgTip.enabled = false;
            textTip.text = string.Empty;
        } else {
            imgTip.enabled = true;
            imgTip.sprite = model.getTipSprite();
            textTip.text = model.detail;
        }

        showLoading();
        barTransform.sizeDelta = new Vector2(0, 31);
        sceneName = null;

        AsyncOperation ao = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        while (!ao.isDone) {
            // The bar is 31 high and up to 814 wide, scaled by progress; progress 0.5 gives a
            // width of 407.
            barTransform.sizeDelta = new Vector2(ao.progress * 814, 31);
            yield return null;
        }
        sceneName = name;
        hideLoading();
    }

    /// <summary>
    /// Same additive load without the overlay or tip, used for the title.
    /// </summary>
    static IEnumerator loadNoViewScene(string name) {

        sceneName = null;

        AsyncOperation ao = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        while (!ao.isDone) {
            yield return null;
        }
        sceneName = name;
    }

    static void showLoading() {
        loading.SetActive(true);
    }

    static void hideLoading() {
        loading.SetActive(false);
    }



    public static void loadTestDefence() {
        // LoadScene without a mode replaces every loaded scene, unlike the additive loads above.
        SceneManager.LoadScene("scDefence");
    }

    public static void loadDefenceTest() {
        SceneManager.LoadScene("scDefenceTest");
    }



    /// <summary>
    /// Clears main popups only when unloading scMain, empties the texture cache before unloading
    /// and frees unused assets afterwards. Clearing unloadChk last is what lets the waiting
    /// transition continue.
    /// </summary>
    static IEnumerator unloadSceneAsync(string sceneName) {
        if(sceneName.Equals("scMain")) {
            GameView.ClearMainPopup();
        }

        TextureLoader.ClearCache();
        AsyncOperation ao = SceneManager.UnloadSceneAsync(sceneName);
        while (!ao.isDone) {
            yield return null;
        }
        Resources.UnloadUnusedAssets();
        
        sceneName = string.Empty;

        unloadChk = false;
    }


    /// <summary>
    /// Shared busy flag: a transition sets it and unloadSceneAsync clears it, while the transition
    /// polls it once per frame.
    /// </summary>
    static bool unloadChk = false;

    static IEnumerator unloadMainAndLoadDefence() {
        unloadChk = true;

        m.StartCoroutine(unloadSceneAsync("scMain"));

        while (unloadChk) {
            yield return null;
        }

        flow = Flow.m2d;

        // Story choice: a null textName goes straight to defence, and chkFirstStory returning
        // false shows the dialogue. Otherwise a true chkStorySkip shows it, first swapping in a
        // non-empty textName2, and anything else loads defence. With flow m2d, dialogueEnd loads
        // defence next.
        bool chkEnableStory = true;
        if (InterDialogue.textName == null) {
            chkEnableStory = false;
        } else if (!DataDic.chkFirstStory(InterDialogue.textName)) {
            chkEnableStory = true;
        } else if (DataDic.chkStorySkip()) {
            if (InterDialogue.textName2 != null && InterDialogue.textName2.Length > 0) {
                InterDialogue.textName = InterDialogue.textName2;
                InterDialogue.textName2 = null;
            }

            chkEnableStory = true;
        } else {
            chkEnableStory = false;
        }

        if (chkEnableStory) {
            loadDialogue();
        } else {
            loadDefence();
        }
    }

    public static void mainToDefence() {
        m.StartCoroutine(unloadMainAndLoadDefence());
    }



    static IEnumerator unloadDefenceAndLoadMain() {
        // Defence is stopped before its scene is unloaded.
        InterDefence.onDefence = false;
        Defence.uninitDefence();

        unloadChk = true;

        m.StartCoroutine(unloadSceneAsync("scDefence"));

        while (unloadChk) {
            yield return null;
        }

        flow = Flow.d2m;
        
        // Same choice as the main-to-defence path but without the textName2 swap; with flow d2m,
        // dialogueEnd then loads main.
        bool chkEnableStory = true;
        if (InterDialogue.textName == null) {
            chkEnableStory = false;
        } else if (!DataDic.chkFirstStory(InterDialogue.textName)) {
            chkEnableStory = true;
        } else if (DataDic.chkStorySkip()) {
            chkEnableStory = true;
        } else {
            chkEnableStory = false;
        }

        if (chkEnableStory) {
            loadDialogue();
        } else {
            flow = Flow.d2m;
            loadMain();
        }
    }

    public static void defenceToMain() {
        m.StartCoroutine(unloadDefenceAndLoadMain());
    }




    /// <summary>
    /// The unload happens only if the named scene is loaded. A null loadSceneName, as in
    /// unloadGacha, just unloads.
    /// </summary>
    static IEnumerator unloadSceneAndLoadNewScene(string unloadScenName, string loadSceneName) {
        if (SceneManager.GetSceneByName(unloadScenName).isLoaded) {
            unloadChk = true;
            m.StartCoroutine(unloadSceneAsync(unloadScenName));

            while (unloadChk) {
                yield return null;
            }
        }

        if (loadSceneName != null) {
            m.StartCoroutine(loadScene(loadSceneName));
        }
    }

    public static void loadGacha() {
        flow = Flow.m2g;
        m.StartCoroutine(unloadSceneAndLoadNewScene("scMain", "scGacha"));
    }

    public static void unloadGacha() {
        m.StartCoroutine(unloadSceneAndLoadNewScene("scGacha", null));
    }

    public static void gachaToMain() {
        flow = Flow.g2m;
        m.StartCoroutine(unloadSceneAndLoadNewScene("scGacha", "scMain"));
    }

    public static void dialogueSingleLoad() {
        flow = Flow.m2m;
        m.StartCoroutine(unloadSceneAndLoadNewScene("scMain", "scDialogue"));
    }

    public static void sampleDialogueSingleLoad() {
        flow = Flow.d2m;
        m.StartCoroutine(unloadSceneAndLoadNewScene("scDefence", "scDialogue"));
    }


    static IEnumerator unloadDialogeAndLoadMain() {
        // Records the story before unloading. Afterwards m2d loads defence and d2m or m2m load
        // main, while any other flow, such as m2g or g2m, loads nothing; flow is then reset to
        // none.
        DataDic.setFirstStory(InterDialogue.textName);

        unloadChk = true;
        m.StartCoroutine(unloadSceneAsync("scDialogue"));

        while (unloadChk) {
            yield return null;
        }

        switch (flow) {
            case Flow.m2d:
                loadDefence();

                break;
            case Flow.d2m:
            case Flow.m2m:
                loadMain();
                break;
        }
        flow = Flow.none;
    }

    public static void dialogueEnd() {
        m.StartCoroutine(unloadDialogeAndLoadMain());
    }

    public static void titleEnd() {
        m.StartCoroutine(unloadSceneAndLoadNewScene("scTitle", "scMain"));
    }

    public static void closeCurLoadTitle() {
        // Nothing happens before a scene finishes loading or while on scLoading. On scTitle only a
        // reload flag is set; otherwise popups are closed and the current scene is replaced by the
        // title.
        if (sceneName == null || sceneName == "scLoading")
            return;
        if (sceneName == "scTitle") {
            GameView.isReloadFirstTitle = true;
            return;
        }
        GameView.unloadAllBaseChkPopup();
        m.StartCoroutine(unloadSceneAndLoadNewScene(sceneName, "scTitle"));
    }

}
