using System;

namespace Ixtelin.Synapse3.Logging
{
    /// <summary>
    /// Writes log lines to the console.
    /// </summary>
    public static class RzLogger
    {
        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }
    }
}
