/*
 * Sends messages and exceptions to Unity's Debug.Log, exceptions as their full ToString text.
 */
using System;
using UnityEngine;

public class LoggerHelper
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogException(Exception e)
    {
        Debug.Log(e.ToString());
    }
}
