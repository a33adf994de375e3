using System.Linq;
using Server;
using UnityEngine;
using Xunit;

// The main page: the character carousel, the AP timer, the buff timers.
public class MainPageTests
{
    /// <summary>
    /// Tests that change the server's player, list or stage data do so before entering the main
    /// page, since the page reads them when it loads.
    /// </summary>
    public MainPageTests()
    {
        TestGame.start();
    }

    [Fact]
    public void carouselChangesTheMainCardAndRedrawsThePage()
    {
        TestGame.toMain();
        Page_Main main = TestGame.active<Page_Main>();
        int before = PlayerData.player.main;

        // SendMessage calls the method by its name, so it reaches handlers that are not public.
        main.SendMessage("clickRight");
        TestGame.runUntil(() => PlayerData.player.main != before);

        int now = PlayerData.player.main;
        Assert.Equal(now, TestGame.server.state.player.I("main"));
        Assert.Equal(CardData.get(now).model.name2, main.bufMain.textChar.text);
        main.SendMessage("onClickChar");
        // The tapped line must be one of the new main card's type 5 script lines, whichever one is
        // picked.
        string[] lines = TestGame.server.state.rows("script", "scriptModel").With("card_id", now).With("type", 5)
            .Select(s => s.S("dialog")).ToArray();
        Assert.Contains(main.textDialog.text, lines);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aMenuStillLockedSaysWhichStageOpensIt()
    {
        // Stage 4 is short of the stage that opens the battle menu, so the menu stays locked.
        TestGame.server.state.player.Set("last_stage", 4);
        TestGame.toMain();
        TestGame.active<Page_Main>().clickMenu("battle");
        TestGame.runUntil(() => TestGame.screen().Contains("ステージ3-5まで進むと解放されます。"));
        Assert.Null(TestGame.active<Page_Battle>());
    }

    [Fact]
    public void apTimerRunOutAsksTheServerAndRedrawsTheApPanel()
    {
        // 57 of 60 AP, the next point due in 30 seconds (TimeAP is 300)
        TestGame.server.state.player.Set("ap", 57).Set("ap_update_at", State.now() - 270);
        TestGame.toMain();
        Page_Main main = TestGame.active<Page_Main>();
        Assert.Equal("57/60", main.apPanel.textAp.text);
        Assert.NotEqual(string.Empty, main.apPanel.textTime.text);

        // The client learns of the new point only by asking player/PlayerInfo when its own 30
        // second timer runs out.
        TestGame.server.state.player.Set("ap", 58).Set("ap_update_at", State.now() + 30);
        // The 60 second bound leaves room past the 30 seconds left on the timer.
        TestGame.runUntil(() => main.apPanel.textAp.text == "58/60", 60f);
        Assert.Contains("player/PlayerInfo", TestGame.server.requests);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void buffTimerCountsDownInItsPopupAndAsksForTheListWhenItEnds()
    {
        // The buff ends 20 seconds from now: the popup's text must change within 2 seconds, and
        // after the end the client must ask for player/BufList, within a 30 second bound.
        TestGame.server.state.listOf("buf").Add(Beans.create("buf", "buf_id", 1, "buf_type", 1, "value", 0.1, "end_at", State.now() + 20));
        TestGame.toMain();
        TestGame.active<Page_Main>().bufMain.onClickBuf();
        TestGame.runUntil(() => TestGame.active<BufPopup>() != null);
        BufSlot slot = Object.FindObjectsOfType<BufSlot>().First(b => b.textName.text.StartsWith(L.get("ID_POPUP_BUF_INFO_MSG_BANQ_BUF_NAME")));
        string first = slot.textDetail.text;
        EngineLoop.run(2f);
        Assert.NotEqual(first, slot.textDetail.text);

        TestGame.runUntil(() => TestGame.server.requests.Contains("player/BufList"), 30f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aNewCardGetLineReplacesTheTicker()
    {
        TestGame.toMain();
        Page_Main main = TestGame.active<Page_Main>();
        // Wait for the first ticker line, so that the later change to 馬超 can come only from the
        // new card_log entry.
        TestGame.runUntil(() => main.textCardGet.text.Contains("趙雲"));
        TestGame.server.state.listOf("card_log").Add(Beans.create("chat", "idx", 2, "player_id", 2, "name", "馬超", "grade", 0, "type", 2, "msg", "shop_1099"));
        TestGame.runUntil(() => main.textCardGet.text.Contains("馬超"), 15f);
        Assert.Empty(EngineLoop.exceptions);
    }
}
