using System.Linq;
using Server;
using UnityEngine;
using Xunit;

// Cards: the card list, the CardInfo popup's level-up and traits, the silver error that offers the shop.
public class CardTests
{
    public CardTests()
    {
        TestGame.start();
    }

    // main page → card list → the slot of the card → its CardInfo popup
    static CardInfoPopup openCard(int cardId)
    {
        TestGame.toMain();
        TestGame.active<Page_Main>().clickMenu("card_info");
        TestGame.runUntil(() => TestGame.active<Page_CardInfo>() != null);
        // First throws when no slot on the card list shows the card, so the card id must be among
        // the player's cards.
        ArmyInfoSlot slot = Object.FindObjectsOfType<ArmyInfoSlot>().First(s => s.getCurCard() != null && s.getCurCard().card_id == cardId);
        slot.onClick();
        TestGame.runUntil(() => TestGame.active<CardInfoPopup>() != null);
        return TestGame.active<CardInfoPopup>();
    }

    [Fact]
    public void levelUpInThePopupRaisesTheCardAndItsTexts()
    {
        CardInfoPopup popup = openCard(1115);
        Assert.Equal("LV 5 諸葛亮", popup.title.text);

        popup.onLevelup();
        TestGame.runUntil(() => CardData.get(1115).level == 6);
        Assert.Equal("LV 6 諸葛亮", popup.title.text);
        Assert.Equal("レベル 6", popup.txtLevel.text);
        // The server keeps attributes as strings, so the level is compared as "6".
        Assert.Equal("6", TestGame.server.state.card(1115).S("level"));
        Assert.Equal(29500, PlayerData.player.silver);   // its up_cost
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aLevelUpGainOfAThousandOrMoreIsShown()
    {
        CardInfoPopup popup = openCard(1115);
        // Raising the model's base hp makes the level-up gain pass a thousand; the test only
        // checks that showing it throws nothing.
        CardData.getArmyModel(1115).hp_base = 20000;
        popup.onLevelup();
        TestGame.runUntil(() => CardData.get(1115).level == 6);
        EngineLoop.run(2f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void awakenOpenedFromTheCardPopupIsSentAndShowsTheNewGrade()
    {
        // 劉備 awakens at level 10 with 張飛 (card.xml: req_awake="10|1041*1")
        TestGame.server.state.card(1001).Set("level", 10);
        // addCard gives the player 張飛 at level 1 when not yet owned; the awakening asks for that
        // card alongside level 10.
        TestGame.server.state.addCard(1041);
        CardInfoPopup popup = openCard(1001);

        popup.onAwake();
        TestGame.runUntil(() => TestGame.active<AwakePopup>() != null && TestGame.active<LoadingPage>() == null);
        AwakePopup awake = TestGame.active<AwakePopup>();
        Assert.Equal("10", awake.textReqLevelNum.text);
        awake.onClickAwake();
        TestGame.runUntil(() => CardData.get(1001).awake == 1);
        Assert.Equal("1", TestGame.server.state.card(1001).S("awake"));
        Assert.Equal("<color=#4a1d81>SR</color>", awake.textGrade.text);
        EngineLoop.run(3.5f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void notEnoughSilverOffersTheShop()
    {
        TestGame.server.state.player.Set("silver", 100);
        CardInfoPopup popup = openCard(1115);

        popup.onLevelup();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        // With 100 silver the level-up is refused, OK leads on to the pay popup, and the card
        // stays at level 5.
        Assert.Equal("シルバーが足りません。\nショップへ移動しますか？", TestGame.active<DecisionPopup>().detail.text);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        Assert.Equal(5, CardData.get(1115).level);
    }

    [Fact]
    public void traitCategoryDrawsCandidatesAndOneBecomesTheCardsTrait()
    {
        CardInfoPopup popup = openCard(1115);
        popup.onClickTalent2();
        Assert.Equal("攻撃", popup.btnSelectScroll[0].textName.text);

        popup.btnSelectScroll[0].onClickThis();
        TestGame.runUntil(() => popup.talentLastSelectSlot[0].textName.text == "攻撃強化");

        // The category has drawn its candidates; the second one is chosen and confirmed, after
        // which the server holds trait2 as "2".
        popup.talentLastSelectSlot[1].onClickThis();
        popup.onOkLastSelectTalent();
        TestGame.runUntil(() => popup.slotTalent2.textName.text == "防御強化");
        Assert.Equal("2", TestGame.server.state.card(1115).S("trait2"));
        Assert.Empty(EngineLoop.exceptions);
    }
}
