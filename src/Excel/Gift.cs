/*
 * Owned gift entry registered under "gift": gift id, current count and org_count.
 */
using System.Collections.Generic;

class Gift : Bean
{
    public int gift_id;
    public int count;
    public int org_count;
    public static void init()
    {
        setBeanFieldData("gift", typeof(Gift),
            new List<string>() {"gift_id", "count", "org_count" });
    }
}
