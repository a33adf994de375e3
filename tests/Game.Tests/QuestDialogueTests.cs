using System.Collections.Generic;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

// Quests, attendance, events; the dialogue scene and the new player's name.
public class QuestDialogueTests
{
    public QuestDialogueTests()
    {
        TestGame.start();
    }

    /// <summary>
    /// FirstOrDefault returns null when nothing matches, so runUntil can poll on find(...) != null.
    /// A test that calls find directly would fail on a null.
    /// </summary>
    static T find<T>(System.Func<T, bool> match) where T : Object
    {
        return Object.FindObjectsOfType<T>().FirstOrDefault(match);
    }

    // the main page, once its quest list (quest2/Quest2List) has come
    static void toMainWithQuests()
    {
        TestGame.toMain();
        // Quest 104 serves as the sign that the quest list has arrived.
        TestGame.runUntil(() => Quest2Data.getQuest2(104) != null);
    }

    [Fact]
    public void questRewardFromThePopupReachesThePlayer()
    {
        toMainWithQuests();
        TestGame.active<Page_Main>().SendMessage("clickQuest");
        TestGame.runUntil(() => find<QuestListItem>(q => q.textTitle.text == "探索") != null);
        // The reward shows as x300 and is dismissed by a tap; the player's total then shows
        // 30,300.
        find<QuestListItem>(q => q.textTitle.text == "探索").onClickReward();
        TestGame.runUntil(() => TestGame.screen().Contains("x300"));
        Input.tap();
        TestGame.runUntil(() => TestGame.screen().Contains("30,300"));
        // After the reward, quest 104 is back at state 1 with count 0 rather than staying done.
        Assert.Equal(1, Quest2Data.getQuest2(104).state);   // a repeat quest starts again
        Assert.Equal(0, Quest2Data.getQuest2(104).count);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void heroGroupCompletesFromTheTutorialButton()
    {
        toMainWithQuests();
        TestGame.active<Page_Main>().onClickTutorialBtn();
        // The tutorial button finishes quest 301, which reaches state 4, and the player's cash
        // becomes 530.
        TestGame.runUntil(() => Quest2Data.getQuest2(301).state == 4);
        Assert.Equal(530, PlayerData.player.cash);
        Assert.Contains("英雄の試練", TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aQuestsProgressKeepsTheMainQuest()
    {
        // A gacha draw is the action that advances quest 101.
        GachaListItem item = GachaTests.openGachaItem("ノーマル召喚");
        TestGame.runUntil(() => Quest2Data.getQuest2(104) != null);
        Assert.Equal(301, Quest2Data.mainQuestQcode);
        item.SendMessage("onClickGacha");
        // Quest 101's count reaching 1 must leave mainQuestQcode at 301.
        TestGame.runUntil(() => Quest2Data.getQuest2(101).count == 1);
        Assert.Equal(301, Quest2Data.mainQuestQcode);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theTutorialWindowOfAQuestWithoutGroupDataOpens()
    {
        // Quest 301's group_id is changed on the server before the main page loads, so the game
        // reads the changed value.
        TestGame.server.state.list("quest2").Find("qcode", 301).Set("group_id", 41);
        toMainWithQuests();
        TestGame.active<Page_Main>().onClickTutorialBtn();
        TestGame.runUntil(() => TestGame.active<TutoPopup>() != null);
        EngineLoop.run(1f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void localProgressSendsCheckReadyAtItsCount()
    {
        toMainWithQuests();   // quest 106: reach_quest2_count, max_count 1
        // Quest 106 needs one: daily_count 0 is below it, so nothing is sent.
        Quest2Data.playerQuest2.daily_count = 0;
        Quest2Data.checkReachQuest2List();
        EngineLoop.run(1f);
        Assert.DoesNotContain("quest2/checkReady", TestGame.server.requests);

        Quest2Data.playerQuest2.daily_count = 1;
        Quest2Data.checkReachQuest2List();
        // At count 1 the check sends quest2/checkReady, and the quest moves to state 2.
        TestGame.runUntil(() => Quest2Data.getQuest2(106).state == 2);
        Assert.Contains("quest2/checkReady", TestGame.server.requests);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void daysAttendanceRewardIsTaken()
    {
        // The attendance flag brings the attendance popup up with the main page.
        TestGame.toMain(attendance: true);
        find<AttendanceSlot>(s => s.textName.text == "DAY.2").onClick();
        TestGame.runUntil(() => AttendanceLogic.getAttendance(1, 2) != null);
        // Taking DAY.2 sets ap to 90, and the popup shows 2/7 taken.
        Assert.Equal(90, PlayerData.player.ap);
        Assert.Equal("2/7", TestGame.active<AttendancePopup>().textRewardRemain.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void eventBannerOpensTheEventAndItsQuestRewardIsTaken()
    {
        toMainWithQuests();
        // The banner is tapped only once at least one banner event has come.
        TestGame.runUntil(() => EventMain.getBannerEvents().Count > 0);
        Input.tap(GameObject.Find("/page_main/eventMain/event_mask"));
        TestGame.runUntil(() => TestGame.active<EventPopup>() != null);
        Assert.Contains("召喚キャンペーン", TestGame.screen());
        // The predicate s => true takes whichever event quest slot is found first. Its reward sets
        // cash to 550 and puts quest 501 in state 4.
        find<EventQuestSlot>(s => true).onClickReward();
        TestGame.runUntil(() => PlayerData.player.cash == 550);
        Assert.Equal(4, Quest2Data.getQuest2(501).state);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aBannerOfAnEventWithoutQuestsOpensThePopup()
    {
        // Giving event 1 a banner image makes it a second banner, so the wait is for more than
        // one.
        TestGame.server.state.list("event").Find("id", 1).Set("banner1", "img/event/banner_welcome.png");
        TestGame.toMain();
        TestGame.runUntil(() => EventMain.getBannerEvents().Count > 1);
        EngineLoop.run(1f);
        Input.tap(GameObject.Find("/page_main/eventMain/event_mask"));
        TestGame.runUntil(() => TestGame.active<EventPopup>() != null);
        EngineLoop.run(1f);
        Assert.Contains("召喚キャンペーン", TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void storyScriptYieldsItsCharactersAndLinesInOrder()
    {
        InterDialogue.textName = "OP";
        InterDialogue.playerName = "玄徳";
        // init loads the script named by textName. The character dictionary's keys come out in the
        // order 1, 2, 3, and key 2 maps to guanyu.
        DialogueMain.init();
        Assert.Equal(new[] { "1", "2", "3" }, DialogueMain.charImageDict.Keys.ToArray());
        Assert.Equal("guanyu", DialogueMain.charImageDict["2"]);
        var lines = new List<string>();
        // nextScript returns null at the end of the script. Entries without text are skipped, so
        // only spoken lines are compared.
        for (DScript d = DialogueMain.nextScript(); d != null; d = DialogueMain.nextScript())
        {
            if (d.text != null) lines.Add(d.textName + ":" + d.text);
        }
        // The narration has no speaker name, and the last line is spoken under the player's name
        // set above.
        Assert.Equal(new[] {
            ":時は後漢の末、黄巾の乱が天下を覆っていた。",
            "劉備:玄徳殿、よくぞ来てくださった。",
            "関羽:兄者、この者が噂の軍師か。",
            "張飛:俺は張飛だ！よろしく頼むぜ！",
            "玄徳:私が玄徳です。共に天下を目指しましょう。" }, lines);
    }

    // the server stand-in with the second data set (a player without a name), then the start to the name page
    static Page_Name toNamePage()
    {
        TestGame.server.stop();
        TestGame.server = new StandInServer(null, "newplayer");
        TestGame.server.start();
        System.Environment.SetEnvironmentVariable("GAME_LOGIN_URL", TestGame.server.loginUrl);
        TestGame.toTitle();
        Input.tap();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        // Answering No to the popup on the title screen leads to the name page.
        TestGame.active<DecisionPopup>().btnNo.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<Page_Name>() != null);
        return TestGame.active<Page_Name>();
    }

    [Fact]
    public void emptyNameSendsNothing()
    {
        Page_Name page = toNamePage();
        page.onClick();
        TestGame.runUntil(() => TestGame.active<BasePopup>() != null);
        // An empty name brings up the localized game-ID error. After a further second, still no
        // auth/doMake request has been sent.
        Assert.Equal(L.get("ID_COMMON_CONST_MSG_GAME_ID_ERROR"), TestGame.active<BasePopup>().detail.text);
        EngineLoop.run(1f);
        Assert.DoesNotContain("auth/doMake", TestGame.server.requests);
    }

    [Fact]
    public void newPlayerNamedWatchesTheOpeningAndReachesMain()
    {
        Page_Name page = toNamePage();
        page.InputName.text = "玄徳";
        page.onClick();
        TestGame.runUntil(() => TestGame.active<Dialogue>() != null);
        // Each tap advances the dialogue and is followed by half a second of frames; at most 20
        // taps are made before the assert.
        for (int i = 0; i < 20 && !TestGame.screen().Contains("玄徳殿、よくぞ来てくださった。"); i++)
        {
            Input.tap();
            EngineLoop.run(0.5f);
        }
        Assert.Contains("玄徳殿、よくぞ来てくださった。", TestGame.screen());
        // Skipping the rest of the opening must still bring the game to the main page.
        TestGame.active<Dialogue>().skip();
        TestGame.runUntil(() => TestGame.active<Page_Main>() != null);
        // The name is stored on the server, shown on screen, and the OP story is recorded as seen.
        Assert.Equal("玄徳", TestGame.server.state.player.S("name"));
        Assert.Contains("玄徳", TestGame.screen());
        Assert.True(DataDic.chkFirstStory("OP"));
        // the tutorial's first quest opens its window
        TestGame.runUntil(() => TestGame.active<TutoPopup>() != null);
        EngineLoop.run(1f);
        Assert.Equal("チュートリアル", TestGame.active<TutoPopup>().textTitle.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void doneQuestsComeFirstInGroupOrder()
    {
        // Quest 101 is set to state 2 in group 12 on the server before the main page loads.
        TestGame.server.state.list("quest2").Find("qcode", 101).SetAttributeValue("state", 2);
        TestGame.server.state.list("quest2").Find("qcode", 101).SetAttributeValue("group_id", 12);
        toMainWithQuests();
        TestGame.active<Page_Main>().SendMessage("clickQuest");
        TestGame.runUntil(() => TestGame.active<QuestPopup>() != null);
        // Tab 1 is opened and given half a second to fill. The first two titles are then expected
        // to read ログイン and 召喚してみよう.
        TestGame.active<QuestPopup>().onClickTab(1);
        EngineLoop.run(0.5f);
        Transform content = TestGame.active<QuestPopup>().scrollContent;
        string[] titles = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<QuestListItem>().textTitle.text).ToArray();
        Assert.Equal(new[] { "ログイン", "召喚してみよう" }, titles.Take(2).ToArray());
    }
}
