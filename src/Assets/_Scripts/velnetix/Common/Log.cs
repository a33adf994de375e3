/*
 * Thin wrappers over Unity's Debug log; e prefixes the message with a tag and logs it as an error.
 */
using UnityEngine;

public class Log {
    public static void i(string msg) {
        Debug.Log(msg);
    }

    public static void i(Object obj1, Object obj2) {
        Debug.Log(obj1 + " " + obj2);
    }

    public static void e(string tag, string msg) {
        Debug.LogError(tag + " : " + msg);
    }
}
