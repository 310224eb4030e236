using System;
using UnityEngine;
using UnityScript.Lang;
/// <summary>
/// Saves and restores progress as one '&amp;'-separated string, and counts totals from such a
/// string.
/// </summary>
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
    /// Format:
    /// "Cash&amp;&lt;cash&gt;&amp;Upg&amp;&lt;id&gt;&amp;...&amp;End&amp;Mis&amp;&lt;key&gt;&amp;&lt;mission&gt;&amp;&lt;waveMax&gt;&amp;...&amp;End&amp;".
    /// The trailing '&amp;' leaves an empty last field after Split, which the parsers skip.
    /// </summary>
    public static string CreateSaveString()
    {
        string text = "Cash&";
        text += SaveWrapper.GetInt("Cash") + "&";
        text += "Upg&";
        // Only upgrade ids 0..499 are checked, and only their presence is stored, not their value.
        for (int num = 0; num < upgradesNum; num++)
        {
            if (SaveWrapper.HasKey("Upgrade" + num))
            {
                text += num + "&";
            }
        }
        text += "End&";
        text += "Mis&";
        // Refreshed before each use, so the 36 default matters only until the first call.
        missionsNum = MissionManager.GetMissionsNum();
        // Each mission index has five key slots, 1000 apart. The mission count must stay below
        // 1000, or slots of different missions share keys.
        for (int num = 0; num < missionsNum; num++)
        {
            text += CreateSaveMissionString(num);
            text += CreateSaveMissionString(1000 + num);
            text += CreateSaveMissionString(2000 + num);
            text += CreateSaveMissionString(3000 + num);
            text += CreateSaveMissionString(4000 + num);
        }
        text += "End&";
        // The whole save string is logged only in debug builds.
        if (Debug.isDebugBuild)
        {
            Debug.Log(text);
        }
        return text;
    }

    /// <summary>
    /// Removes the keys that CreateSaveString would write, except Cash. The key ranges must match
    /// it.
    /// </summary>
    public static void ClearUpgradesAndMissions()
    {
        for (int num = 0; num < upgradesNum; num++)
        {
            if (SaveWrapper.HasKey("Upgrade" + num))
            {
                SaveWrapper.DeleteKey("Upgrade" + num);
            }
        }
        missionsNum = MissionManager.GetMissionsNum();
        for (int num = 0; num < missionsNum; num++)
        {
            int num2 = num;
            if (SaveWrapper.HasKey("Mission" + num2))
            {
                SaveWrapper.DeleteKey("Mission" + num2);
            }
            if (SaveWrapper.HasKey("WaveMax" + num2))
            {
                SaveWrapper.DeleteKey("WaveMax" + num2);
            }
            num2 = 1000 + num;
            if (SaveWrapper.HasKey("Mission" + num2))
            {
                SaveWrapper.DeleteKey("Mission" + num2);
            }
            if (SaveWrapper.HasKey("WaveMax" + num2))
            {
                SaveWrapper.DeleteKey("WaveMax" + num2);
            }
            num2 = 2000 + num;
            if (SaveWrapper.HasKey("Mission" + num2))
            {
                SaveWrapper.DeleteKey("Mission" + num2);
            }
            if (SaveWrapper.HasKey("WaveMax" + num2))
            {
                SaveWrapper.DeleteKey("WaveMax" + num2);
            }
            num2 = 3000 + num;
            if (SaveWrapper.HasKey("Mission" + num2))
            {
                SaveWrapper.DeleteKey("Mission" + num2);
            }
            if (SaveWrapper.HasKey("WaveMax" + num2))
            {
                SaveWrapper.DeleteKey("WaveMax" + num2);
            }
            num2 = 4000 + num;
            if (SaveWrapper.HasKey("Mission" + num2))
            {
                SaveWrapper.DeleteKey("Mission" + num2);
            }
            if (SaveWrapper.HasKey("WaveMax" + num2))
            {
                SaveWrapper.DeleteKey("WaveMax" + num2);
            }
        }
    }

    /// <summary>
    /// Gives "&lt;k&gt;&amp;&lt;mission&gt;&amp;&lt;waveMax&gt;&amp;", or an empty string when no
    /// Mission key exists for k, so unplayed slots add nothing.
    /// </summary>
    public static string CreateSaveMissionString(int k)
    {
        if (!SaveWrapper.HasKey("Mission" + k))
        {
            return string.Empty;
        }
        return k + "&" + SaveWrapper.GetInt("Mission" + k) + "&" + SaveWrapper.GetInt("WaveMax" + k) + "&";
    }

    /// <summary>
    /// Replaces upgrades and missions with what the string holds. Cash is overwritten only if the
    /// string has a Cash field.
    /// </summary>
    public static void ApplyLoadString(string loadString)
    {
        string[] array = loadString.Split(new char[] { "&"[0] });
        // Clearing comes before parsing, so any upgrade or mission missing from the string is gone
        // afterwards.
        ClearUpgradesAndMissions();
        for (int i = 0; i < array.Length; i++)
        {
            string text = array[i];
            if (text == "Cash")
            {
                i++;
                int num = UnityBuiltins.parseInt(array[i]);
                SaveWrapper.SetInt("Cash", num);
                continue;
            }
            if (text == "Upg")
            {
                i++;
                // A section without its closing "End" is read to the end of the string.
                while (i < array.Length && array[i] != "End")
                {
                    int num2 = UnityBuiltins.parseInt(array[i]);
                    // Every listed upgrade is stored as 1, whatever value it had when saved.
                    SaveWrapper.SetInt("Upgrade" + num2, 1);
                    i++;
                }
                continue;
            }
            if (!(text == "Mis"))
            {
                continue;
            }
            i++;
            // Mission entries are read in threes (key, mission value, waveMax), so the count of
            // fields between Mis and End must be a multiple of three. Reading stops where fewer
            // than three fields are left.
            while (i + 2 < array.Length && !(array[i] == "End"))
            {
                int num2 = UnityBuiltins.parseInt(array[i]);
                i++;
                int num3 = UnityBuiltins.parseInt(array[i]);
                SaveWrapper.SetInt("Mission" + num2, num3);
                i++;
                num3 = UnityBuiltins.parseInt(array[i]);
                SaveWrapper.SetInt("WaveMax" + num2, num3);
                i++;
            }
        }
    }

    /// <summary>
    /// dataArr needs at least five slots. Slot 0 is overwritten; slots 1–4 are added to, so the
    /// caller must zero them first.
    /// </summary>
    public static void CountSaveData(string loadString, int[] dataArr)
    {
        string[] array = loadString.Split(new char[] { "&"[0] });
        for (int i = 0; i < array.Length; i++)
        {
            string text = array[i];
            int num;
            if (text == "Cash")
            {
                i++;
                dataArr[0] = UnityBuiltins.parseInt(array[i]);
                continue;
            }
            if (text == "Upg")
            {
                i++;
                while (i < array.Length && array[i] != "End")
                {
                    dataArr[1]++;
                    i++;
                }
                continue;
            }
            if (!(text == "Mis"))
            {
                continue;
            }
            i++;
            // Example: "Mis&0&2&15&1000&1&9&End&" adds 2 to slot 2, 2+1=3 to slot 4, and
            // GetStars(0,15)+GetStars(1000,9) to slot 3.
            while (i + 2 < array.Length && array[i] != "End")
            {
                dataArr[2]++;
                num = UnityBuiltins.parseInt(array[i]);
                i++;
                dataArr[4] += UnityBuiltins.parseInt(array[i]);
                i++;
                dataArr[3] += MissionManager.GetStars(num, UnityBuiltins.parseInt(array[i]));
                i++;
            }
        }
    }
}
