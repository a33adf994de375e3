using System.Linq;
using System.Xml.Linq;
using Server;
using UnityEngine;
using Xunit;

// The guild page: browse and join, make, manage members and requests, chat, banquets and their buffs.
public class GuildTests
{
    public GuildTests()
    {
        TestGame.start();
        TestGame.toMain();
    }

    static Page_Guild openGuild()
    {
        GameObject.Find("/page_main").SendMessage("clickMenu", "guild");
        TestGame.runUntil(() => Object.FindObjectsOfType<GuildListItem>().Any(i => i.textName.text == "蜀漢"));
        return TestGame.active<Page_Guild>();
    }

    static Page_Guild makeGuild(string name)
    {
        Page_Guild page = openGuild();
        page.onClickGuildMake();
        TestGame.runUntil(() => TestGame.active<GuildMakePopup>() != null);
        EngineLoop.run(1.5f);
        GuildMakePopup popup = TestGame.active<GuildMakePopup>();
        popup.inputName.text = name;
        popup.inputDetail.text = "よろしく";
        popup.onClickMake();
        TestGame.runUntil(() => GuildData.guild != null && TestGame.active<GuildMakePopup>() == null);
        EngineLoop.run(1f);
        return page;
    }

    static void openGuildInfo(string name)
    {
        Object.FindObjectsOfType<GuildListItem>().First(i => i.textName.text == name).onClickGuild();
        TestGame.runUntil(() => TestGame.active<GuildInfo>() != null);
        EngineLoop.run(1.5f);
    }

    [Fact]
    public void makingAGuildSetsGuildDataAndShowsItsMembersPanel()
    {
        int silver = PlayerData.player.silver;
        Page_Guild page = makeGuild("新蜀");

        Assert.Equal("新蜀", GuildData.guild.name);
        Assert.Equal(3, GuildData.player_guild.grade);
        Assert.Equal(GuildData.guild.id, PlayerData.player.guild_id);
        Assert.Equal(silver - 10000, PlayerData.player.silver);
        Assert.True(page.guildMemberRighrPanel.activeSelf);
        Assert.Equal("新蜀", page.textGuildName.text);
        Assert.Equal("1/15", page.textGuildMember.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void leavingTheGuildPageBeforeItsRepliesComeThrowsNothing()
    {
        TestGame.server.state.player.Set("guild_id", 501);
        PlayerData.player.guild_id = 501;
        GameObject.Find("/page_main").SendMessage("clickMenu", "guild");
        TestGame.runUntil(() => TestGame.active<Page_Guild>() != null);
        TestGame.active<Page_Guild>().onBack();
        TestGame.runUntil(() => TestGame.active<Page_Main>() != null);
        EngineLoop.run(3f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aChatLineSentComesBackInTheChatListAndOthersArriveWithThePoll()
    {
        Page_Guild page = makeGuild("新蜀");
        page.inputMsg.text = "こんにちは";
        page.sendMsg();
        TestGame.runUntil(() => GuildData.getChatList() != null && GuildData.getChatList().Count == 1);
        EngineLoop.run(0.5f);

        Assert.Equal("こんにちは", GuildData.getChatList()[0].msg);
        Assert.Contains("textSelfSay: こんにちは", TestGame.screen());
        Assert.Equal(string.Empty, page.inputMsg.text);

        // another member's line comes with the 10 s refresh
        TestGame.server.state.listOf("chat").Add(Beans.create("chat", "idx", 9, "player_id", 2, "name", "趙雲", "grade", 1, "type", 1, "msg", "よろしく"));
        TestGame.runUntil(() => GuildData.getChatList().Count == 2, 15f);
        EngineLoop.run(0.5f);
        Assert.Contains("textOtherSay: よろしく", TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aPublicGuildTakesARequestAndAPrivateOneJoinsAtOnce()
    {
        openGuild();
        openGuildInfo("魏武");
        TestGame.active<GuildInfo>().onClickBtn();
        TestGame.runUntil(() => TestGame.active<BasePopup>() != null);
        Assert.Equal(L.get("ID_COMMON_CONST_MSG_GUILD_SEND_REQ_MSG"), TestGame.active<BasePopup>().detail.text);
        Assert.Equal(0, PlayerData.player.guild_id);
        TestGame.active<BasePopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<GuildInfo>() == null);
        EngineLoop.run(1f);

        openGuildInfo("蜀漢");
        TestGame.active<GuildInfo>().onClickBtn();
        TestGame.runUntil(() => PlayerData.player.guild_id == 501);
        EngineLoop.run(1f);

        Assert.Equal("蜀漢", GuildData.guild.name);
        Assert.Equal(1, GuildData.player_guild.grade);
        Assert.Equal("13/20", TestGame.active<Page_Guild>().textGuildMember.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theMasterAcceptsARequestThenRaisesAndExilesTheMember()
    {
        // a new guild has only its maker; a request accepted brings in 黄忠
        Page_Guild page = makeGuild("新蜀");
        page.onClickTab(4);
        TestGame.runUntil(() => TestGame.active<GuildReqListItem>() != null && TestGame.active<GuildReqListItem>().textName.text == "黄忠");
        TestGame.active<GuildReqListItem>().onClickOk();
        TestGame.runUntil(() => GuildData.getGuildReqList().Count == 0);
        EngineLoop.run(0.5f);
        Assert.Equal(L.get("ID_COMMON_CONST_MSG_GUILD_REQ_OK"), TestGame.active<BasePopup>().detail.text);
        Assert.NotNull(TestGame.server.state.list("member").Find("player_id", 4));
        TestGame.active<BasePopup>().btnOk.onClick.Invoke();
        page.onClickTab(3);
        TestGame.runUntil(() => Object.FindObjectsOfType<GuildMemberListItem>().Any(i => i.textName.text == "LV 1 黄忠"));
        Assert.Equal(2, GuildData.getGuildMemberList().Count);
        Object.FindObjectsOfType<GuildMemberListItem>().First(i => i.textName.text == "LV 1 黄忠").onClickThis();
        TestGame.runUntil(() => TestGame.active<GuildMemberInfoPopup>() != null && TestGame.active<GuildMemberInfoPopup>().textName.text == "黄忠");
        GuildMemberInfoPopup popup = TestGame.active<GuildMemberInfoPopup>();
        Assert.True(popup.btnUp.interactable);

        popup.onClickPrivUp();
        TestGame.runUntil(() => GuildData.getMember(4).grade == 2);
        TestGame.runUntil(() => popup.textGrade.text == L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_SUB"));
        Assert.False(popup.btnUp.interactable);

        popup.onClickPrivSuc();
        TestGame.runUntil(() => TestGame.active<GuildMemberInfoPopup>() == null);
        Assert.DoesNotContain(GuildData.getGuildMemberList(), m => m.player_id == 4);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aBanquetOpenedGivesItsBuffAndAnotherIsJoinedForSilver()
    {
        Page_Guild page = makeGuild("新蜀");
        page.onClickOpenBanq();
        TestGame.runUntil(() => TestGame.active<BanqPopup>() != null);
        EngineLoop.run(1.5f);
        TestGame.active<BanqPopup>().onClickMake();
        TestGame.runUntil(() => GuildData.getBanqOne() != null);
        EngineLoop.run(1.5f);

        Buf buf = PlayerData.getBufList().Single();
        Assert.Equal(1, PlayerData.getBufModel(buf.buf_id).type);
        Assert.True(buf.timer.count > 3500);
        Assert.Equal("攻撃力20%アップ", page.textBufName.text);
        Assert.False(page.btnJoin.interactable);   // the opener is in it

        // a member's banquet: joined for its silver, then full for the player
        TestGame.server.state.listOf("banq").RemoveNodes();
        TestGame.server.state.listOf("banq").Add(Beans.create("banq", "id", 77, "buf_id", 3, "grade", 1, "name", "趙雲", "count", 1,
            "max_count", 5, "join_list", "2", "end_at", State.now() + 1800));
        TestGame.runUntil(() => GuildData.getBanq(77) != null, 15f);
        EngineLoop.run(0.5f);
        Assert.True(page.btnJoin.interactable);
        int silver = PlayerData.player.silver;

        page.onClickBanqIn();
        TestGame.runUntil(() => GuildData.getBanq(77).count == 2);
        EngineLoop.run(0.5f);

        Assert.Equal(silver - 1000, PlayerData.player.silver);
        Assert.NotNull(PlayerData.getBuf(3));
        Assert.False(page.btnJoin.interactable);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theBanquetTypeButtonShowsThatTypesBuffs()
    {
        makeGuild("新蜀").onClickOpenBanq();
        TestGame.runUntil(() => TestGame.active<BanqPopup>() != null);
        EngineLoop.run(1f);
        TestGame.active<BanqPopup>().onClickType();
        EngineLoop.run(0.5f);
        Assert.Contains(Object.FindObjectsOfType<GuildBufSlot>(), s => s.gameObject.activeInHierarchy && s.textEffect.text.Contains("経験値"));
        Assert.DoesNotContain(Object.FindObjectsOfType<GuildBufSlot>(), s => s.gameObject.activeInHierarchy && s.textEffect.text.Contains("攻撃力"));
    }

    [Fact]
    public void aMemberLeavesAfterTheDecision()
    {
        openGuild();
        openGuildInfo("蜀漢");
        TestGame.active<GuildInfo>().onClickBtn();
        TestGame.runUntil(() => PlayerData.player.guild_id == 501);
        EngineLoop.run(1.5f);

        TestGame.active<Page_Guild>().onClickGuildInfo();
        TestGame.runUntil(() => TestGame.active<GuildInfo>() != null);
        EngineLoop.run(1.5f);
        TestGame.active<GuildInfo>().onClickBtn();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal(501, PlayerData.player.guild_id);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => PlayerData.player.guild_id == 0);
        EngineLoop.run(1f);

        Assert.Null(TestGame.server.state.get("player_guild"));
        Assert.True(TestGame.active<Page_Guild>().btnMakeGUild.interactable);
        Assert.Empty(EngineLoop.exceptions);
    }
}
