/*
 * One premium purchase state row registered under "premium"; Player.updatePremium reads it through
 * its key.
 */
using System.Collections.Generic;
using UnityEngine;

class PlayerIap : Bean
{
    public string key;
    public int left;
    public int cash;
    public int possible;
    public long buy_at;

    public static void init()
    {
        setBeanFieldData("premium", typeof(PlayerIap),
            new List<string>() {"key", "left", "cash", "possible", "buy_at"});
    }
}
