// Stand-in for the Boo runtime's Boo.Lang namespace: written from the game's calls (the hand-written
// generator state machines, Hash as iTween arguments, ICallable callbacks, the DuckTyped marker).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	// Base of the generator classes: subclasses override GetEnumerator and the game passes
	// new X(this).GetEnumerator() to StartCoroutine.
	[Serializable]
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// Base of the generator state machines: subclasses switch on _state (0 enters through
	// default:, 1 is finished) and return Yield(next, value); YieldDefault(1) marks the end.
	[Serializable]
	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>, IEnumerator, IDisposable
	{
		protected T _current;
		protected int _state;

		public T Current
		{
			get { return _current; }
		}

		object IEnumerator.Current
		{
			get { return _current; }
		}

		public abstract bool MoveNext();

		public virtual void Reset()
		{
			throw new NotSupportedException();
		}

		public virtual void Dispose()
		{
		}

		protected bool Yield(int state, T value)
		{
			_state = state;
			_current = value;
			return true;
		}

		protected bool YieldDefault(int state)
		{
			_state = state;
			_current = default(T);
			return true;
		}
	}

	// Hashtable literal type; the game fills it with collection initializers and hands it on as a Hashtable.
	[Serializable]
	public class Hash : Hashtable
	{
		public Hash()
		{
		}
	}

	// Callable reference: the game's callbacks are methods void M(object), passed as method groups
	// and compared with null.
	public delegate void ICallable(object arg);

	public static class ICallableExtensions
	{
		// cb.Call(new object[] { data }): calls the callback with the first argument (null if none).
		public static object Call(this ICallable callable, object[] args)
		{
			callable(args != null && args.Length > 0 ? args[0] : null);
			return null;
		}
	}

	// Marks a method whose body is late bound; no behaviour.
	[AttributeUsage(AttributeTargets.All)]
	public class DuckTypedAttribute : Attribute
	{
		public DuckTypedAttribute()
		{
		}
	}
}
