/*
 * Client release info registered under "client": install link, version string, a time value and
 * platform name.
 */
using System.Collections.Generic;

public class Client : Bean
{
    public string link; // 게임 설치 링크
    public string version; // 현재 버전 정보
    public long time;
    public string platform_name;

    public static void init()
    {
        setBeanFieldData("client", typeof(Client),
            new List<string>() {"link", "version", "time", "platform_name" });
    }
}
