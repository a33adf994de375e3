using System.Linq;
using Server;
using UnityEngine;
using Xunit;

// Gacha: the list on the gacha page, a draw through a list item into the scGacha scene, its cost, the step gacha's retry.
public class GachaTests
{
    /// <summary>
    /// Each test gets a fresh instance and so a fresh game start.
    /// </summary>
    public GachaTests()
    {
        TestGame.start();
    }

    internal static GachaListItem openGachaItem(string name)
    {
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("clickMenu", "gacha");
        TestGame.runUntil(() => TestGame.active<Page_Gacha>() != null);
        // First throws if no list item carries that name.
        return Object.FindObjectsOfType<GachaListItem>().First(i => i.textName.text == name);
    }

    [Fact]
    public void aDrawThroughTheListItemAddsTheCardAndShowsItInTheGachaScene()
    {
        // Card 1041 is absent before the draw, so its presence afterwards comes from this draw.
        Assert.Null(CardData.get(1041));
        openGachaItem("ノーマル召喚").SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        Assert.Equal("張飛", CardData.get(1041).model.name1);

        Gacha gacha = TestGame.active<Gacha>();
        // gachaPlay and 12 seconds of frames play the draw animation; playNextGachaItem then leads
        // to the result object.
        gacha.SendMessage("gachaPlay");
        EngineLoop.run(12f);
        gacha.SendMessage("playNextGachaItem");
        TestGame.runUntil(() => gacha.gachaResultObject.activeInHierarchy);
        Assert.Contains("LV 1 張飛", gacha.gachaResultObject.GetComponentInChildren<GachaCardSlot>().textName.text);

        // that was the free draw: the points are kept, the next draw takes its 100
        Assert.Equal(500, GachaData.getPlayerGacha().point1);
        // A retry from the same scene is paid, so point1 goes from 500 to 400.
        gacha.SendMessage("retryGacha");
        TestGame.runUntil(() => GachaData.getPlayerGacha().point1 == 400);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void eachCountOfACardDrawnTwiceHasItsSlot()
    {
        openGachaItem("ノーマル召喚").SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        // The card list is reset and one card is added whose gacha field is "1 2". initGacha then
        // lays out one slot per count, so the first two slots read x1 and x2.
        Gacha.initCardList();
        Gacha.addGachaCard(new Card { card_id = 1041, gacha = "1 2" });
        Gacha gacha = TestGame.active<Gacha>();
        gacha.initGacha();
        // The true argument includes inactive slots.
        string[] counts = gacha.gachaResultObject.GetComponentsInChildren<GachaCardSlot>(true).Select(s => s.textCount.text).ToArray();
        Assert.Equal(new[] { "x1", "x2" }, counts.Take(2).ToArray());
    }

    [Fact]
    public void aDrawLowersTheGemsShownAndADrawPastThemOffersTheShop()
    {
        // The player starts with 300 gems on the server.
        TestGame.server.state.player.Set("cash", 300);
        GachaListItem step = openGachaItem("ステップ召喚");
        step.SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        TestGame.active<Gacha>().exitGacha();
        TestGame.runUntil(() => TestGame.active<Page_Gacha>() != null);
        // After one step draw the page shows 100, so that draw cost 200.
        Assert.Equal("100", TestGame.active<Page_Gacha>().GetComponentInChildren<CashPanel>().textValue.text);

        // The list is rebuilt after returning from the scene, so the item is looked up again.
        step = Object.FindObjectsOfType<GachaListItem>().First(i => i.textName.text == "ステップ召喚");
        step.SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("ダイヤが足りません。\nショップへ移動しますか？", TestGame.active<DecisionPopup>().detail.text);
        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
        // Accepting the shop offer opens PayPopup, and the server still holds 100 gems, so the
        // refused draw charged nothing.
        Assert.Equal(100, TestGame.server.state.player.I("cash"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aStepGachaAsksBeforeDrawingAgain()
    {
        GachaListItem step = openGachaItem("ステップ召喚");
        step.SendMessage("onClickDetail");
        TestGame.runUntil(() => TestGame.active<GachaDetail>() != null);
        // The detail popup is opened and closed first, and one second is run, so that the draw
        // after it is tested with the popup gone.
        Assert.StartsWith("ステップ召喚の提供割合", TestGame.active<GachaDetail>().textDetail.text);
        TestGame.active<GachaDetail>().onClose();
        EngineLoop.run(1f);

        step.SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        TestGame.active<Gacha>().SendMessage("retryGacha");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("もう一度ガチャを回しますか？", TestGame.active<DecisionPopup>().detail.text);
        // While the question is open only the first gacha/doGacha has been sent.
        Assert.Single(TestGame.server.requests, r => r == "gacha/doGacha");

        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        // Confirming sends the second request, and the Gacha scene is shown again.
        TestGame.runUntil(() => TestGame.server.requests.Count(r => r == "gacha/doGacha") == 2);
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        Assert.Empty(EngineLoop.exceptions);
    }
}
