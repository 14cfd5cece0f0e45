/*
 * Adds only an empty public constructor to SpreadButtonMgr.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class LineSpreadButtonMgr : SpreadButtonMgr {
    public LineSpreadButtonMgr () {
    }
}
