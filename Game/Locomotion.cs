/*
 * Holds root translations sampled at matching times, and turns a clip time into a sample index and
 * an interpolated translation. The lookups read time in ascending order, and
 * ComputeRootTransForward expects an index from them.
 */
using UnityEngine;

[System.Serializable]
public class Locomotion : ScriptableObject
{
    
    public Vector2[] rootTrans;
    public float[] time;
	public bool computeX = true;
	public bool computeY = true;

	/// <summary>
	/// Scans up from the hint index: with times {0,1,2}, index 0 and _time 1.5, it returns 1.
	/// </summary>
	public int ComputeRootTransIndexForward(float _time, int index)
	{
		if (_time <= time[index])
		{
			return index;
		}

		int lastIndex = time.Length - 1;

		for(int i = index ; i < lastIndex ; i++)
		{
			if(time[i + 1] > _time)
			{
				return i;
			}
		}

		return lastIndex;
	}

	public int ComputeRootTransIndexBackwards(float _time, int index)
	{
		int lastIndex = time.Length - 1;

		if (_time >= time[lastIndex])
		{
			return lastIndex;
		}

		for (int i = lastIndex ; i >= 0  ; i--)
		{
			if (time[i] <= _time)
			{
				return i;
			}
		}

		return 0;
	}

	public Vector2 ComputeRootTransForward(float _time, int index)
	{
		int lastIndex = time.Length - 1;

		// Past the final sample there is no next one to blend toward.
		if (index >= lastIndex)
		{
			return rootTrans[lastIndex];
		}

		float t = Mathf.InverseLerp (time [index + 1], time [index], _time);

		return Vector2.Lerp(rootTrans[index + 1], rootTrans[index], t);
	}

    public float Length()
    {
        int last = time.Length;

        if (last > 0)
            return time[last - 1];
        return 0;
    }
}
