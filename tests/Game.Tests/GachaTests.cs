using System.Linq;
using UnityEngine;
using Xunit;

// Gacha: the list on the gacha page, a draw through a list item into the scGacha scene, the step gacha's retry.
public class GachaTests
{
    public GachaTests()
    {
        TestGame.start();
    }

    static GachaListItem openGachaItem(string name)
    {
        TestGame.toMain();
        GameObject.Find("/page_main").SendMessage("clickMenu", "gacha");
        TestGame.runUntil(() => TestGame.active<Page_Gacha>() != null);
        return Object.FindObjectsOfType<GachaListItem>().First(i => i.textName.text == name);
    }

    [Fact]
    public void aDrawThroughTheListItemAddsTheCardAndShowsItInTheGachaScene()
    {
        Assert.Null(CardData.get(1041));
        openGachaItem("ノーマル召喚").SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        Assert.Equal("張飛", CardData.get(1041).model.name1);

        Gacha gacha = TestGame.active<Gacha>();
        gacha.SendMessage("gachaPlay");
        EngineLoop.run(12f);
        gacha.SendMessage("playNextGachaItem");
        TestGame.runUntil(() => gacha.gachaResultObject.activeInHierarchy);
        Assert.Contains("LV 1 張飛", gacha.gachaResultObject.GetComponentInChildren<GachaCardSlot>().textName.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aStepGachaAsksBeforeDrawingAgain()
    {
        GachaListItem step = openGachaItem("ステップ召喚");
        step.SendMessage("onClickDetail");
        TestGame.runUntil(() => TestGame.active<GachaDetail>() != null);
        Assert.StartsWith("ステップ召喚の提供割合", TestGame.active<GachaDetail>().textDetail.text);
        TestGame.active<GachaDetail>().onClose();
        EngineLoop.run(1f);

        step.SendMessage("onClickGacha");
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        TestGame.active<Gacha>().SendMessage("retryGacha");
        TestGame.runUntil(() => TestGame.active<DecisionPopup>() != null);
        Assert.Equal("もう一度ガチャを回しますか？", TestGame.active<DecisionPopup>().detail.text);
        Assert.Single(TestGame.server.requests, r => r == "gacha/doGacha");

        TestGame.active<DecisionPopup>().btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.server.requests.Count(r => r == "gacha/doGacha") == 2);
        TestGame.runUntil(() => TestGame.active<Gacha>() != null);
        Assert.Empty(EngineLoop.exceptions);
    }
}
