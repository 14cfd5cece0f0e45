/*
 * Two static methods take a string and do nothing.
 */
using UnityEngine;

public class TestFlightUnity {

    public static void TakeOff(string token)
    {
    }

    public static void PassCheckpoint(string checkpoint)
    {
    }

}
