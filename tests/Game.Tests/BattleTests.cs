/*
 * Drives defence battles through the running game and checks their rules. The startStageBattle
 * helper attacks from a stage page, waits for the Play state, and returns the DefenceStage; the
 * other tests share it. Tests then act on DefenceDeck, DefenceMain and the two bases, and check
 * result, money, hand and server requests. Two tests work on objects directly instead: damage is
 * checked on a DAtkResult, and group parsing on a GenGroup built from one script line.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The defence battle: scDefence from a stage's attack to the result popup, and the rules it rests on.
public class BattleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test runs after its own
    /// TestGame.start().
    /// </summary>
    public BattleTests()
    {
        TestGame.start();
    }

    // a stage attacked from its page until the battle plays (and the start's camera move has let the cards go)
    internal static DefenceStage startStageBattle(int chap, int stage)
    {
        StageTests.openStage(chap, stage).SendMessage("onClickAttack");
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Play, 30f);
        EngineLoop.run(2f);
        // The stage is returned so tests can play hand slots by index through useCard.
        return TestGame.active<DefenceStage>();
    }

    [Fact]
    public void cardsPlayedWinTheBattleAndTheRewardComesBackToTheStagePage()
    {
        DefenceStage stage = startStageBattle(2, 1);
        // The predicate plays the cards itself: at each check it tries slots 0 to 4 and reports
        // done once the Result state is reached, with 150 seconds as the limit.
        TestGame.runUntil(() =>
        {
            for (int i = 0; i < 5; i++) stage.useCard(i);
            return DefenceMain.state == DefenceMain.DefenceState.Result;
        }, 150f);

        // Win means the enemy castle on base2 is down to 0 hp, the popup shows the experience
        // gained, and the end was sent as defence/doDefenceEnd.
        Assert.Equal(DefenceMain.DefenceResult.Win, DefenceMain.result);
        Assert.Equal(0f, DefenceMain.base2.castle.hp);
        TestGame.runUntil(() => TestGame.screen().Contains("경험치 획득량: +20"));
        Assert.Contains("defence/doDefenceEnd", TestGame.server.requests);

        // Leaving through btnWin2 must land on the stage page showing the reward, and must reset
        // the battle state to None.
        GameObject.Find("PopupDefenceOver").SendMessage("btnWin2");
        TestGame.runUntil(() => TestGame.active<Page_Stage>() != null);
        Assert.Contains("30,400", TestGame.screen());
        Assert.Equal(DefenceMain.DefenceState.None, DefenceMain.state);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void theBannerNamesTheStagesGoal()
    {
        startStageBattle(2, 1);   // defence type 1: lost at time out
        Assert.Contains("3分 以内に敵の城を攻め落とせ！", TestGame.screen());
    }

    [Theory]
    [InlineData(1, DefenceMain.DefenceResult.Lose)]   // the castle: lost at time out
    [InlineData(2, DefenceMain.DefenceResult.Win)]    // holding out: won at time out
    public void theTimeLimitEndsTheBattleAsTheDefenceTypeSays(int defenceType, DefenceMain.DefenceResult result)
    {
        startStageBattle(2, 1);
        // The type is set after the battle has started and curTime is pushed to maxTime, so the
        // time limit is hit in the next frames and one second is enough.
        InterDefence.defenceType = defenceType;
        DefenceMain.curTime = DefenceMain.maxTime;
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.Result, 1f);
        Assert.Equal(result, DefenceMain.result);
    }

    [Fact]
    public void theHandRotatesAndACardCostsItsMoney()
    {
        DefenceStage stage = startStageBattle(2, 1);
        DefenceCard played = DefenceDeck.hand[0];
        DefenceCard next = DefenceDeck.q.Peek();
        int cost = CardData.getModel(played.targetId).cost;

        // With money one short of the card's cost, useCard leaves slot 0 holding the same card.
        DefenceMain.base1.money = cost - 1;
        stage.useCard(0);
        Assert.Same(played, DefenceDeck.hand[0]);

        DefenceMain.base1.money = cost;
        // With exactly the cost, the slot empties and money drops to 0. The card from the front of
        // q fills the slot only after one EngineLoop.step, and the played card is not put back
        // into q.
        stage.useCard(0);
        Assert.Null(DefenceDeck.hand[0]);
        Assert.Equal(0f, DefenceMain.base1.money);
        EngineLoop.step();
        Assert.Same(next, DefenceDeck.hand[0]);
        Assert.DoesNotContain(played, DefenceDeck.q);
    }

    [Fact]
    public void anAttackSkillAtAnEnemyUnitWithoutATargetIsCast()
    {
        startStageBattle(2, 1);
        // Blanking the skill's effect makes card 5011 a one-target attack, which is cast without
        // any target.
        CardData.getSkillModel(5011).effect = "";   // a one-target attack: no AttackAll spread
        DefenceMain.useCard(true, new DefenceCard(CardData.get(5011)));
        EngineLoop.run(1f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void damageIsAtLeastAThirdOfTheAttackAndACriticalAddsItsPower()
    {
        startStageBattle(2, 1);
        // With attack 100 and defence 90, the expected damage is 30.
        DAtkResult hit = new DAtkResult { atkUnit = DefenceMain.base1.castle, targetUnit = DefenceMain.base2.castle, atk = 100, def = 90, criPower = 0.5f };
        hit.calcDamage();
        Assert.Equal(30f, hit.finalDamage, 3);

        // Defence 20 with a critical of power 0.5 gives the expected 120, which equals (100 − 20)
        // × 1.5.
        hit.def = 20;
        hit.isCrit = true;
        hit.calcDamage();
        Assert.Equal(120f, hit.finalDamage, 3);
    }

    [Fact]
    public void aGenScriptLineMakesItsGroup()
    {
        // The asserts read back group 2, cards 2002 and 2003 with the second at level 3 and marked
        // boss, maxNum 20 and entryStock −1. The time trigger is off at 19 and on at 500.
        GenGroup group = new GenGroup("@2/A2002,1:B2003,3/T,20~-1/#6~9,20,-1");
        Assert.Equal(2, group.groupId);
        Assert.Equal(new[] { 2002, 2003 }, group.getCardList().Select(c => c.targetId));
        Assert.Equal(3, group.getCardList()[1].level);
        Assert.True(group.getCardList()[1].isBoss);
        Assert.Equal(20, group.maxNum);
        Assert.Equal(-1, group.entryStock);
        Assert.False(group.checkActiveCond(GenGroup.TriggerType.Time, 19));
        Assert.True(group.checkActiveCond(GenGroup.TriggerType.Time, 500));
    }
}
