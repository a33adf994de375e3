/*
 * Counts down one step per TickGenerator tick, calling completeCall when the count reaches zero
 * and tickCall on every tick.
 */
using UnityEngine;

public class RemainTimer {
    public int count;
    public bool is_tick;
    public TickGenerator.callback tickCall;
    public TickGenerator.callback completeCall;

    public RemainTimer() {
    }

    public void setTickCallback(TickGenerator.callback callback) {
        tickCall = callback;
    }

    public void setCompleteCallback(TickGenerator.callback callback) {
        completeCall = callback;
    }

    /// <summary>
    /// A count of zero or less stops the timer. A positive count replaces the current count, and
    /// tickOn's is_tick check keeps it registered at most once.
    /// </summary>
    public void setCount(int count) {
        if (count <= 0) {
            tickOff();
            return;
        }

        this.count = count;

        tickOn();
    }

    public void tickOn() {
        if (is_tick) {
            return;
        }

        TickGenerator.register(new TickGenerator.callback(onTick));

        is_tick = true;
    }

    public void tickOff() {
        if (!is_tick) {
            return;
        }

        count = 0;

        TickGenerator.unregister(new TickGenerator.callback(onTick));

        is_tick = false;
    }

    /// <summary>
    /// For example, setCount(2) gives 1, then 0, which stops the timer and calls completeCall.
    /// tickCall still runs after completeCall on that last tick.
    /// </summary>
    private void onTick() {
        count -= 1;

        if (count == 0) {
            tickOff();

            if (completeCall != null) {
                completeCall();
            }
        }

        if (tickCall != null) {
            tickCall();
        }
    }
}
