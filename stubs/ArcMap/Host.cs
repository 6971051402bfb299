// Stand-in for ArcMap (ArcGIS Desktop): the host program's part in loading an add-in and using its
// tool, with the user's part played from the command line. Tests drive the add-in through it too.
namespace ESRI.ArcGIS.Desktop.AddIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geometry;

    public class Host
    {
        static readonly SpatialReferenceClass Utm15N = new SpatialReferenceClass { FactoryCode = 26915 };

        // One application for the whole run: a map of 10 km by 8 km in a window of 1000 by 800 pixels.
        public static readonly ApplicationClass Application = new ApplicationClass
        {
            Document = new MxDocumentClass
            {
                ActiveView = new MapClass
                {
                    SpatialReference = Utm15N,
                    Extent = new EnvelopeClass { XMin = 500000, YMin = 4000000, XMax = 510000, YMax = 4008000 },
                    ExportFrame = new tagRECT { right = 1000, bottom = 800 },
                    ScreenDisplay = new ScreenDisplayClass { SpatialReference = Utm15N, Resolution = 96 },
                },
            },
        };

        public AddInEntryPoint AddIn;
        public bool Loaded;
        public Tool Tool;

        // Reads Config.esriaddinx in the folder, loads the library, starts the add-in and creates its tool.
        public static Host Load(string folder)
        {
            var config = new XmlDocument();
            config.Load(Path.Combine(folder, "Config.esriaddinx"));
            var addIn = (XmlElement)config.GetElementsByTagName("AddIn")[0];
            var library = Assembly.LoadFrom(Path.Combine(folder, addIn.GetAttribute("library")));
            var host = new Host();
            host.AddIn = (AddInEntryPoint)Activator.CreateInstance(library.GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute))));
            host.Loaded = host.AddIn.Initialize(Application);
            Console.WriteLine("loaded " + library.GetName().Name + ", " + host.AddIn.GetType() + ".Initialize: " + host.Loaded);
            var tool = (XmlElement)config.GetElementsByTagName("Tool")[0];
            host.Tool = (Tool)library.CreateInstance(addIn.GetAttribute("namespace") + "." + tool.GetAttribute("class"));
            Console.WriteLine("tool " + tool.GetAttribute("id") + ": " + host.Tool.GetType());
            return host;
        }

        public bool Update()
        {
            Tool.OnUpdate();
            Console.WriteLine("tool enabled: " + Tool.Enabled);
            return Tool.Enabled;
        }

        public Cursor Activate()
        {
            Tool.OnActivate();
            Console.WriteLine("tool active, cursor: " + Tool.Cursor);
            return Tool.Cursor;
        }

        // Drags the box on the map (none: a click), presses the mouse, and answers each message box
        // that the tool shows with OK. Returns them as "caption: text".
        public List<string> MouseDown(IEnvelope box)
        {
            Console.WriteLine(box == null ? "click" : "drag " + box.XMin + " " + box.YMin + " " + box.XMax + " " + box.YMax);
            RubberEnvelopeClass.Dragged = box;
            var shown = new List<string>();
            var answered = new HashSet<Form>();
            var press = new Thread(() => Tool.OnMouseDown(new Tool.MouseEventArgs()));
            press.Start();
            while (!press.Join(50))
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated && answered.Add(form))
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        shown.Add(form.Text + ": " + text);
                        Console.WriteLine("message box " + shown.Last());
                        form.BeginInvoke(new Action(form.Close));
                    }
                }
            }
            return shown;
        }

        public void Shutdown()
        {
            AddIn.Shutdown();
            Console.WriteLine("add-in shut down");
        }

        // ArcMap.exe <folder of the built add-in> [xmin ymin xmax ymax]
        public static void Main(string[] args)
        {
            var host = Load(args[0]);
            host.Update();
            host.Activate();
            var c = args.Skip(1).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            host.MouseDown(c.Length == 4 ? new EnvelopeClass { XMin = c[0], YMin = c[1], XMax = c[2], YMax = c[3] } : null);
            host.Shutdown();
        }
    }
}
