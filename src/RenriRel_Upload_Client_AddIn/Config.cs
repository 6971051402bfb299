/*
 * Holds the add-in's fixed identity strings, including the name used as the caption of the tool's
 * message boxes. It also adds a string extension that wraps an identifier in an ArcObjects UID.
 */
namespace BrateZo
{
    using ESRI.ArcGIS.esriSystem;

    internal static class ThisAddIn
    {
        internal static string Name
        {
            get
            {
                return "RenriRelUploadClient";
            }
        }


        internal static string AddInID
        {
            get
            {
                return "{0d12c000-dcf8-4391-a49a-50b5f49b4267}";
            }
        }

        internal static string Company
        {
            get
            {
                return "";
            }
        }

        internal static string Version
        {
            get
            {
                 return "1.0.4";
            }
        }

        internal static string Description
        {
            get
            {
                return "Start a new ticket at RenriRel from ArcMap";
            }
        }

        internal static string Author
        {
            get
            {
                return "Example Mapping Co.";
            }
        }

        internal static string Date
        {
            get
            {
                return "02/10/2016";
            }
        }

        /// <summary>
        /// Extension method that assigns the string unchanged to a new UID's Value, for example
        /// "BrateZo_SendToRenrirel".ToUID() for the command identifier defined below.
        /// </summary>
        internal static UID ToUID(this string id)
        {
            UID uid = new UIDClass();
            uid.Value = id;
            return uid;
        }

        /// <summary>
        /// Identifier strings for the add-in's commands, which can be passed to ToUID to build the
        /// UID that ArcObjects calls expect.
        /// </summary>
        internal class IDs
        {
            internal static string SendToRenrirel
            {
                get
                {
                    return "BrateZo_SendToRenrirel";
                }
            }
        }
    }
}
