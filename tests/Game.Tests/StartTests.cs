/*
 * Checks the start of the game. It covers the login step by step, an error reply, the new-version
 * popup, a signed-in account with its logout, loading into the main page, the retry popup when the
 * server does not answer, and the maintenance reply. Most tests go through TestGame.toTitle or
 * toMain. The first test instead calls each init and both login stages itself.
 */
using System;
using Server;
using UnityEngine;
using Xunit;

// The start: the login against the server stand-in, scLoading to the main page.
public class StartTests
{
    public StartTests()
    {
        TestGame.start();
    }

    [Fact]
    public void loginFillsThePlayerTheCardsAndTheModels()
    {
        // The inits run before any request: settings, data and view, then Comm, ModelLoader and
        // TickGenerator on the test host, and last the server's URL.
        Setting.init();
        GameData.init();
        GameView.init();
        TestGame.Host host = TestGame.host();
        Comm.init(host);
        ModelLoader.init(host);
        TickGenerator.init(host);
        Comm.initUrl(TestGame.server.baseUrl);

        bool loggedIn = false;
        // The first stage reports through its callback. The wait also covers the PlayerPrefs keys
        // card_c, script_c and tower_c written by the model loads.
        GameServer.startLoginProcess(() => loggedIn = true);
        // the models load beside the login, as on the title
        TestGame.runUntil(() => loggedIn && PlayerPrefs.HasKey("card_c") && PlayerPrefs.HasKey("script_c") && PlayerPrefs.HasKey("tower_c"));
        bool loaded = false;
        // startUserLogin is started only after the first stage has finished; it fills the player
        // Tester and the 8 cards.
        GameServer.startUserLogin(() => loaded = true);
        TestGame.runUntil(() => loaded);

        Assert.Equal("Tester", PlayerData.player.name);
        Assert.Equal(8, CardData.getCardList().Count);
        Assert.Equal("劉備", CardData.get(PlayerData.player.main).model.name1);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void errorReplyOpensTheDecisionPopup()
    {
        TestGame.toTitle();
        Comm.initUrl(TestGame.server.baseUrl);
        bool shown = false;
        // The unknown action gets an error reply; chkErrorMsg shows it in a DecisionPopup and
        // returns true.
        Comm.request("no/SuchAction", null, res => shown = GameData.chkErrorMsg(res));
        TestGame.runUntil(() => shown);
        DecisionPopup popup = TestGame.active<DecisionPopup>();
        Assert.NotNull(popup);
        Assert.Equal("unknown action", popup.detail.text);
    }

    [Fact]
    public void noOnTheNewVersionPopupDoesNotLogIn()
    {
        // Version 1.0.2 set on the server leads the title to a second popup about a new version.
        TestGame.server.state.get("client").Set("version", "1.0.2");
        TestGame.toTitle();
        Input.tap();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        TestGame.active<DecisionPopup>().btnNo.onClick.Invoke();   // sign-in refused: go on
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Contains("新しいバージョン", TestGame.active<DecisionPopup>().detail.text);

        // Answering No on the version popup must stop the login: five seconds pass with no
        // auth/UserData and no main page.
        TestGame.active<DecisionPopup>().btnNo.onClick.Invoke();
        EngineLoop.run(5f);
        Assert.DoesNotContain("auth/UserData", TestGame.server.requests);
        Assert.Null(TestGame.active<Page_Main>());
    }

    [Fact]
    public void aSignedInAccountLogsInAndTheOptionsLogoutLeadsBackToTheTitle()
    {
        // The account comes from GOOGLE_PLAY_ACCOUNT. The wrapped auth/Login handler records the
        // platform and user data sent, then hands over to the kept handler.
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", "player01");
        string sent = null;
        Func<Req, Reply> login = TestGame.server.actions["auth/Login"];
        TestGame.server.actions["auth/Login"] = r => { sent = r.S("platform") + " " + r.S("user_data"); return login(r); };
        TestGame.toTitle();
        Input.tap();
        TestGame.runUntil(() => TestGame.active<Page_Main>() != null);
        Assert.Equal("googlegames {\"id\":\"player01\", \"name\":\"player01\"}", sent);
        Assert.Contains("Tester", TestGame.screen());

        TestGame.active<Page_Main>().clickOption();
        TestGame.runUntil(() => TestGame.active<OptionPopup>() != null);
        OptionPopup option = TestGame.active<OptionPopup>();
        Assert.Equal("ログアウト", option.textConBtnText.text);
        // For a connected account the button reads ログアウト; confirming returns to TitleMain and
        // Page_Main is gone.
        option.onClickAccountConnectOrLogout();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("googlegamesとの連携を解除してログアウトしますか？", TestGame.active<DecisionPopup>().detail.text);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<TitleMain>() != null);
        Assert.Null(TestGame.active<Page_Main>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void loadingReachesTheMainPageWithThePlayersData()
    {
        TestGame.toMain();
        Page_Main main = TestGame.active<Page_Main>();
        Assert.True(main.gameObject.activeInHierarchy);
        string screen = TestGame.screen();
        Assert.Contains("Tester", screen);
        Assert.Contains(Number.commaInt(PlayerData.player.silver), screen);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void noAnswerShowsTheRetryPopupWhoseRetrySendsTheRequestAgain()
    {
        TestGame.toMain();
        // The port is kept so a new server can listen where the client already points.
        int port = TestGame.server.port;
        TestGame.server.stop();
        TestGame.active<Page_Main>().onClickRank();
        TestGame.runUntil(() => TestGame.active<RetryAlet>() != null);
        EngineLoop.run(1f);   // the other requests in flight fail too; one popup holds the first
        TestGame.server = new StandInServer();
        TestGame.server.start(port);
        TestGame.active<RetryAlet>().onRetry();
        TestGame.runUntil(() => TestGame.active<RankPopup>() != null);
        Assert.Null(TestGame.active<RetryAlet>());
        // The new server's request list starts with the retried ranking/RankList.
        Assert.Contains("ranking/RankList", TestGame.server.requests[0]);
    }

    [Fact]
    public void maintenanceReplyLeadsBackToTheTitle()
    {
        TestGame.toMain();
        // A failStatus of 503 makes the server fail requests with that status, which the client
        // shows as the maintenance message.
        TestGame.server.failStatus = 503;
        QuestLogic2.doGetQuest2ListOnly();
        TestGame.runUntil(() => TestGame.active<BasePopup>() != null);
        BasePopup popup = TestGame.active<BasePopup>();
        Assert.Equal("メンテナンス時間です。", popup.detail.text);
        // The failure is cleared before OK, so the requests that follow get normal replies while
        // the game returns to the title.
        TestGame.server.failStatus = 0;
        popup.btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<TitleMain>() != null && TestGame.active<Page_Main>() == null);
    }
}
