// Replaces the maker's framework Nest.Core (not served by any registry): the game's log, written to the console.
using System;

namespace Nest.Core.Logging
{
    public static class Logger
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(string message)
        {
            Console.WriteLine($"[Warning] {message}");
        }
    }
}
