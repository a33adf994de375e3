using UnityEngine;

public class Log {
    public static void i(string msg) {
        Debug.Log(msg);
    }

    public static void e(string tag, string msg) {
        Debug.LogError(tag + " : " + msg);
    }
}
