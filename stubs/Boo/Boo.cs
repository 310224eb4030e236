// Stand-in for the Boo and UnityScript runtime helpers the decompiled scripts call.
using System.Text.RegularExpressions;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value)
		{
			Match m = Regex.Match(value ?? "", @"^\s*[-+]?\d+");
			return m.Success ? int.Parse(m.Value) : 0;
		}
	}
}
