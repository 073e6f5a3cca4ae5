// Stand-in for Rhino's application object (Rhino.RhinoApp): the command line is the console, the
// idle event is raised by whoever runs the host's loop, and command macros are recorded, not run
// (Rhino's commands are not rebuilt here).
using System;
using System.Collections.Generic;

namespace Rhino
{
    public static class RhinoApp
    {
        public static List<string> CommandHistory { get; } = new List<string>();
        public static List<string> Scripts { get; } = new List<string>();
        public static event EventHandler Idle;

        public static void WriteLine(string message)
        {
            CommandHistory.Add(message);
            Console.WriteLine(message);
        }

        public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);

        /// <summary>Records the macro; no Rhino command runs it, so it reports false.</summary>
        public static bool RunScript(string script, bool echo)
        {
            Scripts.Add(script);
            return false;
        }

        /// <summary>Raises Idle once, as Rhino does when it has nothing else to do.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }

    public static class RhinoMathStandIn
    {
        extension(RhinoMath)
        {
            public static double Pi => Math.PI;
        }
    }
}
