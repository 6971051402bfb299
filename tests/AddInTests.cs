using System;
using System.Windows.Forms;
using BrateZo.Internal;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Desktop.AddIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The add-in as the stand-in ArcMap loads it from this folder, one application for the whole run.
public class AddInTests : IDisposable
{
    readonly Host host = Host.Load(AppDomain.CurrentDomain.BaseDirectory);

    public void Dispose()
    {
        host.Shutdown();
    }

    [Fact]
    public void FirstStartupObjectIsAcceptedSecondRefusedAndShutdownForgetsIt()
    {
        var second = Host.Load(AppDomain.CurrentDomain.BaseDirectory);
        Assert.True(host.Loaded);
        Assert.False(second.Loaded);
        Assert.Same(host.AddIn, AddInStartupObject.GetThis());
        host.Shutdown();
        Assert.Null(AddInStartupObject.GetThis());
    }

    [Fact]
    public void ToolIsEnabledOnTheMapOnlyAndActivatesWithTheCrossCursor()
    {
        var document = (MxDocumentClass)Host.Application.Document;
        var map = document.ActiveView;
        bool onMap = host.Update();
        document.ActiveView = new PageLayoutClass();
        bool onLayout = host.Update();
        document.ActiveView = map;
        Assert.True(onMap);
        Assert.False(onLayout);
        Assert.Equal(Cursors.Cross, host.Activate());
    }

    [Fact]
    public void ClickWithoutDragAsksForABox()
    {
        Assert.Equal(new[] { "RenriRelUploadClient: Please drag a box to use this tool." }, host.MouseDown(null));
    }
}
