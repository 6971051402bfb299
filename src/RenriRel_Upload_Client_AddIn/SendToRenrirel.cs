/*
 * Lets the user drag a box on the ArcMap data view and saves that area as an image through the
 * export dialog. It then uploads the file by HTTP POST to the server's intake page and opens the
 * viewer page in the default browser, passing the box coordinates, the spatial reference code, the
 * file name and the key the server returned. OnUpdate enables the tool only while the active view
 * is a map, and OnMouseDown runs the whole sequence, showing any exception in a message box.
 */
namespace BrateZo
{
    using System;
    using System.Windows.Forms;
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Framework;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Output;
    using ESRI.ArcGIS.OutputUI;
    using System.Net;
    using System.Text;
    using System.IO;
    using System.Xml;
    using System.Globalization;


    /// <summary>
    /// Map tool that exports a dragged area of the map as an image, uploads it
    /// and starts a new ticket for it in the browser.
    /// </summary>
    public class SendToRenrirel : ESRI.ArcGIS.Desktop.AddIns.Tool
    {
        public SendToRenrirel()
        {
        }

        // base of the server's pages; the setting RENRIREL_URL replaces it
        private static string RenrirelUrl
        {
            get
            {
                return Environment.GetEnvironmentVariable("RENRIREL_URL") ?? "https://tickets.example/upload/";
            }
        }

        protected override void OnActivate()
        {
            this.Cursor = Cursors.Cross;
        }

        protected override void OnUpdate()
        {
            bool bEnable = false;
            if (ArcMap.Application != null)
            {
                IDocument pDoc = ArcMap.Application.Document;
                IMxDocument pMXDoc = pDoc as IMxDocument;
                if (pMXDoc != null)
                {
                    // In layout view ActiveView is the page layout rather than a map, so the cast
                    // gives null and the tool is disabled.
                    IMap pMap = pMXDoc.ActiveView as IMap;
                    bEnable = pMap != null;
                }
            }
            this.Enabled = bEnable;
            
        }

        protected override void OnMouseDown(ESRI.ArcGIS.Desktop.AddIns.Tool.MouseEventArgs arg)
        {
            try
            {
                // prepare image with map area of interest
                IDocument pDoc = ArcMap.Application.Document;
                IMxDocument pMxDoc = pDoc as IMxDocument;
                IMap pMap = pMxDoc.ActiveView as IMap;

                int spRefCode = getSpatialReferenceCode(pMap);
                IActiveView pActiveView = pMap as IActiveView;
                IScreenDisplay pScreenDisplay = pActiveView.ScreenDisplay;
                IRubberBand rubberEnvelope = new RubberEnvelopeClass();
                // TrackNew blocks while the user drags and returns the rubber-band envelope in map
                // units; an empty envelope gets a prompt to drag instead.
                IEnvelope exportExtent = rubberEnvelope.TrackNew(pScreenDisplay, null) as IEnvelope;
                if (exportExtent != null)
                {
                    if (exportExtent.IsEmpty)
                    {
                        System.Windows.Forms.MessageBox.Show("Please drag a box to use this tool.", ThisAddIn.Name);
                    }
                    else
                    {
                        // Gives the extent the display's spatial reference, so the exported area
                        // and the coordinates sent later are in the same system as the view.
                        exportExtent.SpatialReference = pScreenDisplay.DisplayTransformation.SpatialReference;

                        // An empty string means the export dialog was cancelled, and nothing is
                        // uploaded.
                        string exportFile = this.ExportEnvelopeImage(exportExtent, pActiveView);
                        if (exportFile.Length > 0)
                        {
                            
                            if (System.IO.File.Exists(exportFile))  // check if image was successfully saved
                            {
                                // get img file name                                
                                string localImgFile = System.IO.Path.GetFileName(exportFile);
                                // save img to renrirel
                                string sServerResponse = saveFiletoRenrirel(exportFile, RenrirelUrl + "IntakeTemp.aspx");
                                // Throws when the reply reports FileUploadError, so the browser is
                                // never opened for a failed upload.
                                string extImgKey = parseResponse(sServerResponse);

                                // pre-process ticket for the uploaded image
                                preProcessRenrirelWebTicket(exportExtent.XMin, exportExtent.XMax, exportExtent.YMin, exportExtent.YMax, spRefCode, localImgFile, extImgKey);
                            }
                            else
                            {
                                throw new System.Exception("SaveImageError");
                            }
                        }
                    }
                }
                
                
            }
            catch(Exception ex)
            {
                // Any failure, from dragging through opening the browser, is shown to the user
                // instead of reaching the host.
                System.Windows.Forms.MessageBox.Show(ex.Message, ThisAddIn.Name);
            }
            
        }

        private string ExportEnvelopeImage(IEnvelope exportExtent, IActiveView activeView)
        {
            // calculate image size based on current view
            int h = activeView.ExportFrame.bottom - activeView.ExportFrame.top;
            int w = activeView.ExportFrame.right - activeView.ExportFrame.left;
            double vHeight = activeView.Extent.Height;
            double vWidth = activeView.Extent.Width;
            IEnvelope imageSize = new EnvelopeClass();
            imageSize.YMin = 0;
            imageSize.YMax = Math.Round(exportExtent.Height * h / vHeight,0);
            imageSize.XMin = 0;
            imageSize.XMax = Math.Round(exportExtent.Width * w / vWidth,0);
            IEnvelope envelopeOut = null;
            double resolutionOut = activeView.ScreenDisplay.DisplayTransformation.Resolution;
            IExportFileDialog pExportFileDialog = new ExportFileDialogClass();

            string exportFile = "";
            // DoModal shows the export dialog; when it returns false, exportFile stays empty.
            if (pExportFileDialog.DoModal(imageSize, envelopeOut, exportExtent, resolutionOut))
            {
                // Sizing the output rectangle to the computed pixel size keeps the on-screen scale
                // in the saved image.
                tagRECT exportRECT;
                exportRECT.top = 0;
                exportRECT.bottom = (int)imageSize.Height;
                exportRECT.left = 0;
                exportRECT.right = (int)imageSize.Width;

                //Export active view using the size and extent of the exportRECT and envelope
                IExport pExport = pExportFileDialog.Export;
                // StartExporting returns the device context that Output draws into;
                // FinishExporting writes the file and Cleanup then releases the exporter, in that
                // order.
                int hDC = pExport.StartExporting();
                ITrackCancel pTrackCancel = new CancelTrackerClass();
                activeView.Output(hDC, (int)pExport.Resolution, ref exportRECT, exportExtent, pTrackCancel);
                pExport.FinishExporting();
                pExport.Cleanup();
                exportFile = pExport.ExportFileName;
            }
            return exportFile;
        }
        
        private int getSpatialReferenceCode(IMap map)
        {
            // This is the fallback code, used when there is no map or the map has no spatial
            // reference.
            int spRef = 102100;
            if (map != null && (map.SpatialReference != null))
            {
                spRef = map.SpatialReference.FactoryCode;
            }
            return spRef;
        }

        public string saveFiletoRenrirel(string sFile, string uriString)
        {
            // UploadFile sends the file as a multipart POST, and the reply is decoded as ASCII, so
            // any non-ASCII characters in it become question marks.
            WebClient client = new WebClient();            
            byte[] response = client.UploadFile(uriString, sFile);
            return Encoding.ASCII.GetString(response);
        }

        public string parseResponse(string in_server_response)
        {
            XmlDocument xmlResponse = new XmlDocument();
            // With no resolver, DTDs or external entities named in the reply are not fetched.
            xmlResponse.XmlResolver = null;
            xmlResponse.LoadXml(in_server_response);
            // The root element must be ServerResponse. Its text is either the marker
            // FileUploadError or the key of the uploaded file.
            XmlNode responseNode = xmlResponse.DocumentElement.SelectSingleNode("/ServerResponse");
            string responseText = responseNode.InnerText;
            if (responseText == "FileUploadError")
            {
                throw new System.Exception(responseText);
            }
            return responseText;
        }

        private void preProcessRenrirelWebTicket(double xmin, double xmax, double ymin, double ymax, int spatRefCode, string extImg, string extKey)
        {
            string viewerPage = RenrirelUrl + "Viewer.aspx";
            // The invariant culture keeps the decimal point a dot in every locale (1234.5, not
            // 1234,5). The file name and key are escaped so that characters such as & or spaces
            // cannot break the query string.
            string in_request = viewerPage + "?xmin=" + xmin.ToString(CultureInfo.InvariantCulture) + "&xmax=" + xmax.ToString(CultureInfo.InvariantCulture) + "&ymin=" + ymin.ToString(CultureInfo.InvariantCulture) +
                "&ymax=" + ymax.ToString(CultureInfo.InvariantCulture) + "&sr=" + spatRefCode +
                "&fileurl=" + Uri.EscapeDataString(extImg) + "&filekey=" + Uri.EscapeDataString(extKey) + "&op=externalTicket";
            // Starting a URL opens it in the default browser, and the tool does not wait for the
            // page to load.
            System.Diagnostics.Process.Start(in_request);
        }

    }

}
