// Stand-in for ArcMap (ArcGIS Desktop): the ArcObjects types that the add-in names, with only the
// members that it calls. Plain, but real where the add-in relies on them; nothing is drawn.
namespace ESRI.ArcGIS.esriSystem
{
    public interface UID { object Value { get; set; } }
    public class UIDClass : UID { public object Value { get; set; } }
    public interface ITrackCancel { }
    public struct tagRECT { public int left, top, right, bottom; }
}

namespace ESRI.ArcGIS.Desktop.AddIns
{
    using System;
    using System.Windows.Forms;

    public class StartupObjectAttribute : Attribute { }

    public abstract class AddInEntryPoint
    {
        protected internal virtual bool Initialize(object hook) { return true; }
        protected internal virtual void Shutdown() { }
    }

    public abstract class Tool
    {
        public Cursor Cursor { get; set; }
        public bool Enabled { get; set; }
        protected internal virtual void OnActivate() { }
        protected internal virtual void OnUpdate() { }
        protected internal virtual void OnMouseDown(MouseEventArgs arg) { }

        public class MouseEventArgs : EventArgs { }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument { }
    public interface IApplication { IDocument Document { get; } }
    public interface IDockableWindowManager { }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Framework;

    public interface IMxApplication { }
    public interface IMxDocument : IDocument { IActiveView ActiveView { get; } }
    public interface IDocumentEvents_Event { }

    public class ApplicationClass : IApplication, IMxApplication { public IDocument Document { get; set; } }
    public class MxDocumentClass : IMxDocument { public IActiveView ActiveView { get; set; } }
}

namespace ESRI.ArcGIS.Geometry
{
    public interface ISpatialReference { int FactoryCode { get; } }
    public class SpatialReferenceClass : ISpatialReference { public int FactoryCode { get; set; } }

    public interface IEnvelope
    {
        double XMin { get; set; }
        double XMax { get; set; }
        double YMin { get; set; }
        double YMax { get; set; }
        double Width { get; }
        double Height { get; }
        bool IsEmpty { get; }
        ISpatialReference SpatialReference { get; set; }
    }

    public class EnvelopeClass : IEnvelope
    {
        // Empty until its coordinates are set.
        public double XMin { get; set; } = double.NaN;
        public double XMax { get; set; } = double.NaN;
        public double YMin { get; set; } = double.NaN;
        public double YMax { get; set; } = double.NaN;
        public double Width { get { return XMax - XMin; } }
        public double Height { get { return YMax - YMin; } }
        public bool IsEmpty { get { return double.IsNaN(Width) || double.IsNaN(Height); } }
        public ISpatialReference SpatialReference { get; set; }
    }
}

namespace ESRI.ArcGIS.Display
{
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geometry;

    public interface IDisplayTransformation
    {
        ISpatialReference SpatialReference { get; }
        double Resolution { get; }
    }

    public interface IScreenDisplay { IDisplayTransformation DisplayTransformation { get; } }

    public class ScreenDisplayClass : IScreenDisplay, IDisplayTransformation
    {
        public IDisplayTransformation DisplayTransformation { get { return this; } }
        public ISpatialReference SpatialReference { get; set; }
        public double Resolution { get; set; }
    }

    public interface IRubberBand { object TrackNew(IScreenDisplay display, object symbol); }

    public class RubberEnvelopeClass : IRubberBand
    {
        // The box that the user drags next; without one, a click gives an empty envelope.
        internal static IEnvelope Dragged;

        public object TrackNew(IScreenDisplay display, object symbol)
        {
            return Dragged ?? new EnvelopeClass();
        }
    }

    public class CancelTrackerClass : ITrackCancel { }
}

namespace ESRI.ArcGIS.Carto
{
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geometry;

    public interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
        tagRECT ExportFrame { get; }
        IEnvelope Extent { get; }
        void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel);
    }

    public interface IMap { ISpatialReference SpatialReference { get; } }

    // A view that is not a map; the map is a view of the same kind that is a map too.
    public class PageLayoutClass : IActiveView
    {
        public IScreenDisplay ScreenDisplay { get; set; }
        public tagRECT ExportFrame { get; set; }
        public IEnvelope Extent { get; set; }

        // Draws nothing: no map renderer is rebuilt.
        public void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel) { }
    }

    public class MapClass : PageLayoutClass, IMap { public ISpatialReference SpatialReference { get; set; } }
}

namespace ESRI.ArcGIS.Output
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using ESRI.ArcGIS.Geometry;

    public interface IExport
    {
        string ExportFileName { get; }
        double Resolution { get; }
        int StartExporting();
        void FinishExporting();
        void Cleanup();
    }

    public class ExportPNGClass : IExport
    {
        public string ExportFileName { get; set; }
        public double Resolution { get; set; }
        public IEnvelope PixelBounds { get; set; }

        /// <summary>
        /// Returns a fixed 1, whereas ArcObjects returns the handle of the device context that the
        /// view then draws into; nothing here uses it.
        /// </summary>
        public int StartExporting() { return 1; }

        public void FinishExporting()
        {
            // Saves a blank PNG whose size is the pixel bounds' width and height cut to whole
            // pixels, at the given resolution, unlike ArcObjects, which writes out the image drawn
            // into its device context.
            using (var image = new Bitmap((int)PixelBounds.Width, (int)PixelBounds.Height))
            {
                image.SetResolution((float)Resolution, (float)Resolution);
                image.Save(ExportFileName, ImageFormat.Png);
            }
        }

        public void Cleanup() { }
    }
}

namespace ESRI.ArcGIS.OutputUI
{
    using System;
    using System.IO;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Output;

    public interface IExportFileDialog
    {
        IExport Export { get; }
        bool DoModal(IEnvelope pixelBounds, IEnvelope visibleBounds, IEnvelope exportRegion, double resolution);
    }

    public class ExportFileDialogClass : IExportFileDialog
    {
        public IExport Export { get; private set; }

        // Stands for the dialog in which the user picks the output file: a PNG in the temp folder.
        public bool DoModal(IEnvelope pixelBounds, IEnvelope visibleBounds, IEnvelope exportRegion, double resolution)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            Export = new ExportPNGClass { ExportFileName = file, PixelBounds = pixelBounds, Resolution = resolution };
            return true;
        }
    }
}
