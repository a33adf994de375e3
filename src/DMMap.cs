/*
 * Holds one defence map's settings: section and stage ids, length, image key, timeout (-1 unless
 * set), opponent type and generation script.
 */
using UnityEngine;

//map model for defence
public class DMMap
{
    public bool isTest;
    public int sectionId;
    public int stageId;
    public int length;
    public string mapImageKey;
    public int timeout = -1;

    public enum OppoType { Normal }

    public OppoType oppoType;
    public string genScript = string.Empty;
}
