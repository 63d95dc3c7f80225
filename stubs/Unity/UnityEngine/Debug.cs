// Stand-in for UnityEngine.Debug (Unity is not rebuilt here): log lines go to the player's output.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log: " + message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Log("warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Log("error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
    }
}
