/*
 * Keeps the player's progress as a static cache over PlayerPrefs. The static constructor reads
 * "level" (default 1) and the crystal counts of levels 1 to PlayerLevel from the keys
 * "level{i}_collected" and "level{i}_total". The setters update the cache and save to PlayerPrefs
 * immediately. The getters return 0 for any level the cache does not hold.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerData
{
    public static int PlayerLevel { get; private set; }

    private static Dictionary<int, int> collectedCrystals;
    private static Dictionary<int, int> totalCrystals;

    static PlayerData()
    {
        if (PlayerPrefs.HasKey("level"))
        {
            PlayerLevel = PlayerPrefs.GetInt("level");
        }
        else
        {
            PlayerLevel = 1;
        }

        collectedCrystals = new Dictionary<int, int>();
        totalCrystals = new Dictionary<int, int>();

        // Only levels up to the stored level are loaded; a missing key counts as 0.
        for (int i = 1; i <= PlayerLevel; i++)
        {
            if (PlayerPrefs.HasKey("level" + i + "_collected"))
            {
                collectedCrystals[i] = PlayerPrefs.GetInt("level" + i + "_collected");
            }
            else
            {
                collectedCrystals[i] = 0;
            }
            if (PlayerPrefs.HasKey("level" + i + "_total"))
            {
                totalCrystals[i] = PlayerPrefs.GetInt("level" + i + "_total");
            }
            else
            {
                totalCrystals[i] = 0;
            }
        }
    }

    /// <summary>
    /// Raising the level does not load crystal counts for the newly reached levels; they read 0
    /// until SaveCrystalsForLevel is called.
    /// </summary>
    public static void SetPlayerLevel(int toLevel)
    {
        PlayerLevel = toLevel;
        PlayerPrefs.SetInt("level", PlayerLevel);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Overwrites both counts without comparing them to earlier results, so any best-score check
    /// must be done by the caller.
    /// </summary>
    public static void SaveCrystalsForLevel(int level, int collected, int ofTotal)
    {
        collectedCrystals[level] = collected;
        totalCrystals[level] = ofTotal;
        PlayerPrefs.SetInt("level" + level + "_collected", collected);
        PlayerPrefs.SetInt("level" + level + "_total", ofTotal);
        PlayerPrefs.Save();
    }

    public static int GetCollectedCrystalsForLevel(int level)
    {
        if (collectedCrystals.ContainsKey(level))
        {
            return collectedCrystals[level];
        }
        else
        {
            return 0;
        }
    }

    public static int GetTotalCrystalsForLevel(int level)
    {
        if (totalCrystals.ContainsKey(level))
        {
            return totalCrystals[level];
        }
        else
        {
            return 0;
        }
    }
}
