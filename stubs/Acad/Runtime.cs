// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.Runtime.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Implemented by a plug-in; the host calls Initialize after loading and Terminate on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        Session = 8,
        NoHistory = 16,
    }

    /// <summary>Marks a public method as a command the user can type.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>The host's error type.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    /// <summary>Runtime class of a host object; two instances are equal when they describe the same type.</summary>
    public sealed class RXClass
    {
        internal RXClass(Type type) { Type = type; }

        internal Type Type { get; }
        public string Name => Type.Name;

        public override bool Equals(object obj) => obj is RXClass other && other.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
        public override string ToString() => Name;
    }

    public abstract class RXObject
    {
        public static RXClass GetClass(Type type) => new RXClass(type);
    }

    /// <summary>Progress shown on the command line: Start prints the text, the rest only counts.</summary>
    public class ProgressMeter
    {
        int limit, done;

        public void Start(string displayString) { done = 0; AcadStandIn.CommandLine.WriteLine(displayString); }
        public void SetLimit(int max) { limit = max; }
        public void MeterProgress() { if (limit <= 0 || done < limit) done++; }
        public void Stop() { }
    }
}
