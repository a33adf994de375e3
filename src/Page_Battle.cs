/*
 * Battle page that shows the player's bp, grade and experience, the current war stage, two target
 * slots and several countdowns. OnEnable caches child components, hooks timer callbacks and clears
 * the labels. It then subscribes Build to WarData.warMainUpdater before calling
 * WarLogic.reqWarInfo, and Build redraws every area from WarData and PlayerData whenever that
 * updater fires. Four timers drive the live text. refreshTimer counts down to the target refresh,
 * rankTimer redraws the rank and rearms itself, WarData.warInfoTimer counts down the stage, and
 * WarData.bpTimer counts down bp regeneration. OnDisable detaches every callback the page set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Page_Battle : MonoBehaviour {
	public GameObject objMedal;
	private MedalPanel medalPanel;

	public Text textBpCount;

	public GameObject objMyInfo;
	public Text textMyName;
	public Text textMyGuildName;
	public Text textMyBattleGradeName;
	public GameObject objGradeIcon;
	private BattleGradeIcon gradeIcon;
	public Text textExp;
	public RawImage imgGauge;
	public Text textMaxGrade;
	public Text textMaxGradePeriod;

	public Text textBattleGroundName;
	public Text textBattlePeriod;
	public GameObject objSlot1;
	private BattleTargetSlot targetSlot1;
	public GameObject objSlot2;
	private BattleTargetSlot targetSlot2;
	public Text textBattlePeriodSe;

	public Text textSearchName;
	public Text textUseSearch;

	public Button btnReward;
	public Button btnLog;
	public Button btnCard;

	public Text textDeckName;

	public GameObject objblank;
	public Text textMsg;

	public Image imgBgRemain;
	public Text textBpRemain;

	public Text textRank;

	/// <summary>
	/// Set by BuildLeft and passed to both target slots by BuildRight, so BuildLeft must run first.
	/// </summary>
	private int curGrade;

	public Text textRefresh;
	public Button btnRefresh;
	public Image imgRefreshBtn;
	public Text textBtnRefreshTotal;
	public Text textBtnRefreshIns;	

	/// <summary>
	/// refreshTimer is loaded from player_war.refresh_at. rankTimer calls setTimerRank whenever it
	/// completes.
	/// </summary>
	private RemainTimer refreshTimer = new RemainTimer();
	private RemainTimer rankTimer = new RemainTimer();
	private int chkRank = 1;

	private void OnClear() {
		textBpCount.text		= string.Empty;
		objMyInfo.SetActive (false);
		textBattleGroundName.text = string.Empty;
		textBattlePeriod.text = string.Empty;
		objSlot1.SetActive (false);
		objSlot2.SetActive (false);
		textBattlePeriodSe.text = string.Empty;
		textDeckName.text = string.Empty;
		objblank.SetActive (false);
		imgBgRemain.enabled				= false;
		textBpRemain.text				= string.Empty;
		textRank.text					= string.Empty;
		textRefresh.text				= string.Empty;
	}

	private void OnStart() {
		if (medalPanel == null) {	medalPanel = objMedal.GetComponent <MedalPanel>();	}
		if (targetSlot1 == null) { targetSlot1 = objSlot1.GetComponent<BattleTargetSlot>(); }
		if (targetSlot2 == null) { targetSlot2 = objSlot2.GetComponent<BattleTargetSlot>(); }
		if (gradeIcon == null) { gradeIcon = objGradeIcon.GetComponent<BattleGradeIcon>(); }

		WarData.warInfoTimer.setTickCallback (refreshCounter);
	}

	private void OnEnd() {
		WarData.warInfoTimer.setTickCallback (null);
	}

	/// <summary>
	/// The timer callbacks, OnStart and OnClear all run before the subscription and request, so the
	/// first Build finds components cached and labels blank.
	/// </summary>
	private void OnEnable() {
		refreshTimer.setCompleteCallback (refreshCompleteCall);
		refreshTimer.setTickCallback (refreshTickCall);

		OnStart();
		OnClear();
		
		rankTimer.setCompleteCallback (setTimerRank);
		rankTimer.setTickCallback (null);
		this.setTimerRank ();

		// Subscribing before WarLogic.reqWarInfo lets any warMainUpdater call that the request
		// triggers reach Build.
		WarData.warMainUpdater += Build;
		WarLogic.reqWarInfo ();
	}

	/// <summary>
	/// Removes each callback set by OnEnable, OnStart and BuildPlayerBp, so the shared WarData
	/// timers stop calling into a disabled page.
	/// </summary>
	private void OnDisable() {
		WarData.warMainUpdater -= Build;
		WarData.bpTimer.setTickCallback (null);
		rankTimer.setCompleteCallback (null);
		rankTimer.setTickCallback (null);
		refreshTimer.setCompleteCallback (null);
		refreshTimer.setTickCallback (null);

		OnEnd();
	}

	/// <summary>
	/// Reuses the tick redraw, which shows the zero state whenever the count is 0 or less.
	/// </summary>
	private void refreshCompleteCall() {
		this.refreshTickCall();
	}

	private void refreshTickCall() {
		int count = refreshTimer.count;

		// Only the part below one hour is shown; the hour field is the fixed "00:". For example,
		// 125 seconds shows 00:02:05.
		if (count > 0) {
			int tmp_num = count % 3600;
			int minNum = tmp_num / 60;
			int secNum = tmp_num % 60;

			textRefresh.text = "00:" + Number.TwoDigitInt( minNum) + ":" + Number.TwoDigitInt (secNum);
			textRefresh.enabled = true;
			imgRefreshBtn.enabled = true;

			textBtnRefreshTotal.enabled = false;
			textBtnRefreshIns.enabled = true;

			// While the timer runs, the cost label shows the ValueRefreshWar value and the
			// instant-refresh text is visible. After it ends, the label is cleared and the
			// total-refresh text is shown instead.
			textUseSearch.text = Value.getValueInt ("ValueRefreshWar").ToString ();

		} else {
			textRefresh.text = "00:00:00";
			textBtnRefreshTotal.enabled = true;
			textBtnRefreshIns.enabled = false;
			imgRefreshBtn.enabled = false;
			textUseSearch.text = string.Empty;
		}
	}

	/// <summary>
	/// Ranks above 999 show "999+", and zero or negative ranks show the no-rank message. The timer
	/// is then rearmed with 10, so this runs again each time it completes and keeps the label in
	/// step with PlayerData.player.war_rank.
	/// </summary>
	private void setTimerRank() {
		int rank = 0;
		rank = PlayerData.player.war_rank;

		if (rank > 999) {
			textRank.text = L.get ("ID_COMMON_RANK_MSG_WAR_NAME_NOTICE") + " " + L.get ("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[]{"999+"});
		} else if (rank <= 0) {
			textRank.text = L.get ("ID_POPUP_RANK_MSG_NO_RANK_WAR_ALERT_MSG");
		} else {
			textRank.text = L.get ("ID_COMMON_RANK_MSG_WAR_NAME_NOTICE") + " " + L.get ("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[]{rank + ""});
		}

		chkRank = 1;
		rankTimer.setCount (10);
	}

	/** 랭킹 오픈  */
	public void onClickRank() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		RankLogic.requestWarRankOpen ();
	}

	/// <summary>
	/// Sections are built in order: medal, bp, left, right, deck, then the stage countdown.
	/// BuildRight needs the curGrade that BuildLeft sets.
	/// </summary>
	private void Build() {
		Player player = PlayerData.get ();
		medalPanel.Build (player.medal, true);

		BuildPlayerBp();
		BuildLeft();
		BuildRight();
		BuildDeck();

		this.refreshCounter ();

		MapData.prev_page_key = null;

		TextureLoader.loadComplete ();

		// Returning here skips both the log request and the reset of isOpenLogBattle, so the flag
		// stays set until a later Build gets past this check.
		if (!CardData.curChkAblePVP ()) {
			GameView.loadNotice (L.get ("ID_PAGE_BATTLE_MSG_NO_PVP_DECK_NONE"));
			return;
		}

		if (GameView.isOpenLogBattle) {
			WarLogic.reqWarLog ();
		}

		GameView.isOpenLogBattle = false;
	}

	private void BuildPlayerBp() {
		// Without player_war, the counter shows 0/0 and no timers are armed. The bp tick callback
		// is hooked only when player_war exists.
		if (WarData.player_war == null) {
			textBpCount.text = 0 + "/" + 0;
			imgBgRemain.enabled = false;
			textBpRemain.text = string.Empty;
		} else {
			textBpCount.text = WarData.player_war.bp + "/" + WarData.player_war.max_bp;
			imgBgRemain.enabled = false;
			textBpRemain.text = string.Empty;
            
			WarData.bpTimer.setTickCallback(onBpRemainTimer);

            // A refresh_at of 0 or less sets the count to -1, which refreshTickCall shows as
            // 00:00:00. The direct call that follows draws that state without waiting for the
            // first tick.
            if (WarData.player_war.refresh_at > 0) {
                int s = ClientTime.getRemainTime(WarData.player_war.refresh_at);
                refreshTimer.setCount(s);
            } else {
                refreshTimer.setCount(-1);
            }

            this.refreshTickCall();
        }
	}

	/** 내 정보 라벨르 쓰고, */
	private void BuildLeft() {
		// 내 정보 
		objMyInfo.SetActive (true);
		textMyName.text = WarData.player_war_stat.name;
		textMyGuildName.text = WarData.player_war_stat.getGuildName();


		WarGrade warGrade = null;
		int gradeValue = 1;
		int currentPoint = 0;

		// status picks which grade and point pair applies: 1 uses grade1 and point1, 2 uses grade2
		// and point2. Any other status, or no player_war, falls back to grade 1 with 0 points.
		if (WarData.player_war == null) {
			warGrade = WarData.getWarGradeModel (1);
		} else if (WarData.player_war.status == 1) {
			warGrade = WarData.getWarGradeModel (WarData.player_war.grade1);
			gradeValue = WarData.player_war.grade1;
			currentPoint = WarData.player_war.point1;
		} else if (WarData.player_war.status == 2) {
			warGrade = WarData.getWarGradeModel (WarData.player_war.grade2);
			gradeValue = WarData.player_war.grade2;
			currentPoint = WarData.player_war.point2;
		} else {
			warGrade = WarData.getWarGradeModel (1);
		}


		int prevExp = WarData.getPrevExp (gradeValue);
		int nextExp = WarData.getNextExp (gradeValue);

		gradeIcon.Build(gradeValue);
		textMyBattleGradeName.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_GRADE") + gradeValue;
		curGrade = gradeValue;

		// Experience is shown relative to the current grade's band. For example, with prevExp 100,
		// nextExp 300 and 150 points, the text reads 50/200, per is 0.25 and the gauge is 59 of
		// 238 wide (59.5 truncated).
		int currentExp = currentPoint - prevExp;
		int maxExp = nextExp - prevExp;

		// NEW : MAX값이면
		if (nextExp == -1)	{
			textExp.text = currentExp + "/MAX";
			// The gauge is drawn at its full 238 by 21, the same size a per of 1 gives below.
			imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2(238, 21);

		} else {
			textExp.text = currentExp + "/" + maxExp;

			// NEW : 게이지 줄이기
			float per = 0f;

			if (currentExp <= 0) {
				per = 0f;
			} else {
				per = currentExp * 1.0f / maxExp;
			}

			// A currentExp of 0 or less gives an empty bar. Clamping per to 1 keeps the bar within
			// 238 once points pass the next threshold.
			if (per >= 1f) {
				per = 1f;
			}

			int cur = (int)(238f * per);
			imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (cur, 21);
		}

		// 보여질 줄
		textMaxGrade.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_MAX_GRADE") + WarData.player_war_stat.best_grade;

		// A key that is null, empty or the literal text "null" is treated as missing.
		if (WarData.player_war_stat.best_war_key != null && WarData.player_war_stat.best_war_key.Length > 0 && !WarData.player_war_stat.best_war_key.Equals ("null")) {
			textMaxGradePeriod.text = WarData.player_war_stat.best_war_key;
		} else {
			textMaxGradePeriod.text = string.Empty;
		}
	}

	/** 정보, 표시해주세요! */
	private void BuildRight() {
		// 배틀 전쟁, 날짜 표시해주세요!!
		if (WarData.war.state == 1) {
			textBattleGroundName.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_STAGE_ONE");
			textBattlePeriod.text = ClientTime.getBattleTimeToStr (WarData.war.time1) + "~" + ClientTime.getBattleTimeToStr(WarData.war.time2);
		}else if (WarData.war.state == 2) {
			textBattleGroundName.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_STAGE_TWO");
			textBattlePeriod.text = ClientTime.getBattleTimeToStr(WarData.war.time2) + "~" + ClientTime.getBattleTimeToStr(WarData.war.time3);
		}else if (WarData.war.state == 3) {
			textBattleGroundName.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_STAGE_THREE");
			textBattlePeriod.text = ClientTime.getBattleTimeToStr (WarData.war.time3) + "~" + ClientTime.getBattleTimeToStr (WarData.war.time4);
		}else {
			textBattleGroundName.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_STAGE_FOUR");
			textBattlePeriod.text = string.Empty;
		}

		// 둘다 끝났다. 그렇다는 것은, 경쟁자가 없다. 
		if (WarData.playerWarStatDict == null || WarData.playerWarStatDict.Count <= 0) {
			objblank.SetActive (true);
			textMsg.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_NO_TARGET");

		} else {
			objblank.SetActive (false);

			// 경쟁자들.
			List<PlayerWarStat> list = WarData.getTargetList ();

			if (list.Count > 0) {
				objSlot1.SetActive (true);
				targetSlot1.Build (list [0], curGrade);
			} else {
				objSlot1.SetActive (false);
			}

			// The second slot needs a second entry that is not null. The first slot needs at least
			// one entry.
			if(list.Count > 1 && list[1] != null) {
				objSlot2.SetActive (true);
				targetSlot2.Build (list [1], curGrade);
			} else {
				objSlot2.SetActive (false);
			}
		}
	}

	/** 최대 파티 */
	private void BuildDeck() {
		textDeckName.text = "PVP" + L.get ("ID_COMMON_CONST_MSG_DECK_NAME2");
	}

	/** 도움말 */
	public void onClickHelp() {
	}

	/** 닫기 */
	public void onClickClose() {
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");
		GameView.loadPage ("main", true);
	}

	/** 카드 */
	public void onClickCard() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		MapData.prev_page_key = "battle";
		MapData.pvp_mode = 10;

		GameView.loadPage ("card_deploy", true);
	}

	/** 다시찾기 */
	public void onClickSearch() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		WarLogic.reqWarTargetRefresh ();
	}

	/** 우승자 보상  */
	public void onClickReward() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		GameView.loadPopupSimple("battle_reward");
	}

	/** 최근 기록  */
	public void onClickLog() {
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		WarLogic.reqWarLog ();
	}

	/// <summary>
	/// Runs on each warInfoTimer tick and at the end of Build. State 4, or a count of 0 or less,
	/// shows the ended message. Any other state outside 1 to 3 shows the time with no leading
	/// label.
	/// </summary>
	public void refreshCounter() {
		// 끝 끝.
		if (WarData.war.state == 4) {
			textBattlePeriodSe.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_END");
			return;
		}

		int count = WarData.warInfoTimer.count;
		if (count <= 0) {
			textBattlePeriodSe.text = L.get ("ID_COMMON_CONST_MSG_BATTLE_END");

		} else {
			StringBuilder builder = new StringBuilder ();

			if (WarData.war.state == 1) {
				builder.Append (L.get ("ID_COMMON_CONST_MSG_BATTLE_TO_PRE_END"));
			} else if (WarData.war.state == 2) {
				builder.Append (L.get("ID_COMMON_CONST_MSG_BATTLE_TO_OPEN"));
			} else if (WarData.war.state == 3) {
				builder.Append (L.get ("ID_COMMON_CONST_MSG_BATTLE_TO_END"));
			}

			// The count is split into days, hours, minutes and seconds. For example, 90061 seconds
			// is 25 hours, so day 01, hour 01, minute 01 and second 01, each followed by its
			// localized unit.
			int hour = count / 3600;
			int day = hour / 24;
			int t_hour = hour % 24;

			int tmp_num = count % 3600;
			int minNum = tmp_num / 60;
			int secNum = tmp_num % 60;

			builder.Append (" ").Append (Number.TwoDigitInt (day)).Append(L.get ("ID_COMMON_CONST_MSG_DAY_TITLE")).Append (" ");
			builder.Append (Number.TwoDigitInt (t_hour)).Append(L.get ("ID_COMMON_CONST_MSG_HOUR_TITLE")).Append (" ");
			builder.Append (Number.TwoDigitInt (minNum)).Append(L.get ("ID_COMMON_CONST_MSG_MIN_TITLE")).Append (" ");
			builder.Append (Number.TwoDigitInt (secNum)).Append(L.get ("ID_COMMON_CONST_MSG_SEC_TITLE")).Append (" ");

			textBattlePeriodSe.text = builder.ToString ();
		}
	}

	/** BP 남은 시간 표시 */
	void onBpRemainTimer() {
		// At full bp the timer is hidden whatever the count is.
		int count = WarData.bpTimer.count;

		if (WarData.player_war.bp >= WarData.player_war.max_bp) {
			imgBgRemain.enabled = false;
			textBpRemain.text = string.Empty;
			return;
		}

		// Shows mm:ss of the count below one hour, so 300 seconds reads 05:00. A count of 0 or
		// less hides it.
		if (count > 0) {
			int tmp_num = count % 3600;
			int minNum = tmp_num / 60;
			int secNum = tmp_num % 60;
			textBpRemain.text = Number.TwoDigitInt (minNum) + ":" + Number.TwoDigitInt (secNum);
			imgBgRemain.enabled = true;
		} else {
			imgBgRemain.enabled = false;
			textBpRemain.text = string.Empty;
		}
	}
}
