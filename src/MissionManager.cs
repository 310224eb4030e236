/*
 * Holds the running mission's static state and the rules derived from it: total score per
 * difficulty, stars from the best wave reached, zombie hit points by wave, and camera bounds.
 */
using UnityEngine;

/// <summary>
/// The running mission: difficulty, its index (difficulty * 1000 + mission) and its wave.
/// </summary>
public static class MissionManager
{
	public static int difficulty;
	public static int mIndexD;
	public static int wave;
	public static int wavesNum = 15;
	static int missionsNum = 36;

	public static int GetMissionsNum() { return missionsNum; }

	public static int GetTotalScore(int d)
	{
		int score = 0;
		// Sums the saved Mission scores for keys d*1000+0 through d*1000+35; a missing key reads
		// as 0.
		for (int i = 0; i < missionsNum; i++) score += SaveWrapper.GetInt("Mission" + (d * 1000 + i));
		return score;
	}

	public static int GetStars(int key, int waveMax)
	{
		// Uses integer division with 15 waves: a best wave of 10 gives 30/15 = 2 stars, 4 gives 0,
		// and 15 gives 3.
		return Mathf.Clamp(waveMax * 3 / wavesNum, 0, 3);
	}

	public static int StartCash(int cash) { return cash; }
	/// <summary>
	/// Wave 3 gives 100 + 150 = 250 hit points.
	/// </summary>
	public static int GetZombieHP() { return 100 + wave * 50; }
	public static float GetZombieCashMul() { return 1; }
	public static int GetMissionSoldier() { return difficulty == 3 ? 18 : -1; }
	public static bool LastWave() { return wave >= wavesNum; }

	public static void ClampCamera(Transform t, float zoom)
	{
		Vector3 pos = t.position;
		// Only x and z are clamped, each to -20..20; the height is left as it is.
		pos.x = Mathf.Clamp(pos.x, -20, 20);
		pos.z = Mathf.Clamp(pos.z, -20, 20);
		t.position = pos;
	}
}
