// Stand-in for the UnbiasedTime plugin (cheat-proof clock), own code: the device's clock, which here goes on with the
// game time the example lets pass (frames run faster than real time), and never falls behind the machine's clock.
using System;

public class UnbiasedTime
{
    static readonly UnbiasedTime instance = new UnbiasedTime();

    DateTime clock = DateTime.Now;
    float seen;

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        // The game time let pass since the last reading; after the engine restarts (tests), all of it.
        var now = UnityEngine.Time.realtimeSinceStartup;
        clock = clock.AddSeconds(now >= seen ? now - seen : now);
        seen = now;
        if (DateTime.Now > clock)
        {
            clock = DateTime.Now;
        }
        return clock;
    }
}
