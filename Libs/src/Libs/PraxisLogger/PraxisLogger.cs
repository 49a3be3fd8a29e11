/*
 * Writes each debug or error message to the console, prefixed by the local date, the time to the
 * millisecond and the level, through one shared instance.
 */
using System;

namespace Libs.PraxisLogger
{
    public class PraxisLogger : IPraxisLogger
    {
        private static PraxisLogger instance = new PraxisLogger();

        public static PraxisLogger Instance
        {
            get
            {
                return instance;
            }
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        private void Write(string level, string message)
        {
            // Tests search the redirected console for text such as "ERROR Cannot parse message",
            // so the level directly precedes the message.
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }
    }
}
