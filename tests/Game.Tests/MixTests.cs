using System.Linq;
using UnityEngine;
using Xunit;

// Mix (material cards or a scroll into a card) and synthesis (cards into points and a reward card).
public class MixTests
{
    public MixTests()
    {
        TestGame.start();
    }

    /// <summary>
    /// A null resultName picks an item whose result slot is hidden, as for a scroll mix; a name
    /// picks the item whose result slot shows that name.
    /// </summary>
    static MixListItem openMixTab(int tab, string resultName)
    {
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("clickMenu", "mix");
        TestGame.runUntil(() => TestGame.active<Page_Mix>() != null);
        TestGame.active<Page_Mix>().SendMessage("clickTab", tab);
        return Object.FindObjectsOfType<MixListItem>().First(i => i.gameObject.activeInHierarchy
            && i.slotLastResultArmy.gameObject.activeSelf == (resultName != null)
            && (resultName == null || i.slotLastResultArmy.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text.Contains(resultName))));
    }

    [Fact]
    public void aMixUsesUpTheMaterialCardsAndAddsTheResult()
    {
        openMixTab(4, "関羽").SendMessage("onClickMix");
        TestGame.runUntil(() => TestGame.active<MixInfoPopup>() != null);
        // A second's run lets the popup fill in before the mix is sent.
        EngineLoop.run(1f);
        TestGame.active<MixInfoPopup>().doMixArmy();
        // A count of 2 for 1099 marks the mix as done; the materials 1050 and 1080 must then be
        // gone on the client, and 1050 on the server.
        TestGame.runUntil(() => CardData.get(1099).getRealCount() == 2);

        Assert.Equal(0, CardData.get(1050).getRealCount());
        Assert.Equal(0, CardData.get(1080).getRealCount());
        Assert.Null(TestGame.server.state.card(1050));
        Assert.Equal(29000, PlayerData.player.silver);   // the mix's cost
        Assert.Contains("関羽</color>を獲得しました", TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aScrollMixGivesScrolls()
    {
        // The scroll count is read from the server's data before the mix; the mix must add 5 to
        // it.
        int atk = int.Parse(TestGame.server.state.player.Attribute("atk_scroll").Value);
        // The powder is set to exactly the price of 300, so paying it leaves 0.
        TestGame.server.state.player.SetAttributeValue("powder", 300);
        openMixTab(3, null).SendMessage("onClickMixScroll");
        TestGame.runUntil(() => TestGame.active<MixInfoPopup>() != null);
        EngineLoop.run(1f);
        Assert.Equal("300", TestGame.active<MixInfoPopup>().textPrice.text);
        TestGame.active<MixInfoPopup>().doMixArmy();
        TestGame.runUntil(() => PlayerData.player.atk_scroll == atk + 5);
        // paid in magic powder and with the material card that the list item shows
        Assert.Equal(0, PlayerData.player.powder);
        Assert.Equal(0, CardData.get(1080).getRealCount());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void synthesisSendsTheChosenCardsAndShowsTheRewardCard()
    {
        TestGame.server.state.addCard(1062);   // no exp in its level: used up whole
        string code = null;
        var handler = TestGame.server.actions["card/doSynthesis"];
        // The wrapper records the sent code and still calls the server's own handler, so the
        // server state changes as usual.
        TestGame.server.actions["card/doSynthesis"] = r => { code = r.S("code"); return handler(r); };
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("clickMenu", "synthesis");
        TestGame.runUntil(() => TestGame.active<Page_Synthesis>() != null);
        Page_Synthesis page = TestGame.active<Page_Synthesis>();

        Object.FindObjectsOfType<SynthesisSlot>().First(s => s.gameObject.name.StartsWith("synthesis_slot")).onClickThis();
        ArmyInfoSlot[] materials = Object.FindObjectsOfType<ArmyInfoSlot>().Where(s => s.gameObject.name.StartsWith("army_slot")).ToArray();
        // the points as the client counts them: 200 for 剣兵 whole, 625 for one exp of the stock 投石車 (in no deck); 100 a card
        foreach (int id in new[] { 1062, 1116 }) materials.First(m => m.getCardInfo() == id).onClick();
        // 200 + 625 = 825 points; at 100 a card that gives 8 cards.
        Assert.Contains("継承(8)", TestGame.screen());
        page.selectSlot.onClickSynthesis();
        TestGame.runUntil(() => page.synResult.gameObject.activeInHierarchy);

        // One entry per chosen card, joined by "_".
        Assert.Equal("1062,2,0_1116,0,1", code);
        Assert.Null(CardData.get(1062));
        // Taking one exp leaves 599.
        Assert.Equal(599, CardData.get(1116).exp);
        Assert.Contains("★3合成", page.synResult.textResultName.text);
        Assert.Equal(8, page.synResult.GetComponentsInChildren<UnityEngine.UI.Text>().Count(t => t.text.Contains("劉備")));
        // The eight reward cards are all 劉備, so the count of 9 assumes one held before.
        Assert.Equal(9, CardData.get(1001).count);
        Assert.Empty(EngineLoop.exceptions);
    }
}
