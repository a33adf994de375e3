using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Server;
using Xunit;

// What every test starts from: a clean engine, empty PlayerPrefs, a fresh server stand-in on a free port.
static class TestGame
{
    public static StandInServer server;

    public static void start()
    {
        // stop the previous server so its port is freed
        if (server != null) server.stop();
        // one PlayerPrefs file per process, so processes running tests at once do not share it
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs-" + Environment.ProcessId + ".txt"));
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", null);   // nobody signs in to Google Play unless a test names an account
        EngineLoop.reset();
        restartStatics();
        // after the statics reset, so nothing reset later writes prefs back
        PlayerPrefs.DeleteAll();
        server = new StandInServer();
        server.start();
        Environment.SetEnvironmentVariable("GAME_LOGIN_URL", server.loginUrl);
        SceneManager.sceneBuilder = Scenes.build;
    }

    // the game keeps its state in static fields: put them back as a new process would have them
    static void restartStatics()
    {
        foreach (Type type in typeof(GameView).Assembly.GetTypes())
        {
            // an open generic type has no fields to set or initializer to run
            if (type.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // consts cannot be set, and readonly fields get their values from the initializer
                // rerun below
                if (f.IsLiteral || f.IsInitOnly) continue;
                // default of the field's type: zero-filled value, null reference
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
            if (type.TypeInitializer == null) continue;
            // a call to the type initializer runs it again after the defaults above, as a first
            // touch of the type would
            DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)rerun.CreateDelegate(typeof(Action)))();
        }
    }

    // a MonoBehaviour for the game's statics to run their coroutines on
    public class Host : MonoBehaviour { }

    public static Host host()
    {
        return new GameObject("host").AddComponent<Host>();
    }

    public static void runUntil(Func<bool> cond, float seconds = 20f)
    {
        // fails with "timed out" if the condition is not met within `seconds`, 20 by default
        Assert.True(EngineLoop.runUntil(cond, seconds), "timed out");
    }

    // scLoading to the title, the terms already agreed to
    public static void toTitle()
    {
        DataDic.setAgree1(true);
        SceneManager.LoadScene("scLoading");
        runUntil(() => active<TitleMain>() != null);
        // half a second for the title to settle before a test taps it
        EngineLoop.run(0.5f);
    }

    // from scLoading through the title (sign-in refused, go on without it) to the main page; the stock data's start is the
    // day's first, so the attendance popup opens there: left open with `attendance`, else closed as a user would
    public static void toMain(bool attendance = false)
    {
        toTitle();
        Input.tap();
        runUntil(() => active<DecisionPopup>() != null);
        active<DecisionPopup>().btnNo.onClick.Invoke();
        runUntil(() => active<Page_Main>() != null);
        runUntil(() => active<AttendancePopup>() != null);
        // let the attendance popup finish opening before it is closed
        EngineLoop.run(1.5f);
        if (!attendance) active<AttendancePopup>().onClose();
    }

    public static T active<T>() where T : UnityEngine.Object
    {
        T[] all = UnityEngine.Object.FindObjectsOfType<T>();
        // the first one found, or null when none is active
        return all.Length > 0 ? all[0] : null;
    }

    // every text on the screen, one per line
    public static string screen()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // disabled and empty texts are left out
            if (t.enabled && !string.IsNullOrEmpty(t.text)) sb.Append(t.name).Append(": ").Append(t.text).Append('\n');
        }
        return sb.ToString();
    }
}
