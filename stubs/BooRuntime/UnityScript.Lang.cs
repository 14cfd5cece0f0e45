// Stand-in for the UnityScript runtime's UnityScript.Lang helpers: written from the game's calls
// (parseInt/parseFloat conversions, the empty coroutine enumerator, for-in over a late-bound value).
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		// Truncates toward zero.
		public static int parseInt(float value)
		{
			return (int)value;
		}

		public static int parseInt(int value)
		{
			return value;
		}

		public static int parseInt(string value)
		{
			return int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static float parseFloat(float value)
		{
			return value;
		}

		public static float parseFloat(int value)
		{
			return value;
		}

		public static float parseFloat(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
	}

	public static class UnityRuntimeServices
	{
		// An enumerator with nothing in it: returned by coroutine methods that do nothing.
		public static IEnumerator EmptyEnumerator
		{
			get { return new object[0].GetEnumerator(); }
		}

		// Enumerator for a for-in loop over a late-bound value (an Animation yields its states).
		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj == null) return EmptyEnumerator;
			IEnumerator e = obj as IEnumerator;
			if (e != null) return e;
			return ((IEnumerable)obj).GetEnumerator();
		}

		// Write-back of the loop variable into the enumerated collection: nothing to write for the
		// collections the game enumerates.
		public static void Update(IEnumerator enumerator, object newValue)
		{
		}
	}
}
