using System;

namespace CompilerGenerated
{
	/// <summary>
	/// A callable taking any object.
	/// </summary>
	public delegate void ObjectCallable(object obj);
}
