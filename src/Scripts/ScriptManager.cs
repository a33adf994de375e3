/*
 * Sorts ScriptModel entries by type and returns random lines from them: type 1 normal, 2
 * level-gated, 3 gift lines keyed by idx, 4 inspire and 5 main dialog. Any other type is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptManager {
    List<ScriptModel> normalList = null;
    List<ScriptModel> normalLevelList = null;
    Dictionary<int, ScriptModel> giftDict = null;
    List<ScriptModel> inspireList = null;
    List<ScriptModel> mainDialogList = null;

    public ScriptManager() {
        
    }

    /// <summary>
    /// Creates any missing collection on each addScript. getGiftDialog and getNormalMsg read the
    /// collections without a null check, so they rely on addScript having run first.
    /// </summary>
    private void init() {
        if (normalList == null) normalList = new List<ScriptModel>();
        if (normalLevelList == null) normalLevelList = new List<ScriptModel>();
        if (giftDict == null) giftDict = new Dictionary<int, ScriptModel>();
        if (inspireList == null) inspireList = new List<ScriptModel>();
        if (mainDialogList == null) mainDialogList = new List<ScriptModel>();
    }

    public void addScript(ScriptModel script) {
        init();

        if (script.type == 1) {
            normalList.Add(script);
        } else if (script.type == 2) {
            normalLevelList.Add(script);
        } else if (script.type == 3) {
            // Dictionary.Add throws when a second script has the same idx.
            giftDict.Add(script.idx, script);
        } else if (script.type == 4) {
            inspireList.Add(script);
        }else if (script.type == 5) {
            mainDialogList.Add(script);
        }
    }

    // 선물대사
    public ScriptModel getGiftDialog(int level) {
        // The level argument is matched against script idx; no match returns null.
        if (giftDict.ContainsKey(level))
            return giftDict[level];
        else
            return null;
    }

    public ScriptModel getInspireMsg(int cardId) {
        if (inspireList == null || inspireList.Count <= 0) {
            return null;
        }

        int count = inspireList.Count;
        int r = Random.Range(0, count);

        return inspireList[r];
    }

    /// <summary>
    /// Joins every type 1 line with the type 2 lines whose req_level is at most level; for example,
    /// level 5 keeps req_level 3 and drops 7. Random.Range with ints excludes its upper bound, so r
    /// runs from 0 to count minus 1.
    /// </summary>
    public ScriptModel getNormalMsg(int cardId, int level) {
        List<ScriptModel> totList = new List<ScriptModel>();

        foreach (ScriptModel script in normalList) {
            totList.Add(script);
        }

        foreach (ScriptModel script in normalLevelList) {
            if (script.req_level <= level) {
                totList.Add(script);
            }
        }

        int count = totList.Count;
        if(count <= 0) {
            return null;
        }

        int r = Random.Range(0, count);

        return totList[r];
    }

    /// <summary>
    /// Returns an empty string rather than null when there are no type 5 lines.
    /// </summary>
    public string getMainDialogMsg() {
        if (mainDialogList == null || mainDialogList.Count <= 0) {
            return string.Empty;
        }

        int count = mainDialogList.Count;
        int r = Random.Range(0, count);

        return mainDialogList[r].dialog;
    }
}
