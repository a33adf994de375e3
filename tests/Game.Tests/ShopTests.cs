/*
 * Opens the shop from the main page and checks buying an item, refreshing a shop, buying AP with
 * gems, claiming a daily premium and store purchases. Store purchases go through the test hooks of
 * StandardPurchasingModule. openShop waits until the item 張飛 is listed. buyInPayPopup opens the
 * pay popup on a tab, presses buy on the slot with the given title and answers yes. The purchase
 * tests watch testConfirmed to see when, if ever, a store purchase is confirmed relative to the
 * server's reply.
 */
using System.Linq;
using System.Xml.Linq;
using Server;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop page, the pay popup (gems, premium) and a store purchase through the Unity IAP stand-in.
public class ShopTests
{
    public ShopTests()
    {
        TestGame.start();
    }

    static Page_Shop openShop()
    {
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("clickMenu", "shop");
        // Waiting on a listed item rather than on the page alone makes sure the shop's items have
        // arrived before a test reads them.
        TestGame.runUntil(() => Object.FindObjectsOfType<ShopListItem>().Any(i => i.textDesc.text == "張飛"));
        return TestGame.active<Page_Shop>();
    }

    // the pay popup on a tab, and its slot titled `title` asked to buy: the Decision answered yes
    static void buyInPayPopup(int tab, string title)
    {
        TestGame.active<Page_Shop>().onClickPay();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        TestGame.active<PayPopup>().onClickTab(tab);
        PaySlot slot = Object.FindObjectsOfType<PaySlot>().First(s => s.textTitle.text == title);
        slot.onClickBuy();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
    }

    [Fact]
    public void buyingThroughTheBuyPopupUpdatesThePlayerAndTheShop()
    {
        Page_Shop page = openShop();
        EngineLoop.run(1.5f);
        // After 1.5 seconds the refresh counter must read 30:00 or 29:5 followed by a digit.
        Assert.Matches("^次の更新まで (29:5|30:00)", page.textRefreshRemain.text);
        int silver = PlayerData.player.silver;

        // Buying 張飛 is checked end to end: it costs 5,000 silver, adds card 1041, raises shop 1 to
        // level 2 and empties item 2, whose buy button is then disabled.
        Object.FindObjectsOfType<ShopListItem>().First(i => i.textDesc.text == "張飛").onClickBuy();
        TestGame.runUntil(() => TestGame.active<ShopBuyPopup>() != null);
        Assert.Equal("5,000", TestGame.active<ShopBuyPopup>().textPrice.text);
        TestGame.active<ShopBuyPopup>().onClickBuy();
        TestGame.runUntil(() => TestGame.active<ShopLevelPopup>() != null);
        EngineLoop.run(1f);

        Assert.Equal(silver - 5000, PlayerData.player.silver);
        Assert.NotNull(CardData.get(1041));
        Assert.Equal(2, ShopData.getShop(1).level);
        Assert.Equal(0, ShopData.getShop(1).getItemOne(2).count);
        Assert.False(Object.FindObjectsOfType<ShopListItem>().First(i => i.textDesc.text == "張飛").btnBuy.interactable);
        Assert.Equal("LV 2 雑貨屋", page.textShopName.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void refreshingAShopAfterTheDecisionTakesItsGemsAndRestocksAndItsDetailShows()
    {
        Page_Shop page = openShop();
        // Item 2's count is set to 0 on the server after the page has loaded, so only the refresh
        // brings the restocked count of 1 to the client.
        TestGame.server.state.list("shop").Find("id", 1).Element("item_list").Elements().Find("idx", 2).Set("count", 0);
        int cash = PlayerData.player.cash;

        page.onClickRefresh();
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        // No shop/doRefresh may be sent before the decision is answered; OK then costs 30 cash.
        Assert.DoesNotContain("shop/doRefresh", TestGame.server.requests);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => PlayerData.player.cash == cash - 30);

        Assert.Equal(1, ShopData.getShop(1).getItemOne(2).count);

        // the shop's detail link
        EngineLoop.run(1.5f);
        page.onClickOnDetail();
        TestGame.runUntil(() => TestGame.active<GachaDetail>() != null);
        Assert.Equal("雑貨屋の商品は30分ごとに入れ替わります。", TestGame.active<GachaDetail>().textDetail.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void apBoughtWithGems()
    {
        // AP starts at 10. The purchase on tab 5 brings it to 70 for 10 cash and counts ap_buy as
        // 1.
        TestGame.server.state.player.Set("ap", 10);
        openShop();
        int cash = PlayerData.player.cash;

        buyInPayPopup(5, "AP回復");
        TestGame.runUntil(() => PlayerData.player.ap == 70);

        Assert.Equal(cash - 10, PlayerData.player.cash);
        Assert.Equal(1, PlayerData.player.ap_buy);
        Assert.Contains(L.get("ID_POPUP_PAYMENT_MSG_AP_BUY_COM"), TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theDailyPremiumIsClaimedOnce()
    {
        // premium1 is made claimable with 30 cash before login.
        TestGame.server.state.list("premium").Find("key", "premium1").Set("left", 30).Set("cash", 30).Set("possible", 1);
        openShop();
        int cash = PlayerData.player.cash;
        TestGame.active<Page_Shop>().onClickPay();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        TestGame.active<PayPopup>().onClickTab(1);
        PayBigSlot slot = TestGame.active<PayBigSlot>();
        Assert.Equal(L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET"), slot.textBtnName.text);

        slot.onClickBuy();
        TestGame.runUntil(() => PlayerData.player.cash == cash + 30);
        EngineLoop.run(0.5f);

        Assert.Equal(0, PlayerData.player.premiumPoss);
        Assert.False(TestGame.active<PayBigSlot>().btnBuy.interactable);
        // The premium claim goes through the server only, so no store purchase is confirmed.
        Assert.Empty(StandardPurchasingModule.testConfirmed);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aStorePurchaseTheBillingRefusesGrantsNothing()
    {
        openShop();
        int cash = PlayerData.player.cash;

        // With testPurchaseSucceeds not set in this test, the store refuses. Its PaymentDeclined
        // reason is shown, no iap/doIap is sent, and cash is unchanged on client and server.
        buyInPayPopup(4, "ダイヤ100個");
        TestGame.runUntil(() => TestGame.active<BasePopup>() != null);
        EngineLoop.run(1f);

        Assert.Equal("PaymentDeclined", TestGame.active<BasePopup>().detail.text);
        Assert.DoesNotContain("iap/doIap", TestGame.server.requests);
        Assert.Equal(cash, PlayerData.player.cash);
        Assert.Equal(cash, TestGame.server.state.player.I("cash"));
        Assert.Empty(StandardPurchasingModule.testConfirmed);
    }

    [Fact]
    public void aPaidStorePurchaseIsConsumedOnlyAfterTheServersResult()
    {
        openShop();
        StandardPurchasingModule.testPurchaseSucceeds = true;
        int cash = PlayerData.player.cash;
        // The existing iap/doIap handler is kept so the second phase can wrap it.
        var doIap = TestGame.server.actions["iap/doIap"];
        // Records how many purchases were confirmed at the moment the server received the receipt;
        // -1 stays if it never arrived.
        int confirmedOnArrival = -1;

        // the server refuses the receipt: nothing is consumed, nothing granted
        TestGame.server.actions["iap/doIap"] = r => Reply.error(2, "receipt refused");
        buyInPayPopup(4, "ダイヤ100個");
        TestGame.runUntil(() => TestGame.server.requests.Contains("iap/doIap"));
        EngineLoop.run(1f);
        Assert.Empty(StandardPurchasingModule.testConfirmed);
        Assert.Equal(cash, PlayerData.player.cash);
        // OK closes the refusal's decision popup before the second attempt.
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();

        // it accepts: consumed after its iap_result
        TestGame.server.actions["iap/doIap"] = r => { confirmedOnArrival = StandardPurchasingModule.testConfirmed.Count; return doIap(r); };
        buyInPayPopup(4, "ダイヤ100個");
        TestGame.runUntil(() => StandardPurchasingModule.testConfirmed.Count > 0);
        EngineLoop.run(0.5f);

        // A count of 0 on arrival shows dia_100 was confirmed only after the server's reply, and
        // the 100 cash was granted afterwards.
        Assert.Equal(0, confirmedOnArrival);
        Assert.Equal(new[] { "dia_100" }, StandardPurchasingModule.testConfirmed);
        Assert.Equal(cash + 100, PlayerData.player.cash);
        Assert.Contains(L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET_CASH", "100"), TestGame.screen());
    }
}
