/*
 * Settings popup that shows on/off states for background music, push notifications, sound effects
 * and story skipping, along with version, platform and account controls. Each toggle handler flips
 * the stored setting in SoundManager or DataDic and then calls Build. Build hides every on and off
 * variant and re-enables the one that matches the stored value, so the display is always read back
 * from storage. btnOn, btnDisable, imgOn and imgDisable are parallel arrays: index 0 is music, 1
 * push, 2 effects and 3 story. The account button asks to confirm logout or opens the connect
 * popup, depending on whether Setting.userData is non-empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 설정 팝업 
public class OptionPopup : MonoBehaviour
{
    private Popup basePopup;
    private Action callback;

    // 버튼 - On, 비활성화
    public Button[] btnOn; // 일단은 tab 형태
    public Button[] btnDisable; // 일단은 tab 형태

    // 버튼 - On, 비활성화
    public RawImage[] imgOn; // 일단은 tab 형태
    public RawImage[] imgDisable; // 일단은 tab 형태 

    public Text textNotice;
    public Text textVersion;
    public Text textMemberNo;

    public Button btnCoupon;
    public Button btnAgree;

    public Button btnAttendance;
    public Button btnCafe;
    public Text textAccNum;
    public Text textBtnText;

    private int loginStatus;

    public Button btnConnect;
    public Text textConBtnText;

    public Sprite imgGoogleCon;
    public Sprite imgIOSCon;

	/// <summary>
	/// Caches the Popup component on first use; OnEnable calls this because the class has no Awake.
	/// </summary>
	private void onStart()
	{
		if (basePopup == null) {
			basePopup = GetComponent<Popup> ();
		}
	}

    /// <summary>
    /// Hides every variant so that Build turns on exactly one per setting.
    /// </summary>
    private void Clear()
    {
        foreach (Button btn in btnOn)
        {
            btn.gameObject.SetActive(false);
        }

        foreach (Button btn in btnDisable)
        {
            btn.gameObject.SetActive(false);
        }

        foreach (RawImage img in imgOn)
        {
            img.enabled = false;
        }

        foreach (RawImage img in imgDisable)
        {
            img.enabled = false;
        }
    }

    private void OnEnable()
    {
		onStart ();
        object[] param = basePopup.getData().data;

        // Reset to 0 on every opening.
        loginStatus = 0;
        Build(); 
        TextureLoader.loadComplete();

        ConstMsg.chkAndViewConn();
    }

    private void Build()
    {
        Clear();
        // Only a value of 1 counts as on; any other value shows the off variant.
        if (SoundManager.getBgm() == 1)
        {
            btnOn[0].gameObject.SetActive(true);
            imgOn[0].enabled = true;
        }
        else
        {
            btnDisable[0].gameObject.SetActive(true);
            imgDisable[0].enabled = true;
        }

        if (DataDic.chkPushState())
        {
            btnOn[1].gameObject.SetActive(true);
            imgOn[1].enabled = true;
        }
        else
        {
            btnDisable[1].gameObject.SetActive(true);
            imgDisable[1].enabled = true;
        }

        if (SoundManager.getEffect() == 1) // se
        {
            btnOn[2].gameObject.SetActive(true);
            imgOn[2].enabled = true;
        }
        else
        {
            btnDisable[2].gameObject.SetActive(true);
            imgDisable[2].enabled = true;
        }

        if (DataDic.chkStorySkip()) // story
        {
            btnOn[3].gameObject.SetActive(true);
            imgOn[3].enabled = true;
        }
        else
        {
            btnDisable[3].gameObject.SetActive(true);
            imgDisable[3].enabled = true;
        }

        textAccNum.text = string.Empty;
        textVersion.text = Setting.version + "";


        // Each build resets the connect button to the same sprite, with no material and
        // interactable.
        btnConnect.GetComponent<Image>().sprite = imgGoogleCon;
        btnConnect.gameObject.SetActive(true);

        btnConnect.GetComponent<Image>().material = null;
        btnConnect.interactable = true;

        Debug.Log("Setting.userData, dd = " + Setting.userData.Length);
        // A non-empty userData array marks a logged-in user, so the label becomes logout; the same
        // test picks the branch in onClickAccountConnectOrLogout.
        if (Setting.userData.Length > 0)
        {
            textConBtnText.text = L.get("ID_POPUP_OPTION_MSG_LOGOUT_BTN_NOTICE"); //로그아웃
        }
        else
        {
            textConBtnText.text = L.get("ID_POPUP_CONNECT_MSG_TITLE_NOTICE"); //계쩡연동
        }

        textMemberNo.text = GameServer.getClientInfo().platform_name;


    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        // Runs the close callback, if one is set, before the popup closes.
        if (callback != null)
        {
            callback();
        }

        basePopup.closePopup();
    }

    // 음악 - 온 오프
    public void onClickBgm()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if (SoundManager.getBgm() == 1)
        {
            SoundManager.setBgm(0);
        }
        else
        {
            SoundManager.setBgm(1);
        }
        Build();

    }

    // 푸시 알림 - 온 오프
    public void onClickNotice()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // The stored push flag and the push service registration are changed together so the two
        // stay in step.
        if (DataDic.chkPushState())
        {
            DataDic.setPushState(false);

            Pushwoosh.Instance.UnregisterForPushNotifications();

        }
        else {

            DataDic.setPushState(true);

            Pushwoosh.Instance.RegisterForPushNotifications();
        }
        Build();
    }

    // 효과음 - 온 오프
    public void onClickSound()
    {

        // Unlike the other toggles, the click sound plays only in the branch that turns effects
        // on, after the flag is set.
        if (SoundManager.getEffect() == 1)
        {
            SoundManager.setEffect(0);
        }
        else
        {
            SoundManager.setEffect(1);

            SoundManager.playSound(SoundManager.Ch.UI, "click");
        }
        Build();

    }

    // 스토리 스킵 
    public void onClickStory()
    { 

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (DataDic.chkStorySkip()) // story
        {
            DataDic.setStorySkip(false);
        }
        else
        {
            DataDic.setStorySkip(true);
        }
        Build();
    }

    // 로그인 및 로그아웃 
    public void onClickAccountConnectOrLogout()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (Setting.userData.Length > 0)
        {
            // Logging out goes through a confirmation popup whose accept action is onLogout.
            GameView.loadPopupSimple("Decision", L.get("ID_PAGE_TOWER_DIS_TITLE_NAME"), L.get("ID_POPUP_OPTION_MSG_LOGOUT_DEVIDE_ALERT_NOTICE", GameServer.getClientInfo().platform_name), new Action(onLogout));
        }
        else 
        {// 로그인
            // The value 1 is passed to the connect popup as its data.
            GameView.loadPopupSimple("connect", 1);
        }

        if (loginStatus == 1)
        {
            Debug.Log("logout");
        }
        else
        {

        }

    }
    // 쿠폰 등록
    public void onClickCoupon()
    { 
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        GameView.loadPopupSimple("coupon");
    }

    // 동의 하기
    public void onClickAgree()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        GameView.loadPopupSimple("agree", new Action(afterAgree), 1);
    }

    private void afterAgree()
    {
    }

    // 출석 체크
    public void onClickAttendance()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        PlayerAttendance pat = AttendanceLogic.getPlayerAttendance();
        // The follow-up callback is set only when an attendance record exists with positive
        // btype_id and btype_idx. Otherwise the static is cleared, so a callback from an earlier
        // opening does not run.
        if (pat != null && pat.btype_id > 0 && pat.btype_idx > 0)
        {
            GameView.callbackAttendanceSe = new Action(attendanceSe);
        }
        else
        {

            GameView.callbackAttendanceSe = null;
        }

        AttendanceLogic.doAttendancePopup();
    }


    private void attendanceSe() {

        GameView.loadPopupSimple("attendance", 2);

    }

    // 게임사 이동하기 
    public void onClickGoCafe()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        string goUrl = Value.getValueString("ValueCafeUrl");
        // A null or empty configured address falls back to a fixed one.
        if (goUrl == null || goUrl.Length <= 0)
        {
            goUrl = "http://support.example/support.html";
        }

        Application.OpenURL(goUrl);
    }
    // 게임 종료하기 
    public void onClickGameExit()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple("exit");
    }

    /// <summary>
    /// GooglePlayGames로그아웃
    /// 설정창에서
    /// </summary>
    void onLogout()
    {
        // Signs out of Google Play Games, then returns to the title through SceneControl.
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        SceneControl.closeCurLoadTitle();
    }

	private void onEnd()
	{
	}
} // END OptionPopup
