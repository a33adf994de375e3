/*
 * Opens the research and collection pages from the main page's menu. It checks levelling a
 * research, the silver check before one, a completed puzzle shown once, and a card collection's
 * reward claimed once. The constructor starts the game and reaches the main page before every
 * test. openPage sends clickMenu, waits for the page and then gives it half a second more.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Research, the puzzle collection and the card collections, from the main page's menu.
public class ResearchCollectionTests
{
    public ResearchCollectionTests()
    {
        TestGame.start();
        TestGame.toMain();
    }

    static void openPage<T>(string menu) where T : MonoBehaviour
    {
        GameObject.Find("/page_main").SendMessage("clickMenu", menu);
        TestGame.runUntil(() => TestGame.active<T>() != null);
        EngineLoop.run(0.5f);
    }

    static ResearchSlot slotOf(string name)
    {
        // Slot names carry a level prefix, as in <color=#0b25ac>LV 2</color> 研究1, so a slot is
        // matched on ending with a space and the name. First throws when no slot matches.
        return Object.FindObjectsOfType<ResearchSlot>().First(s => s.textName.text.EndsWith(" " + name));
    }

    [Fact]
    public void researchRaisesTheLevelAndTakesItsSilver()
    {
        openPage<Page_Research>("research");
        int silver = PlayerData.player.silver;

        // Raising 研究1 to level 2 must take exactly 2000 silver. The extra 1.5 seconds lets the new
        // total reach the screen in comma form.
        slotOf("研究1").onClickInfo();
        TestGame.runUntil(() => ResearchData.getPlayerResearch(1).level == 2);
        EngineLoop.run(1.5f);

        Assert.Equal(silver - 2000, PlayerData.player.silver);
        Assert.Equal("<color=#0b25ac>LV 2</color> 研究1", slotOf("研究1").textName.text);
        Assert.Contains(Number.commaInt(silver - 2000), TestGame.screen());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void researchShortOfSilverOpensTheDecisionAndSendsNothing()
    {
        openPage<Page_Research>("research");
        // Only the client's silver is lowered, so the refusal comes from the client's own check.
        // No player/doResearch is sent and research 2 stays absent.
        PlayerData.player.silver = 100;

        slotOf("研究2").onClickInfo();
        EngineLoop.run(0.5f);

        DecisionPopup decision = TestGame.active<DecisionPopup>();
        Assert.NotNull(decision);
        Assert.Equal(L.get("ID_COMMON_CONST_MSG_POPUP_DECISION_DETAIL_NOT_ENOUGH_SILVER"), decision.detail.text);
        Assert.DoesNotContain("player/doResearch", TestGame.server.requests);
        Assert.Null(ResearchData.getPlayerResearch(2));

        // OK on the shortage decision leads on to the pay popup.
        decision.btnOk.onClick.Invoke();
        TestGame.runUntil(() => TestGame.active<PayPopup>() != null);
    }

    [Fact]
    public void aCompletedPuzzleIsShownAndMarkedSeenOnce()
    {
        // Puzzle 2 starts at new_chk 1 from the login data. Opening the collection moves it to 2
        // and must send collection/doPuzzleComplete exactly once.
        Assert.Equal(1, CollectionData.getPlayerPuzzle(2).new_chk);
        // the main page's loading ends once its banner is in
        TestGame.runUntil(() => TestGame.active<LoadingPage>() == null);

        openPage<Page_Collection>("collection");
        TestGame.runUntil(() => CollectionData.getPlayerPuzzle(2).new_chk == 2);
        EngineLoop.run(1.5f);

        Assert.NotNull(TestGame.active<PuzzleFullPopup>());
        Assert.Contains("textBufJap: 体力+5%", TestGame.screen());
        Assert.Contains("3", TestGame.active<PuzzleListItem>().textHaveCount.text);
        Assert.Single(TestGame.server.requests, a => a == "collection/doPuzzleComplete");
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void aCollectionHeldAtLoginGivesItsRewardOnce()
    {
        // the player holds both cards of collection 3: the login checked it
        Assert.Contains("card/CollectionCheck", TestGame.server.requests);
        // chk_reward 1 marks collection 3's reward as claimable. Claiming it moves the value to 2,
        // adds 30 cash and hides the button.
        Assert.Equal(1, CollectionData.getCollection("card", 3).chk_reward);
        openPage<Page_Collection>("collection");
        GameObject.Find("/page_collection").SendMessage("onClickTab", 1);
        EngineLoop.run(0.5f);
        int cash = PlayerData.player.cash;

        CardCollectionListItem row = Object.FindObjectsOfType<CardCollectionListItem>().First(i => i.textName.text == "蜀の双璧");
        row.onClickReward();
        TestGame.runUntil(() => CollectionData.getCollection("card", 3).chk_reward == 2);
        EngineLoop.run(0.5f);

        Assert.Equal(cash + 30, PlayerData.player.cash);
        Assert.False(row.btnReward.gameObject.activeSelf);
        // A second click after the button is hidden must not send another
        // card/getCollectionReward.
        row.onClickReward();
        EngineLoop.run(0.5f);
        Assert.Single(TestGame.server.requests, a => a == "card/getCollectionReward");
        Assert.Empty(EngineLoop.exceptions);
    }
}
