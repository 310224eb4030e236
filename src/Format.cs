/// <summary>
/// Formats cash as a dollar sign and an invariant, comma-grouped whole number, e.g. 1234567 gives
/// $1,234,567.
/// </summary>
public static class Format
{
	public static string Cash(int cash)
	{
		return "$" + cash.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}
}
