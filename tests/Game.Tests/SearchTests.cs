using UnityEngine;
using Xunit;

// Search (expeditions): the page from the main page, the army, the start, the timer, the reward popup.
public class SearchTests
{
    public SearchTests()
    {
        TestGame.start();
    }

    static Page_Search openSearch()
    {
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("onClickSearch");
        TestGame.runUntil(() => TestGame.active<Page_Search>() != null);
        return TestGame.active<Page_Search>();
    }

    [Fact]
    public void startingASearchStoresTheArmyAndShowsTheRemainingTime()
    {
        Page_Search page = openSearch();
        Assert.Equal("物見櫓", page.textTitle.text);
        page.SendMessage("onClickSelectMode");
        page.SendMessage("onClickSelectArmy");
        TestGame.runUntil(() => SearchData.playerSearch.army_data.Length > 0);
        page.SendMessage("onClickStart");
        TestGame.runUntil(() => SearchData.playerSearch.status == 1);
        EngineLoop.run(1.5f);

        Assert.Equal("1001,1050,,", TestGame.server.state.get("player_search").Attribute("army_data").Value);
        Assert.Matches(@"^残り 00:0[01]:\d\d$", page.textRemain.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theTimerRunningOutCompletesTheSearchAndOpensTheRewardPopup()
    {
        TestGame.server.state.get("player_search").SetAttributeValue("status", 1);
        TestGame.server.state.get("player_search").SetAttributeValue("area", "5,s0*300");
        TestGame.server.state.get("player_search").SetAttributeValue("army_data", "1001,1050,,");
        TestGame.server.state.get("player_search").SetAttributeValue("end_at", Server.State.now() + 3);
        openSearch();
        Assert.DoesNotContain("search/doCompleteSearch", TestGame.server.requests);

        TestGame.runUntil(() => TestGame.active<SearchRewardPopup>() != null);
        Assert.Contains("search/doCompleteSearch", TestGame.server.requests);
        Assert.Equal("物見櫓", TestGame.active<SearchRewardPopup>().textName.text);
        TestGame.runUntil(() => PlayerData.player.silver == 30300);
        Assert.Empty(EngineLoop.exceptions);
    }
}
