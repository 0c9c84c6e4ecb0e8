// Stand-in for the game services (Google Play Games, Game Center): prints what the platform would open and keeps the score it reports.
using UnityEngine;

public class ALManager : MonoBehaviour
{
    public int reportedScore { get; private set; }

    public void ShowAchievements ()
    {
        print("Game services: achievements opened");
    }

    public void ShowLeaderboards ()
    {
        print("Game services: leaderboards opened");
    }

    public void Synchronize ()
    {
        reportedScore = PlayerPrefs_Saves.LoadBestScore();
        print("Game services: best score " + reportedScore + " reported to the leaderboard");
    }
}
