using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// What every test starts from: a clean engine, empty PlayerPrefs, a fresh server stand-in on a free port.
static class TestGame
{
    public static StandInServer server;

    public static void start()
    {
        if (server != null) server.stop();
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt"));
        EngineLoop.reset();
        PlayerPrefs.DeleteAll();
        server = new StandInServer();
        server.start();
        Environment.SetEnvironmentVariable("GAME_LOGIN_URL", server.loginUrl);
        SceneManager.sceneBuilder = Scenes.build;
    }

    // a MonoBehaviour for the game's statics to run their coroutines on
    public class Host : MonoBehaviour { }

    public static Host host()
    {
        return new GameObject("host").AddComponent<Host>();
    }

    public static void runUntil(Func<bool> cond, float seconds = 20f)
    {
        Assert.True(EngineLoop.runUntil(cond, seconds), "timed out");
    }

    // from scLoading through the title (sign-in refused, go on without it) to the main page
    public static void toMain()
    {
        SceneManager.LoadScene("scLoading");
        runUntil(() => active<TitleMain>() != null);
        DataDic.setAgree1(true);
        EngineLoop.run(0.5f);
        Input.tap();
        runUntil(() => active<DecisionPopup>() != null);
        active<DecisionPopup>().btnNo.onClick.Invoke();
        runUntil(() => active<Page_Main>() != null);
    }

    public static T active<T>() where T : UnityEngine.Object
    {
        T[] all = UnityEngine.Object.FindObjectsOfType<T>();
        return all.Length > 0 ? all[0] : null;
    }

    // every text on the screen, one per line
    public static string screen()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (t.enabled && !string.IsNullOrEmpty(t.text)) sb.Append(t.name).Append(": ").Append(t.text).Append('\n');
        }
        return sb.ToString();
    }
}
