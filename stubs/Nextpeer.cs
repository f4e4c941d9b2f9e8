// Stand-in for Nextpeer, the tournament server: the dashboard starts a tournament at once through
// the callback that the game registers, and the score reported at a tournament's end is kept and
// printed.
using System;
using UnityEngine;

public static class Nextpeer
{
    public static Action DidTournamentStart;

    /// <summary>The score of the last tournament that ended.</summary>
    public static uint lastScore;

    public static void LaunchDashboard()
    {
        Debug.Log("Nextpeer: dashboard, tournament starts");
        if (DidTournamentStart != null) DidTournamentStart();
    }

    public static void ReportTournamentOver(uint score)
    {
        lastScore = score;
        Debug.Log("Nextpeer: tournament over, score " + score);
    }
}
