/// <summary>
/// Upgrades are owned when the save holds "Upgrade" + id. Map 0 has the ids below 200, map 1 those
/// from 200 to 399.
/// </summary>
public static class UpgradeManager
{
	static int[] ids = {
		1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 18, 19, 20, 21, 22, 23, 24, 28, 29, 30, 33, 34, 36, 37, 38, 39, 40,
		48, 49, 50, 51, 52, 53, 54, 61, 62, 63, 64, 71, 72, 81, 84, 85, 86, 87, 91, 92, 93, 101, 102, 103, 104,
		110, 111, 112, 113, 121, 122, 123, 124, 140, 141, 142, 143, 144, 145, 146, 147, 148, 149, 150, 151, 152, 153, 154, 155,
		158, 159, 160, 161, 162, 163, 170,
		200, 201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213, 214, 215, 216, 217, 218, 219, 220, 221,
		225, 226, 227, 228, 229, 230, 231, 232, 233, 234, 236, 237, 238, 239, 240, 241, 242, 243
	};

	public static bool Has(int id)
	{
		// Ownership is the key's presence alone; its stored value is never read.
		return SaveWrapper.HasKey("Upgrade" + id);
	}

	static bool OnMap(int id, int d)
	{
		// Any d other than 0 means the range 200 to 399, so OnMap(250, 5) is true.
		return d == 0 ? id < 200 : id >= 200 && id < 400;
	}

	public static int GetAllUpgradesCount(int d)
	{
		int n = 0;
		foreach (int id in ids) if (OnMap(id, d)) n++;
		return n;
	}

	public static int GetUpgradesCount(int d)
	{
		int n = 0;
		// Only ids in the list count: an owned id left out of it, such as 15, adds nothing.
		foreach (int id in ids) if (OnMap(id, d) && Has(id)) n++;
		return n;
	}
}
