using System;
using System.Threading;

namespace PaperLookingOSD.Example
{
    class Program
    {
        /// <summary>
        /// Does the host's part: passes the first argument to EntryPoint, "true" when none is given.
        /// </summary>
        static void Main(string[] args)
        {
            PDOSD.EntryPoint(args.Length > 0 ? args[0] : "true");
            // The notice thread's Application is never shut down, so the process is ended here
            // once the notice has had time to show and close.
            Thread.Sleep(MainWindow.SHOW_TIME_LENGTH + 1000);
            Environment.Exit(0);
        }
    }
}
