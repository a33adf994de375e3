/*
 * Purchase result registered under "iap_result": order id, product code and is_test flag.
 */
using System.Collections.Generic;
using UnityEngine;

class IapResult : Bean
{
    public string order_id;
    public string code;
    public int is_test;

    public static void init()
    {
        setBeanFieldData("iap_result", typeof(IapResult),
            new List<string>() {"order_id", "code", "is_test"});
    }
}
