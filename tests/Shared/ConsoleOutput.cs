using System;
using System.IO;

namespace Tests.Shared
{
    /// <summary>What an action prints to the console (the host stand-in prints steps, requests and help topics there).</summary>
    internal static class ConsoleOutput
    {
        public static string Of(Action action)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
