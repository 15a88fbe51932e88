// Part of the stand-in for the CAD host's .NET API (not the real host): hooks for the host program and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;

namespace AcadStandIn
{
    /// <summary>The host's command line: prompts and messages go to Output, replies come from Input.</summary>
    public static class CommandLine
    {
        static bool atLineStart = true;

        /// <summary>Gives the user's next reply; null means Console.In.ReadLine.</summary>
        public static Func<string> Input;
        public static TextWriter Output = Console.Out;

        /// <summary>Writes the prompt and returns the reply (null when the input has ended).</summary>
        public static string ReadLine(string prompt)
        {
            Write(prompt);
            Output.Flush();
            return (Input ?? Console.In.ReadLine)();
        }

        /// <summary>Writes text as the host does: a leading newline is dropped when already at the start of a line.</summary>
        internal static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            if (atLineStart && text[0] == '\n') text = text.Substring(1);
            Output.Write(text);
            if (text.Length > 0) atLineStart = text[text.Length - 1] == '\n';
        }

        /// <summary>Writes text on a line of its own.</summary>
        internal static void WriteLine(string text) => Write("\n" + (text ?? "").TrimStart('\n') + "\n");

        /// <summary>A prompt on a fresh line.</summary>
        internal static string Prompt(string message) => ReadLine("\n" + (message ?? "").TrimStart('\n'));
    }

    /// <summary>The host's session: open documents and what the plug-in sent out (queued commands, plots, alerts, menus).</summary>
    public static class Session
    {
        public static readonly Queue<string> Pending = new Queue<string>();
        public static readonly List<string> Spool = new List<string>();
        public static readonly List<string> Alerts = new List<string>();
        public static readonly List<string> Menu = new List<string>();

        /// <summary>Reads the drawing file and makes it the active document.</summary>
        public static Document Open(string path)
        {
            var document = new Document(DrawingFile.Read(path));
            Application.DocumentManager.Add(document);
            return document;
        }

        /// <summary>Closes every document, clears the lists and restores the default menus.</summary>
        public static void Reset()
        {
            Application.DocumentManager.Clear();
            Pending.Clear();
            Spool.Clear();
            Alerts.Clear();
            Menu.Clear();
            Autodesk.AutoCAD.Interop.AcadApplication.Instance.Reset();
        }
    }
}
