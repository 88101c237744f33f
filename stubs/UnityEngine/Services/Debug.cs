// Stand-in for Unity's Debug and its unityLogger (lines go to Engine.Print unless logging is off).
namespace UnityEngine
{
    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            Write("[log] ", message);
        }

        public static void LogError(object message)
        {
            Write("[error] ", message);
        }

        static void Write(string kind, object message)
        {
            if (unityLogger.logEnabled)
            {
                Engine.Print(kind + (message == null ? "Null" : message.ToString()));
            }
        }
    }
}
