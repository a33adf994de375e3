/*
 * Opens the search page from the main page and checks starting a search, the silver check before a
 * start, completion when the timer runs out, and a player with a single area. Tests that need a
 * given search write it into the server's player_search before openSearch logs in. The others act
 * through the page's handlers by SendMessage, in the order mode, army, start.
 */
using UnityEngine;
using Xunit;

// Search (expeditions): the page from the main page, the army, the start and its silver, the timer, the reward popup.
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
        // The mode and the army are chosen before the start, and army_data is awaited so the start
        // goes out with a filled army.
        page.SendMessage("onClickSelectMode");
        page.SendMessage("onClickSelectArmy");
        TestGame.runUntil(() => SearchData.playerSearch.army_data.Length > 0);
        page.SendMessage("onClickStart");
        TestGame.runUntil(() => SearchData.playerSearch.status == 1);
        EngineLoop.run(1.5f);

        // The server stores army_data as cards 1001 and 1050 followed by two empty places.
        Assert.Equal("1001,1050,,", TestGame.server.state.get("player_search").Attribute("army_data").Value);
        // The remaining time must read 00:00 or 00:01 followed by seconds, since some time passes
        // between the start and this check.
        Assert.Matches(@"^残り 00:0[01]:\d\d$", page.textRemain.text);
        Assert.Equal("29,950", page.silverPanel.textValue.text);   // the area's 50 silver
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aStartWithTooLittleSilverOffersTheShop()
    {
        // Silver is lowered on the server before login, so the client starts with 10.
        TestGame.server.state.player.SetAttributeValue("silver", 10);
        Page_Search page = openSearch();
        page.SendMessage("onClickSelectMode");
        page.SendMessage("onClickSelectArmy");
        TestGame.runUntil(() => SearchData.playerSearch.army_data.Length > 0);
        page.SendMessage("onClickStart");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("シルバーが足りません。\nショップへ移動しますか？", TestGame.active<DecisionPopup>().detail.text);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        // The search stays at status 0 on the server because the start was never accepted.
        Assert.Equal("0", TestGame.server.state.get("player_search").Attribute("status").Value);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theTimerRunningOutCompletesTheSearchAndOpensTheRewardPopup()
    {
        // A running search that ends three seconds from the server's clock is written before
        // login, so the page opens on it.
        TestGame.server.state.get("player_search").SetAttributeValue("status", 1);
        TestGame.server.state.get("player_search").SetAttributeValue("area", "5,s0*300");
        TestGame.server.state.get("player_search").SetAttributeValue("army_data", "1001,1050,,");
        long end = Server.State.now() + 3;
        TestGame.server.state.get("player_search").SetAttributeValue("end_at", end);
        openSearch();
        // Right after opening, nothing may have been completed yet.
        Assert.DoesNotContain("search/doCompleteSearch", TestGame.server.requests);
        // the frames run faster than the clock: the server completes a search only once its end_at has passed
        while (Server.State.now() < end) System.Threading.Thread.Sleep(50);

        TestGame.runUntil(() => TestGame.active<SearchRewardPopup>() != null);
        Assert.Contains("search/doCompleteSearch", TestGame.server.requests);
        Assert.Equal("物見櫓", TestGame.active<SearchRewardPopup>().textName.text);
        // The search reward brings silver to 30300.
        TestGame.runUntil(() => PlayerData.player.silver == 30300);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aSingleAreaIsShownAndSelected()
    {
        // Clearing areas 2 to 4 leaves a single area. Selecting the mode must then raise no
        // exception and keep the title.
        foreach (string a in new[] { "search_area2", "search_area3", "search_area4" })
            TestGame.server.state.get("player_search").SetAttributeValue(a, "");
        Page_Search page = openSearch();
        Assert.Equal("物見櫓", page.textTitle.text);
        page.SendMessage("onClickSelectMode");
        EngineLoop.run(0.5f);
        Assert.Empty(EngineLoop.exceptions);
        Assert.Equal("物見櫓", page.textTitle.text);
    }
}
