/*
 * Starts stage 1-1 through BattleTests.startStageBattle, waits for its tutorial pause, then plays
 * a wrong card and the scripted one. base1's unit count tells whether a card took effect: the
 * wrong card leaves both state and count unchanged, the scripted one resumes Play with one more
 * unit.
 */
using UnityEngine;
using Xunit;

// The battle tutorial: section 1's stages pause for a scripted card.
public class TutorialTests
{
    public TutorialTests()
    {
        TestGame.start();
    }

    [Fact]
    public void duringTheTutorialPauseOnlyTheScriptedCardIsPlayed()
    {
        DefenceStage stage = BattleTests.startStageBattle(1, 1);
        Assert.True(InterDefence.isTutorial);
        TestGame.runUntil(() => DefenceMain.state == DefenceMain.DefenceState.TutorialPause);
        // taken during the pause, so each card's effect shows as a difference from this count.
        int units = DefenceMain.base1.getUnitCount();

        stage.useCard(0);                                   // 弓兵 1050: not this step's card
        EngineLoop.run(0.2f);
        Assert.Equal(DefenceMain.DefenceState.TutorialPause, DefenceMain.state);
        Assert.Equal(units, DefenceMain.base1.getUnitCount());

        stage.useCard(1);                                   // 劉備 1001: the scripted card
        EngineLoop.run(0.2f);
        Assert.Equal(DefenceMain.DefenceState.Play, DefenceMain.state);
        Assert.Equal(units + 1, DefenceMain.base1.getUnitCount());
        Assert.Empty(EngineLoop.exceptions);
    }
}
