using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AcadHost;
using AcadStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace syteria.Tests
{
    /// <summary>
    /// One WinForms UI thread for all tests, as in the host: forms, dialogs and timers live on it.
    /// </summary>
    static class Ui
    {
        static readonly Control control;

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control created = null;
            Thread thread = new Thread(() =>
            {
                created = new Control();
                created.CreateControl();
                IntPtr handle = created.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            control = created;
        }

        public static void Run(Action action)
        {
            Exception error = null;
            control.Invoke((Action)(() => { try { action(); } catch (Exception e) { error = e; } }));
            if (error != null) throw new TargetInvocationException(error);
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Once a visible form that fits appears (a dialog that blocks the caller), acts on it.
        /// </summary>
        public static void WhenOpen(Func<Form, bool> fits, Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            Form seen = null;
            timer.Tick += (s, e) =>
            {
                // Acts on the second tick that sees the form, once its dialog loop runs.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && fits(f));
                if (form != null && form == seen)
                {
                    timer.Stop();
                    act(form);
                }
                seen = form;
            };
            timer.Start();
        }

        public static void WhenOpen<T>(Action<T> act) where T : Form
        {
            WhenOpen(f => f is T, f => act((T)f));
        }

        /// <summary>Closes the next message box and hands on its text.</summary>
        public static void WhenMessage(Action<string> read)
        {
            WhenOpen(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                read((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Close();
            });
        }

        public static T Get<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }

    /// <summary>
    /// A fresh stand-in session: the drawing written from lines, opened by the host program with the
    /// plug-in loaded; the command line reads the queued answers and writes into Output.
    /// </summary>
    class Cad : IDisposable
    {
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "syteria-" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly Queue<string> Answers = new Queue<string>();
        readonly StringWriter output = new StringWriter();
        public readonly Host Host;
        public readonly string DrawingPath;

        public Cad(params string[] modelSpace)
        {
            Session.Reset();
            CommandLine.Output = TextWriter.Synchronized(output);
            CommandLine.Input = () => Answers.Count > 0 ? Answers.Dequeue() : null;
            DrawingPath = Drawing(Folder, "plan.dwg", modelSpace);
            Host = Ui.Run(() => new Host(DrawingPath, typeof(syteria.Main).Assembly.Location));
        }

        public string Output { get { return output.ToString(); } }

        /// <summary>Creates a folder of that name in the test's folder and gives its path.</summary>
        public string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Folder, name)).FullName;
        }

        /// <summary>Writes a stand-in drawing: the frame blocks below, then the given lines.</summary>
        public static string Drawing(string folder, string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, new[] { "SYTERIA-DRAWING 1" }.Concat(Blocks.Concat(lines).Select(l => l.Replace(' ', '\t').Replace('_', ' '))));
            return path;
        }

        /// <summary>Sheet frames (A3, portrait A4, A3 with text sticking out) and a title block.</summary>
        static readonly string[] Blocks =
        {
            "BLOCK A3框", "PLINE 1 0 0 420 0 420 297 0 297", "ENDBLOCK",
            "BLOCK A4框", "PLINE 1 0 0 210 0 210 297 0 297", "ENDBLOCK",
            "BLOCK A3注", "PLINE 1 0 0 420 0 420 297 0 297", "TEXT 380 290 20 DRAFT-COPY", "ENDBLOCK",
            "BLOCK 1#_测室", "PLINE 1 0 0 180 0 180 40 0 40", "ENDBLOCK",
        };

        public void Dispose()
        {
            Ui.Run(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Close();
            });
            Session.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>A per-user file under ApplicationData, written for one test and deleted after it.</summary>
    sealed class UserFile : IDisposable
    {
        readonly string path;

        public UserFile(string text, params string[] parts)
        {
            path = Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public string Text { get { return File.ReadAllText(path); } }

        public void Dispose()
        {
            File.Delete(path);
        }
    }
}
