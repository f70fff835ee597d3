// Stand-in for the game's server and sign-in (NetworkManager), which is not rebuilt: it calls no
// network and keeps what it was told so a run can see it.
using System.Collections.Generic;

public static class NetworkManager
{
    public static bool isLogin;
    public static bool isGuestLogin;

    /// <summary>How many times Login was called.</summary>
    public static int LoginCount;

    /// <summary>Every StageClear call, in order.</summary>
    public static readonly List<(int game, int stage, int level)> ClearedStages = new List<(int game, int stage, int level)>();

    public static void Login()
    {
        isLogin = true;
        LoginCount++;
    }

    public static void StageClear(int game, int stage, int level)
    {
        ClearedStages.Add((game, stage, level));
    }

    /// <summary>A fresh start for the host: logged out, nothing recorded.</summary>
    public static void Reset()
    {
        isLogin = false;
        isGuestLogin = false;
        LoginCount = 0;
        ClearedStages.Clear();
    }
}
