// Stand-in for the Boo and UnityScript runtime helpers the decompiled scripts call.
using System.Text.RegularExpressions;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string a, string b) { return a + b; }
		public static string op_Addition(int a, string b) { return a + b; }
		public static string op_Addition(string a, int b) { return a + b; }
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
