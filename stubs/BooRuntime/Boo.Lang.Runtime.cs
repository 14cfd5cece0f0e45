// Stand-in for the Boo runtime's Boo.Lang.Runtime.RuntimeServices: written from the game's calls
// (late-bound equality, string concatenation, array equality against null, coercion and unboxing).
using System;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Value equality of two late-bound operands: null-safe, uses a user-defined == of either
		// operand's type (so a destroyed engine object equals null), compares numbers and boxed
		// enums by value with widening, otherwise Equals.
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs) return true;
			MethodInfo op = FindEquality(lhs, rhs) ?? FindEquality(rhs, lhs);
			if (op != null) return (bool)op.Invoke(null, new object[] { lhs, rhs });
			if (lhs == null || rhs == null) return false;
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				if (lhs.GetType() == rhs.GetType()) return lhs.Equals(rhs);
				if (IsFloat(lhs) || IsFloat(rhs))
					return ToDouble(lhs) == ToDouble(rhs);
				return ToDecimal(lhs) == ToDecimal(rhs);
			}
			return lhs.Equals(rhs);
		}

		static MethodInfo FindEquality(object self, object other)
		{
			if (self == null) return null;
			for (Type t = self.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
				{
					if (m.Name != "op_Equality" || m.ReturnType != typeof(bool)) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 2 && Accepts(p[0].ParameterType, self) && Accepts(p[1].ParameterType, other))
						return m;
				}
			}
			return null;
		}

		static bool Accepts(Type type, object value)
		{
			if (value == null) return !type.IsValueType;
			return type.IsInstanceOfType(value);
		}

		static bool IsNumber(object o)
		{
			if (o is Enum) return true;
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: case TypeCode.Char:
					return true;
			}
			return false;
		}

		static bool IsFloat(object o)
		{
			return o is float || o is double;
		}

		static double ToDouble(object o)
		{
			return Convert.ToDouble(o is Enum ? ToDecimal(o) : o, CultureInfo.InvariantCulture);
		}

		static decimal ToDecimal(object o)
		{
			if (o is Enum) o = Convert.ChangeType(o, Enum.GetUnderlyingType(o.GetType()), CultureInfo.InvariantCulture);
			if (o is char) return (char)o;
			return Convert.ToDecimal(o, CultureInfo.InvariantCulture);
		}

		// Array equality: both null, or the same length and equal elements.
		public static bool op_Equality(Array lhs, Array rhs)
		{
			if (lhs == rhs) return true;
			if (lhs == null || rhs == null || lhs.Length != rhs.Length) return false;
			for (int i = 0; i < lhs.Length; i++)
				if (!EqualityOperator(lhs.GetValue(i), rhs.GetValue(i))) return false;
			return true;
		}

		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}

		// String concatenation with the object's text (null gives "").
		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + (rhs == null ? "" : Convert.ToString(rhs, CultureInfo.InvariantCulture));
		}

		// Converts a late-bound value to the given type: null stays null, an instance of the type is
		// returned as is, numbers convert, otherwise a user-defined conversion is tried.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(toType) && !toType.IsEnum)
				return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
			foreach (Type t in new Type[] { toType, value.GetType() })
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
				{
					if ((m.Name != "op_Implicit" && m.Name != "op_Explicit") || m.ReturnType != toType) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(value))
						return m.Invoke(null, new object[] { value });
				}
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType + ".");
		}

		// A boxed number as float.
		public static float UnboxSingle(object value)
		{
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
	}
}
