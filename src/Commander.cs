using UnityEngine;

/// <summary>
/// Commanders in the team raise the damage of explosives and electric weapons.
/// </summary>
public static class Commander
{
	public static float ExplMul() { return Has(CommanderType.addExplosives) ? 1.5f : 1; }
	public static float ElectricMul() { return Has(CommanderType.addElectric) ? 1.5f : 1; }

	static bool Has(CommanderType type)
	{
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("soldier"))
		{
			Soldier s = (Soldier)go.GetComponent(typeof(Soldier));
			if (s && s.commander == type) return true;
		}
		return false;
	}
}
