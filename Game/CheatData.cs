/*
 * Serializable cheat record: an enabled flag, an index and integer code.
 */
using System;
using Object = UnityEngine.Object;

[Serializable]
public class CheatData
{
    public bool enabled;
    public int index;
    public int[] code;
}
