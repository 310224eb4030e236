/*
 * Converts the player's saved cash, owned upgrades and mission results between SaveWrapper keys
 * and one '&'-separated string, in both directions. CreateSaveString writes
 * "Cash&<n>&Upg&<ids>&End&Mis&<key>&<mission>&<waveMax>&...&End&". ApplyLoadString wipes the
 * upgrade and mission keys through ClearUpgradesAndMissions and then writes back what the string
 * holds. CountSaveData parses the same layout but only totals it into an array, leaving storage
 * untouched. Each mission index is stored under five keys: the index itself and the index plus
 * 1000, 2000, 3000 and 4000.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class SaveLoad : MonoBehaviour
{
    [NonSerialized]
    public static bool changed;
    [NonSerialized]
    private static int missionsNum = 36;
    [NonSerialized]
    private static int upgradesNum = 500;

    /// <summary>
    /// Example: cash 500, upgrades 3 and 7 and mission 2 with value 1 and waveMax 5 give
    /// "Cash&amp;500&amp;Upg&amp;3&amp;7&amp;End&amp;Mis&amp;2&amp;1&amp;5&amp;End&amp;".
    /// </summary>
    public static string CreateSaveString()
    {
        string text = "Cash&";
        text += SaveWrapper.GetInt("Cash") + "&";
        text += "Upg&";
        for (int id = 0; id < upgradesNum; id++)
        {
            if (SaveWrapper.HasKey("Upgrade" + id))
            {
                // Only the upgrade id is written, so the stored value is lost and becomes 1 when
                // loaded.
                text += id + "&";
            }
        }
        text += "End&";
        text += "Mis&";
        missionsNum = MissionManager.GetMissionsNum();
        for (int mission = 0; mission < missionsNum; mission++)
        {
            // Each mission index is written under all five key bands, and absent bands add
            // nothing.
            text += CreateSaveMissionString(mission);
            text += CreateSaveMissionString(1000 + mission);
            text += CreateSaveMissionString(2000 + mission);
            text += CreateSaveMissionString(3000 + mission);
            text += CreateSaveMissionString(4000 + mission);
        }
        text += "End&";
        if (Debug.isDebugBuild)
        {
            Debug.Log(text);
        }
        return text;
    }

    public static void ClearUpgradesAndMissions()
    {
        for (int id = 0; id < upgradesNum; id++)
        {
            if (SaveWrapper.HasKey("Upgrade" + id))
            {
                SaveWrapper.DeleteKey("Upgrade" + id);
            }
        }
        // Uses the same five key bands as CreateSaveString, so every mission entry it can write is
        // also removed here. Cash is left alone.
        missionsNum = MissionManager.GetMissionsNum();
        for (int mission = 0; mission < missionsNum; mission++)
        {
            int key = mission;
            if (SaveWrapper.HasKey("Mission" + key))
            {
                SaveWrapper.DeleteKey("Mission" + key);
            }
            if (SaveWrapper.HasKey("WaveMax" + key))
            {
                SaveWrapper.DeleteKey("WaveMax" + key);
            }
            key = 1000 + mission;
            if (SaveWrapper.HasKey("Mission" + key))
            {
                SaveWrapper.DeleteKey("Mission" + key);
            }
            if (SaveWrapper.HasKey("WaveMax" + key))
            {
                SaveWrapper.DeleteKey("WaveMax" + key);
            }
            key = 2000 + mission;
            if (SaveWrapper.HasKey("Mission" + key))
            {
                SaveWrapper.DeleteKey("Mission" + key);
            }
            if (SaveWrapper.HasKey("WaveMax" + key))
            {
                SaveWrapper.DeleteKey("WaveMax" + key);
            }
            key = 3000 + mission;
            if (SaveWrapper.HasKey("Mission" + key))
            {
                SaveWrapper.DeleteKey("Mission" + key);
            }
            if (SaveWrapper.HasKey("WaveMax" + key))
            {
                SaveWrapper.DeleteKey("WaveMax" + key);
            }
            key = 4000 + mission;
            if (SaveWrapper.HasKey("Mission" + key))
            {
                SaveWrapper.DeleteKey("Mission" + key);
            }
            if (SaveWrapper.HasKey("WaveMax" + key))
            {
                SaveWrapper.DeleteKey("WaveMax" + key);
            }
        }
    }

    /// <summary>
    /// Returns "k&amp;mission&amp;waveMax&amp;" only when "Mission"+k exists. WaveMax is read
    /// without its own presence check.
    /// </summary>
    public static string CreateSaveMissionString(int k)
    {
        if (!SaveWrapper.HasKey("Mission" + k))
        {
            return string.Empty;
        }
        return k + "&" + SaveWrapper.GetInt("Mission" + k) + "&" + SaveWrapper.GetInt("WaveMax" + k) + "&";
    }

    public static void ApplyLoadString(string loadString)
    {
        string[] fields = loadString.Split(new char[] { "&"[0] });
        // Clearing first makes a load replace the current upgrades and missions instead of merging
        // with them, while Cash keeps its old value unless the string has a Cash field.
        ClearUpgradesAndMissions();
        for (int i = 0; i < fields.Length; i++)
        {
            string field = fields[i];
            if (field == "Cash")
            {
                // The value is the field right after the tag. The outer loop's i++ then moves past
                // it.
                i++;
                int cash = UnityBuiltins.parseInt(fields[i]);
                SaveWrapper.SetInt("Cash", cash);
                continue;
            }
            if (field == "Upg")
            {
                i++;
                // A section without its closing "End" is read to the end of the string.
                while (i < fields.Length && fields[i] != "End")
                {
                    int id = UnityBuiltins.parseInt(fields[i]);
                    // Any owned upgrade is marked with 1, since presence of the key is what
                    // CreateSaveString and the other readers test.
                    SaveWrapper.SetInt("Upgrade" + id, 1);
                    i++;
                }
                continue;
            }
            // Fields outside the three known tags, including "End" and the empty field after the
            // final '&', fall through here and are skipped.
            if (field != "Mis")
            {
                continue;
            }
            i++;
            // Mission entries are read in threes (key, mission value, waveMax), so the count of
            // fields between Mis and End must be a multiple of three. Reading stops where fewer
            // than three fields are left.
            while (i + 2 < fields.Length && fields[i] != "End")
            {
                int key = UnityBuiltins.parseInt(fields[i]);
                i++;
                int value = UnityBuiltins.parseInt(fields[i]);
                SaveWrapper.SetInt("Mission" + key, value);
                i++;
                value = UnityBuiltins.parseInt(fields[i]);
                SaveWrapper.SetInt("WaveMax" + key, value);
                i++;
            }
        }
    }

    /// <summary>
    /// dataArr needs at least five slots: [0] is set to the cash, while [1] upgrade count, [2]
    /// mission entry count, [3] star total and [4] sum of mission values are added to, so the
    /// caller must zero them first. Example: "Upg&amp;3&amp;7&amp;End" adds 2 to [1].
    /// </summary>
    public static void CountSaveData(string loadString, int[] dataArr)
    {
        string[] fields = loadString.Split(new char[] { "&"[0] });
        for (int i = 0; i < fields.Length; i++)
        {
            string field = fields[i];
            int key;
            if (field == "Cash")
            {
                i++;
                dataArr[0] = UnityBuiltins.parseInt(fields[i]);
                continue;
            }
            if (field == "Upg")
            {
                i++;
                while (i < fields.Length && fields[i] != "End")
                {
                    dataArr[1]++;
                    i++;
                }
                continue;
            }
            if (field != "Mis")
            {
                continue;
            }
            i++;
            while (i + 2 < fields.Length && fields[i] != "End")
            {
                dataArr[2]++;
                key = UnityBuiltins.parseInt(fields[i]);
                i++;
                dataArr[4] += UnityBuiltins.parseInt(fields[i]);
                i++;
                // Stars come from MissionManager.GetStars given the key and that entry's waveMax
                // field.
                dataArr[3] += MissionManager.GetStars(key, UnityBuiltins.parseInt(fields[i]));
                i++;
            }
        }
    }
}
