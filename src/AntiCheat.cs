/// <summary>
/// Initialize has an empty body, so calling it has no effect.
/// </summary>
public static class AntiCheat
{
	public static void Initialize()
	{
	}
}
