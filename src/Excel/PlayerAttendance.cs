/*
 * Attendance state for two tracks, a and b, registered under "player_attendance". Each track has
 * an id, a current index, a status, a last reward timestamp and an able flag.
 */
using System.Collections.Generic;

class PlayerAttendance : Bean
{
    public int atype_id;
    public int atype_idx;
    public int atype_status;
    public long atype_reward_at;
    public int atype_able;
    public int btype_id;
    public int btype_idx;
    public int btype_status;
    public long btype_reward_at;
    public int btype_able;
    public static void init()
    {
        setBeanFieldData("player_attendance", typeof(PlayerAttendance),
            new List<string>() { "atype_id", "atype_idx", "atype_status", "atype_reward_at", "atype_able" ,"btype_id", "btype_idx", "btype_status", "btype_reward_at", "btype_able"});
    }

}
