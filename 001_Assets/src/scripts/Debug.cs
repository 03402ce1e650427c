/*
 * Replaces Unity's logging with empty methods: global-namespace scripts calling Debug resolve to
 * this class, so their messages are discarded and isDebugBuild is always false.
 */
using System;

public class Debug
{
    public static bool isDebugBuild {
        get { return false; }
    }

    public static void Log(object message)
    {

    }

    public static void LogWarning(object message)
    {

    }

    public static void LogError(object message)
    {

    }

    public static void LogException(Exception exception)
    {

    }

    public static void Log(object message, UnityEngine.Object context)
    {

    }
}
