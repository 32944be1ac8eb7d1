using System.Collections.Generic;
using UnityEngine;

public class CommonFunctions
{
    public static int totalLevels = 5;
    const int totalCars = 3;
    const string globalLeaderboardID = "LEADERBOARD_ID_GLOBAL";

    // The game dictionary's defaults, for keys never stored: each level's time limit in seconds and score
    // (car 0's values), and each car's locked flag per level.
    static readonly int[] levelTimes = { 30, 40, 50, 60, 70 };
    static readonly int[] levelScores = { 100, 200, 300, 400, 500 };
    static readonly Dictionary<string, string> defaults = buildDefaults();

    static Dictionary<string, string> buildDefaults()
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        for (int level = 0; level < totalLevels; level++)
        {
            table["level" + level + "time"] = levelTimes[level].ToString();
            table["level" + level + "score"] = levelScores[level].ToString();
            for (int car = 0; car < totalCars; car++)
            {
                table["level" + level + "player" + car + "locked"] = level == 0 ? "no" : "yes";
            }
        }
        return table;
    }

    public static string getGameDictionaryData(string key)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaults[key];
    }

    // Stored in PlayerPrefs, so a change outlives the scene.
    public static void changeGameDictionary(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public static void LoadFullScreenAd()
    {
        AdNetwork.LoadFullScreenAd();
    }

    public static void showTurnAds()
    {
        AdNetwork.ShowFullScreenAd();
    }

    public static void ReportLeaderboardWithGlobalID(int score)
    {
        Social.ReportScore(score, globalLeaderboardID, success => Debug.Log("Leaderboard report " + (success ? "sent" : "failed")));
    }
}
