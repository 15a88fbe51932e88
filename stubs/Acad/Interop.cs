// Part of the stand-in for the CAD host's .NET API (not the real host): the COM side (Autodesk.AutoCAD.Interop, .Interop.Common) and Autodesk.Windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Interop.Common;
using AcadStandIn;
using AppServices = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>The host application as COM sees it (one instance).</summary>
    public class AcadApplication
    {
        internal static AcadApplication Instance { get; } = new AcadApplication();

        AcadApplication() { Reset(); }

        public AcadDocuments Documents { get; } = new AcadDocuments();
        public AcadMenuGroups MenuGroups { get; private set; }
        public AcadMenuBar MenuBar { get; private set; }

        public AcadDocument ActiveDocument => AcadDocument.Of(AppServices.Application.DocumentManager.MdiActiveDocument);

        /// <summary>
        /// Both zoom methods have empty bodies here; in the host they change the view of the active
        /// document.
        /// </summary>
        public void ZoomWindow(object LowerLeft, object UpperRight) { }
        public void ZoomExtents() { }

        internal void Reset()
        {
            MenuGroups = new AcadMenuGroups();
            MenuBar = new AcadMenuBar();
        }
    }

    public class AcadDocuments
    {
        internal AcadDocuments() { }

        /// <summary>Opens the drawing file as a new active document.</summary>
        public AcadDocument Open(string Name, object ReadOnly = null, object Password = null) => AcadDocument.Of(Session.Open(Name));
    }

    public class AcadDocument
    {
        AcadDocument(AppServices.Document document)
        {
            Document = document;
            ActiveLayout = new AcadLayout();
            Plot = new AcadPlot(this);
        }

        internal AppServices.Document Document { get; }

        /// <summary>The one wrapper of a document (null for none).</summary>
        internal static AcadDocument Of(AppServices.Document document) =>
            document == null ? null : document.Com ?? (document.Com = new AcadDocument(document));

        public string FullName => Document.Name;
        public AcActiveSpace ActiveSpace { get; set; } = AcActiveSpace.acModelSpace;
        /// <summary>
        /// The value is dropped. In the host, setting MSpace switches a layout between its paper
        /// space and model space through a viewport.
        /// </summary>
        public bool MSpace { set { } }
        public AcadApplication Application => AcadApplication.Instance;
        public AcadLayout ActiveLayout { get; }
        public AcadPlot Plot { get; }

        /// <summary>
        /// Empty body; the host sets the named system variable.
        /// </summary>
        public void SetVariable(string Name, object Value) { }

        /// <summary>Closes without saving; the previously active document becomes active again.</summary>
        public void Close(object SaveChanges = null, object FileName = null)
        {
            // SaveChanges and FileName are ignored here. In the host, a true SaveChanges saves the
            // drawing before it closes, under FileName when one is given.
            AppServices.Application.DocumentManager.Remove(Document);
        }
    }

    public interface IAcadPlot
    {
        bool QuietErrorMode { get; set; }
        int NumberOfCopies { get; set; }
        bool PlotToFile(string plotFile, object plotConfig = null);
        bool PlotToDevice(object plotConfig = null);
    }

    /// <summary>Plots the document's model space: to a plain file that records the plot, or to Session.Spool.</summary>
    public class AcadPlot : IAcadPlot
    {
        readonly AcadDocument document;

        internal AcadPlot(AcadDocument document) { this.document = document; }

        public bool QuietErrorMode { get; set; }
        public int NumberOfCopies { get; set; } = 1;

        /// <summary>The device named in the call, else the layout's.</summary>
        string Device(object plotConfig)
        {
            var device = plotConfig as string;
            return string.IsNullOrEmpty(device) ? document.ActiveLayout.ConfigName : device;
        }

        string Header(object plotConfig)
        {
            var layout = document.ActiveLayout;
            return string.Join("\t", "PLOT", Device(plotConfig), layout.CanonicalMediaName, layout.PlotRotation.ToString(),
                               NumberOfCopies.ToString(), document.FullName);
        }

        public bool PlotToFile(string plotFile, object plotConfig = null)
        {
            var folder = Path.GetDirectoryName(DrawingFile.FullPath(plotFile));
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return false;
            File.WriteAllText(plotFile, Header(plotConfig) + "\n" + DrawingFile.Format(document.Document.Database));
            return true;
        }

        public bool PlotToDevice(object plotConfig = null)
        {
            Session.Spool.Add(Header(plotConfig));
            CommandLine.WriteLine("Plotted to " + Device(plotConfig));
            return true;
        }
    }

    public class AcadMenuGroups
    {
        readonly AcadMenuGroup acad = new AcadMenuGroup("ACAD");

        internal AcadMenuGroups() { }

        /// <summary>Index 0 (or the name "ACAD") is the one loaded group.</summary>
        public AcadMenuGroup Item(object Index)
        {
            if (Index is int i && i == 0 || Index is string s && s.Equals(acad.Name, StringComparison.OrdinalIgnoreCase)) return acad;
            throw new ArgumentException("No menu group " + Index);
        }
    }

    public class AcadMenuGroup
    {
        internal AcadMenuGroup(string name) { Name = name; }

        public string Name { get; }
        public AcadPopupMenus Menus { get; } = new AcadPopupMenus();
    }

    public class AcadPopupMenus
    {
        internal AcadPopupMenus() { }

        public AcadPopupMenu Add(string MenuName)
        {
            Session.Menu.Add("menu: " + MenuName);
            return new AcadPopupMenu(MenuName);
        }
    }

    /// <summary>A pull-down menu; each call is recorded as a line in Session.Menu.</summary>
    public class AcadPopupMenu
    {
        readonly List<string> items = new List<string>();

        internal AcadPopupMenu(string name) { Name = name; }

        public string Name { get; }
        public int Count => items.Count;

        void Insert(object index, string line)
        {
            int at = index is int i ? Math.Max(0, Math.Min(i, items.Count)) : items.Count;
            items.Insert(at, line);
            Session.Menu.Add(Name + ": " + line);
        }

        public void AddMenuItem(object Index, string Label, string Macro) => Insert(Index, "item " + Label + " = " + Macro);
        public void AddSeparator(object Index) => Insert(Index, "separator");

        public void InsertInMenuBar(object Index)
        {
            // The Index argument is ignored and the menu is only counted. The host places the menu
            // on the bar at that index.
            AcadApplication.Instance.MenuBar.Count++;
            Session.Menu.Add("menubar: " + Name);
        }
    }

    public class AcadMenuBar
    {
        internal AcadMenuBar() { }

        /// <summary>
        /// Starts at a fixed 10 here, whereas the host counts the menus actually on the bar.
        /// </summary>
        public int Count { get; internal set; } = 10;
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcActiveSpace { acPaperSpace = 0, acModelSpace = 1 }
    public enum AcPlotRotation { ac0degrees = 0, ac270degrees = 3 }
    public enum AcPlotType { acExtents = 1 }
    public enum AcPlotScale { acScaleToFit = 0 }

    /// <summary>Plot settings with a small fixed set of devices and paper sizes.</summary>
    public class AcadLayout
    {
        static readonly string[] devices =
            { "None", "DWG To PDF.pc3", "PublishToWeb BMP.pc3", "PublishToWeb PNG.pc3", "PublishToWeb JPG.pc3", "Office Printer" };

        static readonly string[] media =
        {
            "ISO_full_bleed_A0_(841.00_x_1189.00_MM)", "ISO_full_bleed_A1_(841.00_x_594.00_MM)",
            "ISO_full_bleed_A2_(594.00_x_420.00_MM)", "ISO_full_bleed_A3_(420.00_x_297.00_MM)",
            "ISO_full_bleed_A4_(297.00_x_210.00_MM)", "ISO_A5_(210.00_x_148.00_MM)",
            "Tabloid_(11.00_x_17.00_Inches)", "Letter_(8.50_x_11.00_Inches)",
        };

        internal AcadLayout() { }

        public string ConfigName { get; set; } = "None";
        public string CanonicalMediaName { get; set; } = "";
        public AcPlotRotation PlotRotation { get; set; }
        public bool CenterPlot { get; set; }
        public AcPlotType PlotType { get; set; }
        public bool UseStandardScale { get; set; }
        public AcPlotScale StandardScale { get; set; }
        public string StyleSheet { get; set; } = "";

        public string[] GetPlotDeviceNames() => (string[])devices.Clone();
        /// <summary>None has no media; the JPG device has all but A3.</summary>
        public string[] GetCanonicalMediaNames() =>
            ConfigName == "None" ? new string[0] : media.Where(m => ConfigName != "PublishToWeb JPG.pc3" || !m.Contains("_A3_")).ToArray();
        /// <summary>
        /// Empty body; the host reloads the device's paper sizes and settings after ConfigName
        /// changes.
        /// </summary>
        public void RefreshPlotDeviceInfo() { }
    }
}

namespace Autodesk.Windows
{
    /// <summary>A ribbon button; CommandParameter holds the command string it runs.</summary>
    public class RibbonButton
    {
        public object CommandParameter { get; set; }
    }
}
