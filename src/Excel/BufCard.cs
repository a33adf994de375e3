/*
 * The same timer wiring as Buf, but for a card: ticks call PlayerData.updateCardBuf and completion
 * calls PlayerLogic.reqBufCardList. Clear stops the timer.
 */
using System.Collections.Generic;

public class BufCard : Bean
{
    public int card_id;
    public int buf_id;
    public long end_at;

    public RemainTimer timer = new RemainTimer();

    public static void init()
    {
        setBeanFieldData("buf_card", typeof(BufCard),
            new List<string>() { "card_id", "buf_id", "end_at" });
    }

    public void initTimer()
    {
        timer.setTickCallback(PlayerData.updateCardBuf);
        timer.setCompleteCallback(PlayerLogic.reqBufCardList);
        timer.setCount(ClientTime.getRemainTime(end_at));
    }

    public void Clear()
    {
        timer.tickOff();
    }
}
