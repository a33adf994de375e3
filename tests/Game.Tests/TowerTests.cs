using System.Linq;
using UnityEngine;
using Xunit;

// The tower: join (with a key), pick a helper buff, try a floor through the defence battle, its end won or lost.
public class TowerTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each Fact, so this start runs once before every
    /// test.
    /// </summary>
    public TowerTests()
    {
        TestGame.start();
    }

    // main page -> tower page -> join, with the key it needs
    static Page_Tower joinTheTower()
    {
        // written before toMain so the game's first read of the tower record already sees the key.
        TestGame.server.state.get("player_tower").SetAttributeValue("key_point", 1);
        TestGame.toMain();
        GameObject.Find("page_main").SendMessage("onClickTower");
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        Page_Tower page = TestGame.active<Page_Tower>();
        page.SendMessage("onClickJoin");
        // the page is already up, so the join's effect is awaited on the status itself rather than
        // on any screen change.
        TestGame.runUntil(() => TowerLogic.playerTower.status == TowerLogic.STATUS_IN);
        // the one key seeded above is spent by the join, leaving none.
        Assert.Equal(0, TowerLogic.playerTower.key_point);
        return page;
    }

    // try the first floor: its battle plays with the tower's money and the floor's map
    static void tryTheFloor(Page_Tower page)
    {
        page.SendMessage("onClickTry");
        // allowed 30 seconds instead of runUntil's 20-second default.
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Play, 30f);
        Assert.Equal(InterDefence.DefenceType.TOWER, InterDefence.type);
        Assert.Equal(3000, InterDefence.map.length);
        Assert.Equal(80f, DefenceMain.base1.getMaxMoney());
        Assert.Contains("塔 1階", TestGame.screen());
        // the battle runs two more seconds before the caller acts on it.
        EngineLoop.run(2f);
    }

    [Fact]
    public void joiningAndWinningAFloorMovesTheTowerOnAndRedrawsTheFloors()
    {
        Page_Tower page = joinTheTower();
        page.SendMessage("openBuffSelect");
        // picking the second helper slot is expected to set result_type to 2 and show its attack
        // buff on the page.
        page.npcSlot2.Click();
        TestGame.runUntil(() => TowerLogic.playerTower.result_type == 2);
        Assert.Equal("攻撃力 10%上昇", page.textBuf1.text);
        tryTheFloor(page);

        DefenceStage stage = TestGame.active<DefenceStage>();
        TestGame.runUntil(() =>
        {
            // the condition also acts: every poll tries all five hand cards, so units keep going
            // out until the battle reaches its result, with up to 150 seconds allowed.
            for (int i = 0; i < 5; i++) stage.useCard(i);
            return DefenceMain.state == DefenceMain.DefenceState.Result;
        }, 150f);
        Assert.Equal(DefenceMain.DefenceResult.Win, DefenceMain.result);
        // read at the battle's end; back on the tower page the money shown is this plus the
        // popup's 10, so 42 left would show as "52".
        int moneyLeft = (int)DefenceMain.base1.money;
        // the result popup shows the floor's silver, medals and money
        TestGame.runUntil(() => TestGame.screen().Contains("textAmount: 100\ntextAmount: 5\ntextAmount: 10"));
        Assert.Equal(1, TowerLogic.playerTower.cur_seq);
        // the 5 medals from the popup are expected to bring the player's tower medal count to 105.
        Assert.Equal(105, PlayerData.player.tower_medal);

        GameObject.Find("PopupDefenceOver").SendMessage("btnWin2");
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        page = TestGame.active<Page_Tower>();
        Assert.Equal("2階", page.textTitle.text);
        Assert.Equal((moneyLeft + 10).ToString(), page.textMoneyIn.text);
        TowerSlot[] floors = page.rectScrollContent.GetComponentsInChildren<TowerSlot>();
        // the floors are listed top down; after the win, floor 1 is cleared and floor 2 is the one
        // selected.
        Assert.Equal(new[] { "3階", "2階", "1階" }, floors.Select(f => f.textSeq.text));
        Assert.Equal(new[] { false, false, true }, floors.Select(f => f.imgClear.enabled));
        Assert.Equal(new[] { false, true, false }, floors.Select(f => f.imgSelect.enabled));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aJoinWithoutAKeyIsRefused()
    {
        TestGame.toMain();
        GameObject.Find("page_main").SendMessage("onClickTower");
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        TestGame.active<Page_Tower>().SendMessage("onClickJoin");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("塔の鍵が足りません。", TestGame.active<DecisionPopup>().detail.text);
        Assert.Equal(TowerLogic.STATUS_NONE, TowerLogic.playerTower.status);
        Assert.Equal("0", TestGame.server.state.get("player_tower").Attribute("status").Value);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aLostFloorResetsTheTower()
    {
        Page_Tower page = joinTheTower();
        tryTheFloor(page);

        // no card played: the castle falls (or the time runs out)
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Result, 200f);
        Assert.Equal(DefenceMain.DefenceResult.Lose, DefenceMain.result);
        TestGame.runUntil(() => TowerLogic.playerTower.status == TowerLogic.STATUS_NONE);
        // a lost floor resets the tower through doTowerInit and never sends doTowerEnd.
        Assert.Contains("tower/doTowerInit", TestGame.server.requests);
        Assert.DoesNotContain("tower/doTowerEnd", TestGame.server.requests);
        Assert.Equal("0", TestGame.server.state.get("player_tower").Attribute("status").Value);

        GameObject.Find("PopupDefenceOver").SendMessage("doExit");
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        // after the exit the tower page offers a new join again.
        Assert.Equal(L.get("ID_PAGE_TOWER_TITLE_NOTICE_JOIN"), TestGame.active<Page_Tower>().textTitle.text);
        Assert.Empty(EngineLoop.exceptions);
    }
}
