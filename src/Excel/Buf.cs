/*
 * A timed buff row. initTimer wires its RemainTimer so each tick calls PlayerData.updateBuf and
 * completion calls PlayerLogic.reqBufList, then starts the count from
 * ClientTime.getRemainTime(end_at); Clear stops the ticking.
 */
using System.Collections.Generic;

public class Buf : Bean
{
    public int buf_id;
    public int buf_type;
    public float value;
    public string buf_name;
    public long end_at;

    public RemainTimer timer = new RemainTimer();

    public static void init()
    {
        setBeanFieldData("buf", typeof(Buf),
            new List<string>() { "buf_id", "buf_type", "value", "buf_name", "end_at" });
    }

    public void initTimer()
    {
        timer.setTickCallback(PlayerData.updateBuf);
        timer.setCompleteCallback(PlayerLogic.reqBufList);
        timer.setCount(ClientTime.getRemainTime(end_at));
    }

    public void Clear()
    {
        timer.tickOff();
    }
}
