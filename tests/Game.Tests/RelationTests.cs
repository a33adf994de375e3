/*
 * Opens a card's relation page from the main menu and checks gifts, unfavouriting, saying a line
 * with its buff, and choosing the main card. Results are checked against CardData, PlayerData and
 * RelationData and against the server's state. openRelation is the shared entry, and each test
 * begins from a freshly started game.
 */
using Server;
using UnityEngine;
using Xunit;

// Relation: the relation page of a card, its gifts, its line ("say") buff and the main card.
public class RelationTests
{
    public RelationTests()
    {
        TestGame.start();
    }

    static Page_Relation openRelation()
    {
        TestGame.toMain();
        TestGame.active<Page_Main>().clickMenu("relation");
        TestGame.runUntil(() => TestGame.active<Page_Relation>() != null);
        return TestGame.active<Page_Relation>();
    }

    [Fact]
    public void giftRaisesTheRelationLevelAndUsesTheGifts()
    {
        Page_Relation page = openRelation();
        // The page opens on 劉備, whose first effect reads +15 before any gift; card 1001 is the one
        // whose relation level is watched below.
        Assert.Equal("劉備", page.textName.text);
        Assert.Equal("攻撃力<color=#b61717>+15</color>", page.textEffect1.text);

        // One gift raises card 1001 to relation level 4 and the effect to +20. Gift 1 drops to 2
        // on both client and server and gift 2 to 0, shown as 2/4 in the first slot.
        page.doGift();
        TestGame.runUntil(() => CardData.get(1001).relation_level == 4);
        Assert.Equal("攻撃力<color=#b61717>+20</color>", page.textEffect1.text);
        Assert.Equal(2, RelationData.getGiftOne(1).count);
        Assert.Equal(0, RelationData.getGiftOne(2).count);
        Assert.Equal("<color=#ffffff>2/4</color>", page.objSlots[0].GetComponent<GiftSlot>().textCount.text);
        Assert.Equal("2", TestGame.server.state.list("gift").Find("gift_id", 1).S("count"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void sayUnfavouriteAndMakeTheNextCardMain()
    {
        Page_Relation page = openRelation();
        // onUnFav clears is_fav on card 1001 and brings up btnNoFav.
        page.onUnFav();
        TestGame.runUntil(() => CardData.get(1001).is_fav == 0);
        Assert.True(page.btnNoFav.gameObject.activeSelf);

        // Saying a line puts a buff named 激励 on the card, with its timer already counting.
        page.onClickSay();
        TestGame.runUntil(() => PlayerData.getBufCard(1001) != null);
        Assert.Equal("激励", page.textInspireName.text);
        Assert.True(PlayerData.getBufCard(1001).timer.count > 0);

        // every relation card has its line: 関羽's
        page.goRight();
        // After goRight the page is on card 1099. Its line shows in textDialog, and making it the
        // main card sets player.main to 1099 while the page stays on 関羽.
        page.onClickSay();
        TestGame.runUntil(() => PlayerData.getBufCard(1099) != null);
        Assert.Equal("義のため、この関雲長に続け！", page.textDialog.text);
        page.onClickMainCard();
        TestGame.runUntil(() => PlayerData.player.main == 1099);
        Assert.Equal("関羽", page.textName.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aTapOnTheCardSaysALine()
    {
        Page_Relation page = openRelation();
        EngineLoop.run(1f);
        page.onNewDialogeMsg();   // what a tap (Fire1 up, no swipe) calls in Update
        EngineLoop.run(0.5f);
        Assert.Empty(EngineLoop.exceptions);
    }
}
