// Stand-in host program (not the CAD host): opens a drawing as the active document, loads the
// plug-in, calls its Initialize, and runs its [CommandMethod] commands typed on standard input
// (a prompt's answer on the next line) on a WinForms UI thread, until QUIT calls Terminate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AcadStandIn;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    public class Host
    {
        readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();

        public Host(string drawingPath, string pluginPath)
        {
            Session.Open(drawingPath);
            Assembly plugin = Assembly.LoadFrom(pluginPath);
            foreach (Type type in plugin.GetExportedTypes())
            {
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    applications.Add((IExtensionApplication)Activator.CreateInstance(type));
                }
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null)
                    {
                        commands[command.GlobalName] = method;
                    }
                }
            }
            foreach (IExtensionApplication application in applications)
            {
                application.Initialize();
            }
        }

        public IEnumerable<string> Commands { get { return commands.Keys; } }

        /// <summary>
        /// Runs one typed command, then the strings that it queued with SendStringToExecute.
        /// </summary>
        public void Run(string typed)
        {
            string name = typed.Trim();
            MethodInfo method;
            // An empty line runs nothing here, whereas AutoCAD repeats the last command on an
            // empty Enter; the queue below is still drained.
            if (name.Length == 0)
            {
            }
            else if (!commands.TryGetValue(name, out method))
            {
                CommandLine.Output.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".");
            }
            else
            {
                try
                {
                    // A new instance is made on every run of an instance command, whereas AutoCAD
                    // keeps one instance of the command's class per document.
                    method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                }
                catch (TargetInvocationException e)
                {
                    CommandLine.Output.WriteLine("Command " + name + " failed: " + e.InnerException);
                }
            }
            while (Session.Pending.Count > 0)
            {
                // A queued string is run whole as one command name after trimming, whereas AutoCAD
                // reads it as typed input, where a space or newline ends the command name and the
                // rest can answer its prompts.
                Run(Session.Pending.Dequeue());
            }
        }

        public void Quit()
        {
            foreach (IExtensionApplication application in applications)
            {
                application.Terminate();
            }
        }

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono AcadHost.exe <drawing> <plug-in dll>");
                return 2;
            }
            LogServer log = new LogServer(int.Parse(ConfigurationManager.AppSettings["logServerPort"]));
            log.Received += (id, seconds) => CommandLine.Output.WriteLine("[usage log] id=\"" + id + "\" seconds=" + seconds);

            Control ui = new Control();
            ui.CreateControl();
            IntPtr handle = ui.Handle;
            Host host = new Host(args[0], args[1]);
            Console.WriteLine();
            Console.WriteLine("Menu bar: " + string.Join(" | ", Session.Menu));
            Console.WriteLine("Commands: " + string.Join(", ", host.Commands));

            // A line goes to a waiting prompt, else it is a command. The reader waits for a
            // command to end, or to ask for input, before it reads the next line.
            BlockingCollection<string> answers = new BlockingCollection<string>();
            AutoResetEvent ready = new AutoResetEvent(true);
            bool prompting = false;
            CommandLine.Input = () =>
            {
                prompting = true;
                ready.Set();
                string answer = answers.Take();
                prompting = false;
                return answer;
            };
            Thread reader = new Thread(() =>
            {
                while (true)
                {
                    ready.WaitOne();
                    if (!prompting)
                    {
                        Console.Write("\nCommand: ");
                    }
                    string line = Console.In.ReadLine();
                    if (prompting)
                    {
                        answers.Add(line);
                    }
                    else if (line == null || line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        ui.BeginInvoke((Action)(() => { host.Quit(); Application.ExitThread(); }));
                        return;
                    }
                    else
                    {
                        ui.BeginInvoke((Action)(() => { host.Run(line); ready.Set(); }));
                    }
                }
            }) { IsBackground = true };
            reader.Start();
            Application.Run();
            foreach (string plot in Session.Spool)
            {
                Console.WriteLine("[spool] " + plot);
            }
            log.Dispose();
            return 0;
        }
    }
}
