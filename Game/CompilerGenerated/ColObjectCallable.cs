using System;

namespace CompilerGenerated
{
	/// <summary>
	/// A callable taking a ColObject (adapted to ObjectCallable by ColObjectCallableAdapter).
	/// </summary>
	public delegate void ColObjectCallable(ColObject obj);
}
