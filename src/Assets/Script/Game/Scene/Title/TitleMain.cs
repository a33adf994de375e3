/*
 * Runs the title screen: Awake binds UI elements by scene path, and Start picks the locale
 * background and launches loadProcess. loadProcess waits on the agreement popup, a tap and a
 * login-info request, then hands over to loadStart. loadStart signs in to Google Play Games, runs
 * the server login stages, downloads missing asset bundles and then ends the title scene. Each
 * stage sets processLock, passes unlock to an asynchronous step as its callback, and polls the
 * lock once per frame. Error popups call reSetFlag, and the loops that check
 * GameView.isReloadFirstTitle call reStart, which replays the flow from loadProcess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

public class TitleMain : MonoBehaviour
{
    /// <summary>
    /// Korean and Japanese title backgrounds; Start enables the Korean one when Setting.locale is
    /// KO and the Japanese one otherwise.
    /// </summary>
    private Image imgBgJp;
    private Image imgBgKor;
    private GameObject objTouch;
    private GameObject objLoading;

    private Text textVersion;
    private Text textCopy;
    private Text textLoadingMsg;

    private RawImage imgGauge;
    /// <summary>
    /// Reused size for the gauge mask: y stays 31 and x is the fill width, grown up to 800 while
    /// waiting on the server, or set to 814 times download progress during bundle loads.
    /// </summary>
    private Vector2 sizeVector = new Vector2();
    private RectTransform rectTransform;

    private Text textTouch;

    /// <summary>
    /// Gate shared by the coroutines and callbacks: a stage sets it true, starts async work with
    /// unlock as the callback, and spins until it clears.
    /// </summary>
    private bool processLock = false;

    void Awake()
    {
        // A null version is taken as the first pass through this scene, so the loaders are
        // initialised only then.
        if (Setting.version == null)
        {
            TextureLoader.init(this);
            SoundManager.init(this);
        }
        // Lookups use fixed hierarchy paths; if any of these objects is renamed, Find returns null
        // and GetComponent throws.
        this.imgBgJp = GameObject.Find("/메인/타이틀/배경/img_bg_jp").GetComponent<Image>();
        this.imgBgKor = GameObject.Find("/메인/타이틀/배경/img_bg_ko").GetComponent<Image>();

        this.objTouch = GameObject.Find("/메인/타이틀/선택");
        this.objLoading = GameObject.Find("/메인/타이틀/하단게이지부분");

        this.textVersion = GameObject.Find("/메인/타이틀/텍스트/text_version").GetComponent<Text>();
        this.textCopy = GameObject.Find("/메인/타이틀/텍스트/text_copyright").GetComponent<Text>();
        this.textLoadingMsg = GameObject.Find("/메인/타이틀/하단게이지부분/텍스트/text_loading_msg").GetComponent<Text>();

        this.imgGauge = GameObject.Find("/메인/타이틀/하단게이지부분/게이지/mask/img_gauge").GetComponent<RawImage>();
        this.rectTransform = GameObject.Find("/메인/타이틀/하단게이지부분/게이지/mask").GetComponent<RectTransform>();

        this.textTouch = GameObject.Find("/메인/타이틀/선택/text_touch").GetComponent<Text>();
    }

    void Start()
    {
        if (Setting.locale.Equals("KO"))
        {
            this.imgBgJp.enabled = false;
            this.imgBgKor.enabled = true;
        }
        else
        {
            this.imgBgJp.enabled = true;
            this.imgBgKor.enabled = false;
        }
        SoundManager.playSound(SoundManager.Ch.BGM, "title");

        // Both panels are hidden before the touch panel is shown again with the loading text.
        this.Clear();
        
        this.textTouch.text = "Now Loading";
        this.textVersion.text = "version " + Setting.version;
        this.objTouch.SetActive(true);

        StartCoroutine(this.loadProcess());
    }

    void unlock()
    {
        this.processLock = false;
    }

    void Clear()
    {
        this.objTouch.SetActive(false);
        this.objLoading.SetActive(false);
    }

    /// <summary>
    /// Same as Start but without the background choice; the wait loops call it when
    /// GameView.isReloadFirstTitle is set, and it starts a fresh loadProcess.
    /// </summary>
    void reStart()
    {
        SoundManager.playSound(SoundManager.Ch.BGM, "title");

        this.Clear();

        this.textTouch.text = "Now Loading";
        this.textVersion.text = "version " + Setting.version;
        this.objTouch.SetActive(true);

        StartCoroutine(this.loadProcess());
    }

    IEnumerator loadProcess()
    {
        // Cleared here so the flag that triggered a restart does not trigger another one in the
        // new pass.
        GameView.isReloadFirstTitle = false;

        // Without the first agreement, the agree popup's callback releases the lock, and the loop
        // below waits until then.
        if (DataDic.chkAgree1() == false)
        {
            this.processLock = true;
            GameView.loadPopupSimple("agree", new Action(unlock), 0);
        }
        else
        {
            this.processLock = false;
        }
        while (this.processLock)
        {
            if (GameView.isReloadFirstTitle)
            {
                this.reStart();
                yield break;
            }
            yield return null;
        }
        

        this.textTouch.text = "Touch to Start";

        // Waits for a click or tap that starts in the current frame; a press already held from
        // before does not count.
        while (Input.GetMouseButtonDown(0) == false)
        {
            yield return null;
        }
        

        // StartCoroutine runs the request only up to its first yield on the download, so the lock
        // set on the next line is in place before procLoginInfo can unlock it.
        StartCoroutine(RequestLoingInfoInfo());
        this.processLock = true;
        while (this.processLock)
        {
            if (GameView.isReloadFirstTitle)
            {
                this.reStart();
                yield break;
            }
            yield return null;
        }
        StartCoroutine(this.loadStart());
    }

    /// <summary>
    /// Used as a popup close callback and on download errors; the wait loops poll this flag and
    /// restart the title flow.
    /// </summary>
    private void reSetFlag()
    {
        GameView.isReloadFirstTitle = true;
    }


    /// <summary>
    /// Fetches the login info; any transport error shows the maintenance notice, and closing it
    /// restarts the flow.
    /// </summary>
    private IEnumerator RequestLoingInfoInfo()
    {
        WWW www = new WWW(Setting.requestLoginUrl);
        yield return www;

        if (www.error == null)
        {
            string html = www.text;
            this.procLoginInfo(html);
        }
        else
        {
            GameView.loadPopupSimple("Base", "お知らせ", "メンテナンス時間です。", new Action(reSetFlag));
        }

    }

    /// <summary>
    /// The first character is a status flag and the rest is the payload. For example, 1 followed by
    /// a URL stores that URL as the base game URL, initialises Comm with it and unlocks. Any other
    /// flag shows the payload as a notice, and closing it sets the reload flag.
    /// </summary>
    private void procLoginInfo(string info)
    {
        char flag = info.ToCharArray()[0];

        if (flag == '1')
        {
            Setting.baseGameUrl = info.Substring(1);
            Comm.initUrl(Setting.baseGameUrl);
            this.unlock();
        }
        else
        {
            GameView.loadPopupSimple("Base", "お知らせ", info.Substring(1), new Action(reSetFlag));
        }
    }


    /// <summary>
    /// Accepts a local user id longer than two characters after trimming and stores it with the
    /// user name as URL-escaped JSON, with platform none; otherwise it shows a notice. Both paths
    /// unlock.
    /// </summary>
    void HandelGamecenterLogin()
    {
        if (Social.localUser.id != null && Social.localUser.id.Trim().Length > 2)
        {
            Setting.userData = WWW.EscapeURL("{\"id\":\"" + Social.localUser.id + "\", \"name\":\"" + Social.localUser.userName + "\"}");
            Setting.platform = "none";

            this.unlock();
        }
        else
        {
            GameView.showVolatile("データの保存のためにはゲームセンターの連動をしてください。");
            this.unlock();
        }
    }

    void reAuth()
    {
        StartCoroutine(authReStart());
    }

    /// <summary>
    /// Retries sign-in: an already authenticated session goes straight to the handler with success,
    /// otherwise Authenticate calls the handler back with the result.
    /// </summary>
    IEnumerator authReStart()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            this.HandleGooglegamesLogin(true);
        }
        else
        {
            PlayGamesPlatform.Instance.Authenticate(this.HandleGooglegamesLogin);
        }

        yield return null;        
    }

    /// <summary>
    /// On success, stores the Play Games id and display name as URL-escaped JSON with platform
    /// googlegames and releases the lock. On failure, it asks whether to retry: retry calls reAuth,
    /// and the other choice unlocks without setting user data.
    /// </summary>
    void HandleGooglegamesLogin(bool success)
    {
        if (success)
        {
            Setting.userData = WWW.EscapeURL("{\"id\":\"" + PlayGamesPlatform.Instance.GetUserId() + "\", \"name\":\"" + PlayGamesPlatform.Instance.GetUserDisplayName() + "\"}");
            Setting.platform = "googlegames";

            this.processLock = false;
        }
        else
        {
            GameView.loadPopupSimple("Decision", "お知らせ", "アカウント連携に失敗しました。 再試行しますか。", new Action(this.reAuth), new Action(this.unlock));
        }
    }



    IEnumerator loadStart()
    {
        // Switches to the gauge panel and empties the gauge, giving width 0 and height 31.
        this.showLoading();

        this.sizeVector.x = 0;
        this.sizeVector.y = 31;
        this.rectTransform.sizeDelta = this.sizeVector;

        this.processLock = true;

        this.textLoadingMsg.text = "武将たちを呼び出し中です";


        this.processLock = true;
        // Activate runs before the authentication check; the wait below ends only when
        // HandleGooglegamesLogin or the retry popup releases the lock.
        PlayGamesPlatform.Activate();
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            this.HandleGooglegamesLogin(true);
        }
        else
        {
            PlayGamesPlatform.Instance.Authenticate(this.HandleGooglegamesLogin);
        }

        while (this.processLock)
        {
            yield return null;
        }
        

        // The lock is set before the server call starts, so an immediate callback's unlock is not
        // overwritten.
        this.processLock = true;
        GameServer.startLoginProcess(this.unlock);

        if (Setting.locale.Equals("KO"))
        {
            this.textLoadingMsg.text = "클라이언트 정보를 가져오는 중입니다.";
        }
        else
        {
            this.textLoadingMsg.text = "クライアント情報をロードしています。";
        }

        this.sizeVector.x = 0;
        this.rectTransform.sizeDelta = this.sizeVector;
        // Fake progress at 0.8 per frame: the bar reaches the 800 cap after 1000 frames and holds
        // there until the login callback unlocks.
        while (this.processLock)
        {
            this.sizeVector.x += 0.8f;
            if (this.sizeVector.x > 800)
            {
                this.sizeVector.x = 800;
            }
            this.rectTransform.sizeDelta = this.sizeVector;
            if (GameView.isReloadFirstTitle)
            {
                this.reStart();
                yield break;
            }
            yield return null;
        }

        // Bundles are downloaded once per run. The flag is set only after preLoadCoroutine has
        // called unlock, because its error path leaves the lock set and the reload check restarts
        // instead.
        if (TextureLoader.chkAssetBundleLoaded == false)
        {
            this.processLock = true;
            StartCoroutine(this.preLoadCoroutine(unlock));

            while (processLock)
            {
                if (GameView.isReloadFirstTitle)
                {
                    this.reStart();
                    yield break;
                }
                yield return null;
            }

            TextureLoader.chkAssetBundleLoaded = true;
        }

        this.processLock = true;
        
        // Second server stage, using the same lock-and-wait pattern as the client info load above.
        GameServer.startUserLogin(this.unlock);


        if (Setting.locale.Equals("KO"))
        {
            this.textTouch.text = "유저 정보를 로드하는 중입니다.";
        }
        else
        {
            this.textTouch.text = "ユーザ情報をロードしています。";
        }

        this.sizeVector.x = 0;
        this.rectTransform.sizeDelta = this.sizeVector;
        while (this.processLock)
        {
            this.sizeVector.x += 0.8f;
            if (this.sizeVector.x > 800)
            {
                this.sizeVector.x = 800;
            }
            this.rectTransform.sizeDelta = this.sizeVector;
            if (GameView.isReloadFirstTitle)
            {
                this.reStart();
                yield break;
            }
            yield return null;
        }

        // Both login stages and the bundle check are done at this point; loadScene hands off to
        // SceneControl.titleEnd.
        StartCoroutine(this.loadScene());
        yield return null;
    }


    /// <summary>
    /// Downloads each bundle in Game.AssetBundleKeys, using the cached copy when its version in
    /// Game.AssetBundleVer matches, and registers it with TextureLoader. The counter text shows
    /// finished files, so with 3 keys it reads (0/3), (1/3), (2/3). The gauge width is 814 times
    /// the download progress, so half done gives 407.
    /// </summary>
    IEnumerator preLoadCoroutine(System.Action callback)
    {
        int assetLoadFiles = Game.AssetBundleKeys.Length;
        int loadCount = 0;

        this.sizeVector.x = 0;
        this.rectTransform.sizeDelta = this.sizeVector;

        foreach (string key in Game.AssetBundleKeys)
        {
            if (Setting.locale.Equals("KO"))
            {
                this.textLoadingMsg.text = "파일을 불러오는 중입니다. " + "(" + loadCount + "/" + assetLoadFiles + ")";
            }
            else
            {
                this.textLoadingMsg.text = "ファイルをロードしています。" + "(" + loadCount + "/" + assetLoadFiles + ")";
            }
            
            using (WWW www = WWW.LoadFromCacheOrDownload(Game.AssetBundlePath + "/" + key, Game.AssetBundleVer[key]))
            {
                while (!www.isDone)
                {
                    this.sizeVector.x = 814 * www.progress;
                    this.rectTransform.sizeDelta = this.sizeVector;
                    yield return www;
                }

                // On failure the callback is never called; reSetFlag makes the waiting loop in
                // loadStart restart the title flow.
                if (www.error != null)
                {
                    Log.i("error message : " + www.error);
                    this.reSetFlag();
                    yield break;
                }

                // Records the version loaded for this key under assetbundle_ followed by the key.
                PlayerPrefs.SetInt("assetbundle_" + key, Game.AssetBundleVer[key]);
                AssetBundle ab = www.assetBundle;
                TextureLoader.addAssetBundle(key, ab);

                www.Dispose();
                loadCount++;
            }
        }

        // Reset only after every bundle has loaded, just before control is handed back.
        TextureLoader.reqCount = 0;
        callback();
    }

    IEnumerator loadScene()
    {
        SceneControl.titleEnd();
        yield return null;
    }

    void showLoading()
    {
        this.objTouch.SetActive(false);
        this.objLoading.SetActive(true);
    }

    void hideLoading()
    {
        this.objTouch.SetActive(false);
        this.objLoading.SetActive(false);
    }


}
