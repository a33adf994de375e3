/*
 * Opens the story stage page and checks instant clear, hard mode's chapter listing, and the AP
 * check before a battle. openStage goes to the main page, opens the stage page and picks a chapter
 * and then a stage through the page's own handlers, with half a second between the two. It is
 * internal, so other test classes can call it.
 */
using Server;
using UnityEngine;
using Xunit;

// Story stages: the stage page, instant clear, the AP check before a battle.
public class StageTests
{
    public StageTests()
    {
        TestGame.start();
    }

    // the stage page, chapter and stage chosen by the page's own handlers
    internal static Page_Stage openStage(int chap, int stage)
    {
        TestGame.toMain();
        TestGame.active<Page_Main>().SendMessage("clickMenu", "stage");
        TestGame.runUntil(() => TestGame.active<Page_Stage>() != null);
        Page_Stage page = TestGame.active<Page_Stage>();
        page.SendMessage("onClickChap", chap);
        EngineLoop.run(0.5f);
        page.SendMessage("onClickStage", stage);
        return page;
    }

    [Fact]
    public void instantClearSpendsTheTicketAndShowsTheRewards()
    {
        TestGame.server.state.player.Set("exp", 1990);   // 10 short of level 13: the clear's 20 exp raise the level
        Page_Stage page = openStage(2, 1);
        Assert.Contains("2-1 汜水関 1", TestGame.screen());
        // Instant clear asks for confirmation first; only OK spends the ticket.
        page.SendMessage("onClickAttackByInstant");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();

        TestGame.runUntil(() => TestGame.active<LevelupEffect>() != null);
        Assert.Equal(13, PlayerData.player.level);
        // The starting 1990 exp plus the clear's 20 gives 2010, past the 2000 where level 13
        // begins, so prev_exp reads 2000.
        Assert.Equal(2000, PlayerData.player.prev_exp);
        TestGame.runUntil(() => TestGame.screen().Contains("x400"));
        // One ticket is spent, leaving 4 on both client and server.
        Assert.Equal(4, PlayerData.player.instant_ticket);
        Assert.Equal(4, TestGame.server.state.player.I("instant_ticket"));
        Assert.Equal(55, PlayerData.player.ap);   // and the stage's AP
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void hardModeListsItsChapterAndStages()
    {
        TestGame.toMain();
        TestGame.active<Page_Main>().SendMessage("clickMenu", "stage");
        TestGame.runUntil(() => TestGame.active<Page_Stage>() != null);
        Page_Stage page = TestGame.active<Page_Stage>();
        // After changeMode, hard mode's chapter is chosen as 1001, and its stage 1 shows as 1-1
        // 涿郡（難）.
        page.changeMode();
        EngineLoop.run(1f);
        page.SendMessage("onClickChap", 1001);
        EngineLoop.run(0.5f);
        Assert.Contains("textStageDesc: 涿郡（難）", TestGame.screen());
        page.SendMessage("onClickStage", 1);
        Assert.Contains("1-1 涿郡（難）", TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void attackWithTooLittleApOpensTheDecisionAndSendsNothing()
    {
        // With AP at 2 the attack is stopped on the client: no defence/doDefence is sent and no
        // Defence scene appears.
        TestGame.server.state.player.Set("ap", 2);
        Page_Stage page = openStage(2, 1);
        page.SendMessage("onClickAttack");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal(L.get("ID_COMMON_NOTICE_MSG_ENOUGH_AP_GOTO_PAY"), TestGame.active<DecisionPopup>().detail.text);
        EngineLoop.run(1f);
        Assert.DoesNotContain("defence/doDefence", TestGame.server.requests);
        Assert.Null(TestGame.active<Defence>());
    }
}
