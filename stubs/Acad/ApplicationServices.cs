// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.ApplicationServices (and .Core).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object AcadApplication => Interop.AcadApplication.Instance;
        public static object Preferences { get; } = new object();

        /// <summary>Prints "** message" on the command line and records it in Session.Alerts.</summary>
        public static void ShowAlertDialog(string message)
        {
            AcadStandIn.Session.Alerts.Add(message);
            AcadStandIn.CommandLine.WriteLine("** " + message);
        }
    }

    /// <summary>The open documents; the last one activated is the active one.</summary>
    public class DocumentCollection
    {
        readonly List<Document> documents = new List<Document>();

        internal DocumentCollection() { }

        public Document MdiActiveDocument => documents.LastOrDefault();

        internal void Add(Document document) { documents.Remove(document); documents.Add(document); }
        internal void Remove(Document document) { documents.Remove(document); }
        internal void Clear() { documents.Clear(); }
    }

    /// <summary>An open drawing with its editor.</summary>
    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name => Database.Filename;
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        internal Interop.AcadDocument Com { get; set; }

        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Queues the string in Session.Pending for the host to run after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            AcadStandIn.Session.Pending.Enqueue(command);
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock() { }

        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static global::Autodesk.AutoCAD.ApplicationServices.DocumentCollection DocumentManager =>
            global::Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;

        public static void ShowAlertDialog(string message) =>
            global::Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(message);
    }
}
