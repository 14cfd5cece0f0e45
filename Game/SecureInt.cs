using System;

/// <summary>
/// An int that is never held as its plain value in memory: it is stored XORed with a random mask
/// of its own, and a new mask is drawn on every Set, so a memory scan for the shown value finds
/// nothing. A default SecureInt (mask 0) reads as 0, so new arrays of them start at 0.
/// </summary>
[Serializable]
public struct SecureInt
{
	private int masked;
	private int mask;

	public SecureInt(int value)
	{
		mask = System.Random.Shared.Next(int.MinValue, int.MaxValue);
		masked = value ^ mask;
	}

	public int Get()
	{
		return masked ^ mask;
	}

	public void Set(int value)
	{
		mask = System.Random.Shared.Next(int.MinValue, int.MaxValue);
		masked = value ^ mask;
	}

	// Callers assign plain ints to SecureInt fields and array slots, and read them back as ints.
	public static implicit operator SecureInt(int value)
	{
		return new SecureInt(value);
	}

	public static implicit operator int(SecureInt value)
	{
		return value.Get();
	}

	public override string ToString()
	{
		return Get().ToString();
	}
}
