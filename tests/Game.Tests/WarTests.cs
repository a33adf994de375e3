using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// PvP war and the rankings: a fight runs the defence battle in PvP mode against the opponent's cards, for its BP; new opponents.
public class WarTests
{
    public WarTests()
    {
        TestGame.start();
    }

    static Page_Battle openWar()
    {
        GameObject.Find("page_main").SendMessage("clickMenu", "battle");
        // the page's grade, points and BP texts come from WarData.player_war, so the wait covers
        // both the page and that data.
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
        Assert.Equal("5/5", page.textBpCount.text);

        page.objSlot1.SendMessage("onClick");
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Play, 30f);
        Assert.Equal(InterDefence.DefenceType.PVP, InterDefence.type);
        Assert.Contains("Tester VS 曹操", TestGame.screen());
        // the opponent's twelve cards are loaded and some of its units are already on the field
        // when play begins.
        Assert.Equal(12, InterDefence.oppoCardList.Count);
        Assert.True(DefenceMain.base2.getUnitCount() > 0);

        // both armies stand on the field and fight by themselves
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Result, 200f);
        Assert.Equal(DefenceMain.DefenceResult.Win, DefenceMain.result);
        TestGame.runUntil(() => TestGame.screen().Contains("경험치 획득량: +10"));
        // the fight's 10 points take the shown 90 to 100.
        Assert.Equal(100, WarData.player_war.point1);

        // the result popup's button: back to the war page the fight started from
        GameObject.Find("PopupDefenceOver").SendMessage("btnWin2");
        // WarInfo is asked for once on the first opening and again on the return, so waiting for
        // the second call means the page holds data from after the fight.
        TestGame.runUntil(() => TestGame.active<Page_Battle>() != null && TestGame.server.requests.Count(r => r == "war/WarInfo") == 2);
        TestGame.runUntil(() => TestGame.active<Page_Battle>().textMyBattleGradeName.text == "階級 2");
        // reaching 100 of 100 moves the grade from 1 to 2 and starts the points again from 0.
        Assert.Equal("0/100", TestGame.active<Page_Battle>().textExp.text);
        Assert.Equal("4/5", TestGame.active<Page_Battle>().textBpCount.text);   // the fight's BP
        Assert.Equal(60, PlayerData.player.medal);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aRefreshDrawsNewOpponentsAndAnInstantOneCostsGems()
    {
        TestGame.server.state.player.SetAttributeValue("cash", 150);
        TestGame.toMain();
        Page_Battle page = openWar();
        Func<string> names = () => string.Join(",", new[] { page.objSlot1, page.objSlot2 }.Select(o => o.GetComponent<BattleTargetSlot>().textName.text));
        Assert.Equal("曹操,孫権", names());

        // the first is free and starts the wait for the next; one before its end is instant, for ValueRefreshWar gems
        page.onClickSearch();
        TestGame.runUntil(() => names() == "袁紹,董卓");
        // the wait shows as 9 or 10 minutes because seconds pass between the search and this
        // check.
        Assert.Matches(@"^00:(09|10):\d\d$", page.textRefresh.text);
        Assert.Equal("100", page.textUseSearch.text);
        Assert.Equal(150, PlayerData.player.cash);
        // a second search during the wait is instant and costs the shown 100 gems: 150 - 100
        // leaves 50, and the opponents cycle back to the first pair.
        page.onClickSearch();
        TestGame.runUntil(() => names() == "曹操,孫権");
        Assert.Equal(50, PlayerData.player.cash);

        // with 50 gems left the next instant search can't be paid for, so the game offers the shop
        // instead; accepting opens the pay popup and the opponents stay as they were.
        page.onClickSearch();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("ダイヤが足りません。\nショップへ移動しますか？", TestGame.active<DecisionPopup>().detail.text);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        Assert.Equal("曹操,孫権", names());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theRankingsAreSortedByRankSplitIntoPagesAndShowTheirRecords()
    {
        // the war ranking: the stock three, then 22 more players
        XElement stored = TestGame.server.state.listOf("war_rank");
        // the key (r * 7) % 25 stores the ranks out of order, so only the popup's own sort can
        // list them in order: rank 25 gets key 0, 18 gets 1, 11 gets 2, 4 gets 3, and so on.
        foreach (int rank in Enumerable.Range(4, 22).OrderBy(r => (r * 7) % 25))
        {
            stored.Add(new XElement("rank_player", new XAttribute("id", 100 + rank), new XAttribute("name", "P" + rank),
                new XAttribute("level", 10), new XAttribute("rank", rank)));
        }
        TestGame.toMain();
        GameObject.Find("page_main").SendMessage("onClickRank");
        TestGame.runUntil(() => TestGame.active<RankPopup>() != null);
        RankPopup popup = TestGame.active<RankPopup>();
        Func<string[]> ranks = () => popup.trContent.GetComponentsInChildren<RankSlot>().Select(s => s.textRank.text).ToArray();
        Func<RankSlot> first = () => popup.trContent.GetComponentsInChildren<RankSlot>().First();

        // 25 players split into a first page of 20 and a last page of 5, where Next turns off and
        // Prev stays on.
        Assert.Equal(Enumerable.Range(1, 20).Select(r => r.ToString()), ranks());
        Assert.Equal("LV 18 馬超", first().textName.text);
        Assert.Equal("25勝 5敗 勝率83%", first().textDetail.text);
        // the player's own war rank and record appear apart from the list.
        Assert.Equal("3位", popup.textWarRank.text);
        Assert.Equal("1勝 0敗 勝率100%", popup.textWarDetail.text);
        Assert.True(popup.btnNext.interactable);
        popup.SendMessage("onClickNext");
        Assert.Equal(Enumerable.Range(21, 5).Select(r => r.ToString()), ranks());
        Assert.False(popup.btnNext.interactable);
        Assert.True(popup.btnPrev.interactable);

        // the tower tab asks for type 2: its own ranking, from the first page
        popup.SendMessage("onClickTab", 2);
        // the tower ranking loads only when its tab is picked, so the test waits for the list to
        // arrive.
        TestGame.runUntil(() => RankLogic.towerRankList != null);
        Assert.Equal(new[] { "1", "2", "3" }, ranks());
        Assert.Equal("LV 20 趙雲", first().textName.text);
        Assert.Equal("最高3階 クリア2回", first().textDetail.text);
        Assert.Empty(EngineLoop.exceptions);
    }
}
