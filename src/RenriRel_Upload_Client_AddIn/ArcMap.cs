/*
 * Gives the add-in static access to the running ArcMap application and its document by looking up
 * the hooks registered at add-in start-up. Document, ThisApplication, DockableWindowManager and
 * Events are each cast from Application, so each returns null when no hook has been found or the
 * object lacks that interface.
 */
namespace BrateZo
{
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.Framework;
    using BrateZo.Internal;

    internal static class ArcMap
    {
        static IDocumentEvents_Event s_docEvent;
        static IApplication s_app = null;

        public static IApplication Application
        {
            get
            {
                // Only a found hook is kept, so a null result is retried on the next access
                // instead of being stored.
                if (s_app == null)
                {
                    s_app = AddInStartupObject.GetHook<IMxApplication>() as IApplication;
                }
                return s_app;
            }
        }

        public static IMxDocument Document
        {
            get
            {
                if (Application != null)
                    return Application.Document as IMxDocument;
                return null;
            }
        }

        public static IMxApplication ThisApplication
        {
            get
            {
                return Application as IMxApplication;
            }
        }

        public static IDockableWindowManager DockableWindowManager
        {
            get
            {
                return Application as IDockableWindowManager;
            }
        }

        public static IDocumentEvents_Event Events
        {
            get
            {
                s_docEvent = Document as IDocumentEvents_Event;
                return s_docEvent;
            }
        }

    }
}
