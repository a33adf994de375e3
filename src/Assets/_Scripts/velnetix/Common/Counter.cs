/*
 * Hands out per-key sequence numbers starting at 1, kept in a static dictionary for the life of
 * the process.
 */
using System.Collections.Generic;

public class Counter {
    private static Dictionary<string, int> countDict = new Dictionary<string, int>();

    public static int next(string key) {
        int count;
        countDict.TryGetValue(key, out count);
        count++;
        countDict[key] = count;
        return count;
    }
}
