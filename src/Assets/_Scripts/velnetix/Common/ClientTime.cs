using System;
using UnityEngine;

public class ClientTime {
    // server time (unix seconds) and the moment it was received
    private static long serverTime;
    private static float receivedAt;

    public static void setServerTime(long time) {
        serverTime = time;
        receivedAt = Time.realtimeSinceStartup;
    }

    public static long getServerTime() {
        return serverTime + (long)(Time.realtimeSinceStartup - receivedAt);
    }

    // seconds left until the given time (negative when it has passed)
    public static int getRemainTime(long time) {
        return (int)(time - getServerTime());
    }

    public static int getRemainTimeAddSec(long time, int sec) {
        return getRemainTime(time + sec);
    }

    // seconds passed since the given time
    public static int getTimeCurDiff(long time) {
        return (int)(getServerTime() - time);
    }

    private static DateTime toDate(long time) {
        return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
    }

    public static string getTimeToStr(long time) {
        return toDate(time).ToString("yyyy/MM/dd HH:mm:ss");
    }

    public static string getTimeToStrNoSec(long time) {
        return toDate(time).ToString("yyyy/MM/dd HH:mm");
    }

    public static string getBattleTimeToStr(long time) {
        return toDate(time).ToString("MM/dd HH:mm");
    }

    public static string getAttendanceLogTime(long time) {
        return toDate(time).ToString("MM/dd");
    }
}
