using UnityEngine;

/// <summary>
/// Reports attempts, levels and the endless best to the social platform: each value goes to its
/// leaderboard, and every achievement of that kind whose threshold the value has reached is
/// reported as complete.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    [System.Serializable]
    public class Achievement
    {
        public string id;
        public int threshold;
    }

    public string attemptsLeaderboard;
    public string levelLeaderboard;
    public string endlessLeaderboard;

    public Achievement[] attemptsAchievements;
    public Achievement[] levelAchievements;
    public Achievement[] endlessAchievements;

    public void ReportAttempts(int attempts)
    {
        Report(attempts, attemptsLeaderboard, attemptsAchievements);
    }

    public void ReportLevel(int level)
    {
        Report(level, levelLeaderboard, levelAchievements);
    }

    public void ReportEndlessScore(int score)
    {
        Report(score, endlessLeaderboard, endlessAchievements);
    }

    void Report(int value, string leaderboard, Achievement[] achievements)
    {
        Social.ReportScore(value, leaderboard, (bool success) => { });

        foreach (Achievement achievement in achievements)
        {
            if (value >= achievement.threshold)
            {
                Social.ReportProgress(achievement.id, 100.0, (bool success) => { });
            }
        }
    }
}
