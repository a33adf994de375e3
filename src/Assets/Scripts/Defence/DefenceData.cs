/*
 * Declares nested data holders for skills, buffs and buff groups, where each runtime buff or group
 * pairs its model with live values such as an end point or a count and a strength.
 */
using UnityEngine;

public class DefenceData
{
    #region Master Data
    class DMSkill
    {
        public int id;
    }
    class DBuff
    {
        public DMBuff model;
        public int until;
        public float value;
    }
    class DMBuff
    {


        public enum BuffType : int
        {
            Stun,
            Slow
        };
        public int groupId;
        public BuffType type;
        public int duration;
    }

    class DBuffGroup
    {
        public DMBuffGroup model;
        public int count;
        public float value;
    }

    class DMBuffGroup
    {
        public string image;
    }
    #endregion
}
