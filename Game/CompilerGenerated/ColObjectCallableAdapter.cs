using System;

namespace CompilerGenerated
{
	[Serializable]
	sealed class ColObjectCallableAdapter
	{
		public ColObjectCallableAdapter(ColObjectCallable from) => target = from;

		public void Invoke(object arg0)
		{
			object value = arg0;
			// Arguments that are not already a ColObject are coerced by the Boo runtime before the
			// cast below.
			if (!(arg0 is ColObject))
				value = Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(ColObject));
			target.Invoke((ColObject)value);
		}

		/// <summary>
		/// Lets a ColObjectCallable be passed where an ObjectCallable taking a plain object is
		/// expected.
		/// </summary>
		public static ObjectCallable Adapt(ColObjectCallable from) => new ObjectCallable(new ColObjectCallableAdapter(from).Invoke);

		protected ColObjectCallable target;
	}
}
