using System;

namespace CompilerGenerated
{
	[Serializable]
	sealed class ColObjectCallableAdapter
	{
		public ColObjectCallableAdapter(ColObjectCallable from) => target = from;

		public void Invoke(object arg0)
		{
			ColObjectCallable callable = target;
			object obj = arg0;
			// Values that are already ColObject skip coercion; anything else goes through Boo's
			// coercion first.
			if (!(arg0 is ColObject))
				obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(ColObject));
			callable.Invoke((ColObject)obj);
		}

		public static ObjectCallable Adapt(ColObjectCallable from) => new ObjectCallable(new ColObjectCallableAdapter(from).Invoke);

		protected ColObjectCallable target;
	}
}
