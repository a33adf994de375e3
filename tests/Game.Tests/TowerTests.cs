using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tower: join, pick a helper buff, try a floor, its end won or lost.
// The battle itself is the defence battle issue's: scDefence comes up empty here, and the test sends
// the battle's end (Defence.defenceEnd) as the battle would.
public class TowerTests
{
    public TowerTests()
    {
        TestGame.start();
        SceneManager.sceneBuilder = scene => { if (scene != "scDefence") Scenes.build(scene); };
    }

    // main page -> tower page -> join -> try the first floor, up to the battle scene
    static Page_Tower joinAndTryTheFirstFloor()
    {
        TestGame.toMain();
        GameObject.Find("page_main").SendMessage("onClickTower");
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        Page_Tower page = TestGame.active<Page_Tower>();
        page.SendMessage("onClickJoin");
        TestGame.runUntil(() => TowerLogic.playerTower.status == TowerLogic.STATUS_IN);
        return page;
    }

    static void tryTheFloor(Page_Tower page)
    {
        page.SendMessage("onClickTry");
        TestGame.runUntil(() => SceneManager.GetSceneByName("scDefence").isLoaded);
        Assert.Equal(InterDefence.DefenceType.TOWER, InterDefence.type);
        Assert.Equal(3000, InterDefence.map.length);
        Assert.Equal(12, InterDefence.playerCardList.Count);
    }

    // what the battle's result popup leaves to: only it may fail here, its scene not being built
    static void onlyTheResultPopupFailed()
    {
        Assert.All(EngineLoop.exceptions, e => Assert.Contains("PopupDefenceOver", e.StackTrace));
        EngineLoop.exceptions.Clear();
    }

    [Fact]
    public void joiningAndWinningAFloorMovesTheTowerOnAndRedrawsTheFloors()
    {
        Page_Tower page = joinAndTryTheFirstFloor();
        page.SendMessage("openBuffSelect");
        page.npcSlot2.Click();
        TestGame.runUntil(() => TowerLogic.playerTower.result_type == 2);
        Assert.Equal("攻撃力 10%上昇", page.textBuf1.text);
        tryTheFloor(page);

        DefenceMain.result = DefenceMain.DefenceResult.Win;
        DefenceMain.base1 = InterDefence.base1;
        DefenceMain.base1.money = 25;
        Defence.defenceEnd((int)DefenceMain.DefenceResult.Win);
        TestGame.runUntil(() => TowerLogic.playerTower.cur_seq == 1);
        onlyTheResultPopupFailed();
        Assert.Equal(105, PlayerData.player.tower_medal);

        // the result popup's exit: back to the main scene, on the tower page (Defence.uninitDefence needs the battle)
        MapData.prev_page_key = "tower";
        SceneControl.loadMain();
        TestGame.runUntil(() => TestGame.active<Page_Tower>() != null);
        page = TestGame.active<Page_Tower>();
        Assert.Equal("2階", page.textTitle.text);
        Assert.Equal("35", page.textMoneyIn.text);
        TowerSlot[] floors = page.rectScrollContent.GetComponentsInChildren<TowerSlot>();
        Assert.Equal(new[] { "3階", "2階", "1階" }, floors.Select(f => f.textSeq.text));
        Assert.Equal(new[] { false, false, true }, floors.Select(f => f.imgClear.enabled));
        Assert.Equal(new[] { false, true, false }, floors.Select(f => f.imgSelect.enabled));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aLostFloorResetsTheTower()
    {
        tryTheFloor(joinAndTryTheFirstFloor());

        DefenceMain.result = DefenceMain.DefenceResult.Lose;
        Defence.defenceEnd((int)DefenceMain.DefenceResult.Lose);
        TestGame.runUntil(() => TowerLogic.playerTower.status == TowerLogic.STATUS_NONE);
        onlyTheResultPopupFailed();
        Assert.Contains(TestGame.server.requests, r => r.Contains("tower/doTowerInit"));
        Assert.Equal(0, TowerLogic.playerTower.cur_seq);
        Assert.Equal("0", TestGame.server.state.get("player_tower").Attribute("status").Value);
    }
}
