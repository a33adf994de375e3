using System.Linq;
using Server;
using UnityEngine;
using Xunit;

// Mail: the list by tab, reading, deleting, taking all rewards, writing.
public class MailTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own game start and its own
    /// popup.
    /// </summary>
    PostPopup post;

    public MailTests()
    {
        TestGame.start();
        TestGame.toMain();
        TestGame.active<Page_Main>().clickPost();
        // The popup is read only once it is active, since it may not open on the same frame as the
        // click.
        TestGame.runUntil(() => TestGame.active<PostPopup>() != null);
        post = TestGame.active<PostPopup>();
    }

    [Fact]
    public void takingAllRewardsAddsThemToThePlayerAndEmptiesTheRewardTab()
    {
        // Read before the rewards are taken, so the asserts can add the two reward mails' 50 cash
        // and 1000 silver to these totals.
        int cash = PlayerData.player.cash, silver = PlayerData.player.silver;
        post.onClickTab(2);
        TestGame.runUntil(() => MailData.getRewardMailList().Count == 2);

        // On the reward tab this button takes every reward; on the normal tab the same button
        // opens the writing popup.
        post.onCLickBtnG();
        TestGame.runUntil(() => MailData.getRewardMailList().Count == 0);

        Assert.Equal(cash + 50, PlayerData.player.cash);
        Assert.Equal(silver + 1000, PlayerData.player.silver);
        // The server's stored cash must match the client's, not only the number shown.
        Assert.Equal(cash + 50, TestGame.server.state.player.I("cash"));
        Assert.True(post.objBlank.activeSelf);
        Assert.Equal("0", post.textCurCount.text);
        Assert.Empty(TestGame.server.state.list("mail").With("type", 1));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void writingWithAnEmptyFieldSendsNothing()
    {
        post.onCLickBtnG();   // the normal tab: write
        TestGame.runUntil(() => TestGame.active<MailWritePopup>() != null);
        MailWritePopup write = TestGame.active<MailWritePopup>();
        write.inputSender.text = "趙雲";
        write.inputDetail.text = "よろしくお願いします";

        write.onOK();
        TestGame.runUntil(() => TestGame.active<BasePopup>() != null);
        Assert.Equal(L.get("ID_COMMON_CONST_MSG_POST_WRITE_ERROR_TITLE"), TestGame.active<BasePopup>().detail.text);
        // The title is still empty here, so the check must stop the send before any request goes
        // out.
        Assert.DoesNotContain("mail/doSendMail", TestGame.server.requests);

        write.inputTitle.text = "ごあいさつ";
        write.onOK();
        TestGame.runUntil(() => TestGame.server.state.list("sent_mail").Count == 1);
        Assert.Equal("ごあいさつ", TestGame.server.state.list("sent_mail")[0].S("title"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void readingAMailShowsItLowersTheUnreadCountAndItCanBeDeleted()
    {
        // The start data has two unread normal mails; reading one must bring this count to 1.
        Assert.Equal(2, MailData.remainNormal);
        PostListItem item = Object.FindObjectsOfType<PostListItem>().First(p => p.textTitle.text == "ようこそ");
        item.onClickPost();
        TestGame.runUntil(() => post.objView.activeSelf);

        Assert.Equal("ゲームを楽しんでください。", post.textDetail.text);
        Assert.Equal(1, MailData.remainNormal);

        post.deleteOne();
        TestGame.runUntil(() => MailData.getNormalMailList().Count == 1);
        Assert.Null(TestGame.server.state.list("mail").Find("id", 2));
        Assert.Empty(EngineLoop.exceptions);
    }
}
