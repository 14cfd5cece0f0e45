using System;

namespace CompilerGenerated
{
	/// <summary>
	/// A callable taking a ColObject (adapted to adl by aea).
	/// </summary>
	public delegate void adz(ColObject obj);
}
