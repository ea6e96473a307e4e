// Stand-in for the UnbiasedTime plugin (cheat-proof clock): here simply the machine's clock (own code).
using System;

public class UnbiasedTime
{
    static readonly UnbiasedTime instance = new UnbiasedTime();

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
