using System;

namespace CompilerGenerated
{
	[Serializable]
	sealed class aea
	{
		public aea(adz from) => target = from;

		public void Invoke(object arg0)
		{
			adz callable = target;
			object obj = arg0;
			// Values that are already ColObject skip coercion; anything else goes through Boo's
			// coercion first.
			if (!(arg0 is ColObject))
				obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(ColObject));
			callable.Invoke((ColObject)obj);
		}

		public static adl Adapt(adz from) => new adl(new aea(from).Invoke);

		protected adz target;
	}
}
