using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BrateZo;
using BrateZo.Internal;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Geometry;
using RenriRelServer;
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
        // A second load while the first add-in is live is expected to be refused by Initialize,
        // though its tool is still created.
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
        // A page layout is an active view but not an IMap. The map is put back before the asserts
        // so the shared application stays on the map even if one of them fails.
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

    // 2 km by 1.5 km of the map: 200 by 150 of its pixels.
    static readonly IEnvelope Box = new EnvelopeClass { XMin = 502000, YMin = 4001000, XMax = 504000, YMax = 4002500 };

    // A free port on this machine, as the base of the server's pages.
    static string FreeUrl()
    {
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/upload/";
        port.Stop();
        return url;
    }

    static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    [Fact]
    public void DraggedBoxReachesTheServerAsAPngSizedByItsShareOfTheMapWindow()
    {
        string url = FreeUrl(), folder = NewFolder();
        new Server(url, folder);
        Environment.SetEnvironmentVariable("RENRIREL_URL", url);
        host.MouseDown(Box);
        // The map's 10,000 m across 1000 pixels gives 10 m per pixel, so the 2000 m by 1500 m box
        // becomes 200 by 150 pixels.
        using (var image = new Bitmap(Assert.Single(Directory.GetFiles(folder, "*.png"))))
            Assert.Equal(new Size(200, 150), image.Size);
    }

    [Fact]
    public void ParseResponseReturnsTheKeyAndThrowsOnFileUploadError()
    {
        string url = FreeUrl(), folder = NewFolder(), file = Path.Combine(NewFolder(), "area.png");
        new Server(url, folder);
        File.WriteAllBytes(file, new byte[] { 13, 10, 45, 45, 0, 255 });
        var tool = new SendToRenrirel();
        string key = tool.parseResponse(tool.saveFiletoRenrirel(file, url + "IntakeTemp.aspx"));
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, key + ".png")));
        // An empty body has no filename part, so the server answers FileUploadError. Assert.Throws
        // requires exactly Exception, not a subtype.
        var error = Assert.Throws<Exception>(() => tool.parseResponse(new WebClient().UploadString(url + "IntakeTemp.aspx", "")));
        Assert.Equal("FileUploadError", error.Message);
    }

    [Fact]
    public void UploadErrorIsShownWhenNoServerListens()
    {
        string url = FreeUrl();
        Environment.SetEnvironmentVariable("RENRIREL_URL", url);
        // The expected text comes from a direct upload to the same unused port, and the tool's
        // message box must show that same message.
        string error = Assert.Throws<WebException>(() => new WebClient().UploadData(url + "IntakeTemp.aspx", new byte[0])).Message;
        var shown = host.MouseDown(Box);
        Assert.Equal(new[] { "RenriRelUploadClient: " + error }, shown);
    }
}
