using System.Linq;
using UnityEngine;
using Xunit;

// Options: the switches, the sound channel, the notices, exit.
public class OptionTests
{
    public OptionTests()
    {
        TestGame.start();
        TestGame.toMain();
    }

    static OptionPopup openOptions()
    {
        TestGame.active<Page_Main>().clickOption();
        TestGame.runUntil(() => TestGame.active<OptionPopup>() != null);
        return TestGame.active<OptionPopup>();
    }

    [Fact]
    public void switchesSurviveARestart()
    {
        OptionPopup option = openOptions();
        // Each click flips one switch from its default. After the restart, music and effects must
        // be off, and push and story skip must be on.
        option.onClickBgm();
        option.onClickNotice();
        option.onClickSound();
        option.onClickStory();
        option.onClose();

        // a new start: the sound manager and the options read what PlayerPrefs kept
        SoundManager.unInit();
        PlayerPrefs.reload();
        SoundManager.init(TestGame.host());
        option = openOptions();
        Assert.True(option.btnDisable[0].gameObject.activeSelf);   // music off
        Assert.True(option.btnOn[1].gameObject.activeSelf);        // push on
        Assert.True(option.btnDisable[2].gameObject.activeSelf);   // effects off
        Assert.True(option.btnOn[3].gameObject.activeSelf);        // story skip on
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void withEffectsOffTheEffectChannelPlaysNothing()
    {
        OptionPopup option = openOptions();
        // The AudioSource that does not loop is taken as the effect channel.
        AudioSource effect = Object.FindObjectsOfType<AudioSource>().First(a => !a.loop);
        option.onClickSound();
        // Stopped first, so that isPlaying afterwards shows only what playSound started.
        effect.Stop();

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        Assert.False(effect.isPlaying);

        option.onClickSound();   // on again: its click is heard
        Assert.True(effect.isPlaying);
    }

    [Fact]
    public void noticeListOpensANoticesDetail()
    {
        TestGame.active<Page_Main>().onClickNotice();
        TestGame.runUntil(() => TestGame.active<NoticeSlot>() != null);
        NoticeSlot slot = TestGame.active<NoticeSlot>();
        // There is no wait here: the click opens the popup at once, and it is read right after.
        slot.onClick();

        NoticePopup popup = TestGame.active<NoticePopup>();
        // The notice is found by its title, so this relies on titles being unique in the list.
        NoticeModel notice = NoticeData.getNoticeList().First(n => n.title == slot.textTitle.text);
        Assert.Equal(notice.detail, popup.textDetail.text);
        Assert.True(popup.objView.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void exitConfirmedTellsTheServerAndQuits()
    {
        openOptions().onClickGameExit();
        TestGame.runUntil(() => TestGame.active<ExitPopup>() != null);
        ExitPopup exit = TestGame.active<ExitPopup>();
        Assert.Equal(L.get("ID_POPUP_EXIT_MSG_DETAIL_NOTICE"), exit.detail.text);

        // Invoking onClick runs the button's listeners as a tap would.
        exit.btnOk.onClick.Invoke();
        TestGame.runUntil(() => Application.quitRequested);
        Assert.Contains("auth/GameExit", TestGame.server.requests);
        Assert.Empty(EngineLoop.exceptions);
    }
}
