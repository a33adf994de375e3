using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// PvP war and the rankings. The battle itself is the defence battle issue's: scDefence comes up empty here,
// and the test sends the battle's end (Defence.defenceEnd) as the battle would.
public class WarTests
{
    public WarTests()
    {
        TestGame.start();
        SceneManager.sceneBuilder = scene => { if (scene != "scDefence") Scenes.build(scene); };
    }

    static Page_Battle openWar()
    {
        GameObject.Find("page_main").SendMessage("clickMenu", "battle");
        TestGame.runUntil(() => TestGame.active<Page_Battle>() != null && WarData.player_war != null);
        return TestGame.active<Page_Battle>();
    }

    [Fact]
    public void aWonWarUpdatesTheGradeAndPointsShown()
    {
        TestGame.toMain();
        Page_Battle page = openWar();
        Assert.Equal("階級 1", page.textMyBattleGradeName.text);
        Assert.Equal("90/100", page.textExp.text);

        page.objSlot1.SendMessage("onClick");
        TestGame.runUntil(() => SceneManager.GetSceneByName("scDefence").isLoaded);
        Assert.Equal(InterDefence.DefenceType.PVP, InterDefence.type);
        Assert.Equal("Tester VS 曹操", InterDefence.stageName);
        Assert.Equal(12, InterDefence.playerCardList.Count);
        Assert.Equal(12, InterDefence.oppoCardList.Count);

        DefenceMain.result = DefenceMain.DefenceResult.Win;
        Defence.defenceEnd((int)DefenceMain.DefenceResult.Win);
        TestGame.runUntil(() => WarData.player_war.point1 == 100);
        // the result popup (the battle's) cannot show here; nothing else may fail
        Assert.All(EngineLoop.exceptions, e => Assert.Contains("PopupDefenceOver", e.StackTrace));
        EngineLoop.exceptions.Clear();

        // back to the main scene (Defence.uninitDefence needs the battle): the slot left the war page to come back to
        SceneControl.loadMain();
        TestGame.runUntil(() => TestGame.active<Page_Battle>() != null && TestGame.server.requests.Count(r => r == "war/WarInfo") == 2);
        TestGame.runUntil(() => TestGame.active<Page_Battle>().textMyBattleGradeName.text == "階級 2");
        Assert.Equal("0/100", TestGame.active<Page_Battle>().textExp.text);
        Assert.Equal(60, PlayerData.player.medal);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theRankingIsSortedByRankAndSplitIntoPages()
    {
        XElement stored = TestGame.server.state.listOf("rank_player");
        stored.RemoveAll();
        foreach (int rank in Enumerable.Range(1, 25).OrderBy(r => (r * 7) % 25))
        {
            stored.Add(new XElement("rank_player", new XAttribute("id", 100 + rank), new XAttribute("name", "P" + rank),
                new XAttribute("level", 10), new XAttribute("rank", rank)));
        }
        TestGame.toMain();
        GameObject.Find("page_main").SendMessage("onClickRank");
        TestGame.runUntil(() => TestGame.active<RankPopup>() != null);
        RankPopup popup = TestGame.active<RankPopup>();
        Func<string[]> ranks = () => popup.trContent.GetComponentsInChildren<RankSlot>().Select(s => s.textRank.text).ToArray();

        Assert.Equal(Enumerable.Range(1, 20).Select(r => r.ToString()), ranks());
        Assert.True(popup.btnNext.interactable);
        popup.SendMessage("onClickNext");
        Assert.Equal(Enumerable.Range(21, 5).Select(r => r.ToString()), ranks());
        Assert.False(popup.btnNext.interactable);
        Assert.True(popup.btnPrev.interactable);

        // the tower tab asks for type 2 and starts again from the first page
        popup.SendMessage("onClickTab", 2);
        TestGame.runUntil(() => RankLogic.towerRankList != null);
        Assert.Equal(Enumerable.Range(1, 20).Select(r => r.ToString()), ranks());
        Assert.Empty(EngineLoop.exceptions);
    }
}
