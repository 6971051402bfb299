namespace BrateZo.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using ESRI.ArcGIS.Desktop.AddIns;

    /// <summary>
    /// Contains the methods that are invoked by the host process to manage an add-in.
    /// </summary>
    [DebuggerNonUserCode()]
    [StartupObject()]
    public sealed class AddInStartupObject : ESRI.ArcGIS.Desktop.AddIns.AddInEntryPoint
    {
        /// <summary>
        /// The first instance to be initialized; only it holds the hook list that GetHook reads.
        /// </summary>
        private static AddInStartupObject _sAddInHostManager = null;
        private List<object> m_addinHooks;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddInStartupObject"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AddInStartupObject()
        {
        }
        /// <summary>
        /// The Initialize method of the add-in entry point.
        /// </summary>
        /// <param name="hook">An instance of an object.  When Addin is loaded in ArcMap, this will be of the type IMxApplication.
        /// In ArcGlobe this object will be of the type IGlobeHookHelper.  In ArcScene this object will be of the type IHookHelper.
        ///  When add-in is loaded in ArcCatalog this object will be of the type IGxApplication.</param>
            /// <returns>
        /// A boolean value that determines whether the host should proceed to load the entire add-in. The add-in will
        ///  only be loaded if this method returns true.
        /// </returns>
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool Initialize(object hook)
        {
            // Only the first call keeps a hook list and returns true. Later calls add their hook
            // to that list and return false, so the host does not load the add-in again.
            bool isFirst = false;
            if (_sAddInHostManager == null)
            {
                _sAddInHostManager = this;
                m_addinHooks = new List<object>();
                m_addinHooks.Add(hook);
                isFirst = true;
            }
            else
            {
                // Skips a hook that is already registered, so each host object appears in the list
                // only once.
                if (!_sAddInHostManager.m_addinHooks.Contains(hook))
                    _sAddInHostManager.m_addinHooks.Add(hook);
            }
            return isFirst;
        }

        /// <summary>
        /// The Shutdown method of the add-in entry point.  
        /// </summary>
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Shutdown()
        {
            // Once the static reference is cleared, GetHook returns null, and the next Initialize
            // call becomes the first again.
            _sAddInHostManager = null;
            m_addinHooks = null;
        }

        /// <summary>
        /// GetHost method may be used in various methods to get access to the host
        /// For example :
        /// IMxApplication app = AddInStartupObject.GetHook<IMxApplication>();
        /// app.StatusBar("add-in says hello!");
        /// </summary>
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static T GetHook<T>() where T : class
        {
            if (_sAddInHostManager != null)
            {
                // Returns the first hook, in registration order, that implements T. Returns null
                // when none does or before any Initialize.
                foreach (object o in _sAddInHostManager.m_addinHooks)
                {
                    if (o is T)
                    {
                        return o as T;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the instance of the AddInStartupObject object
        /// </summary>
        public static AddInStartupObject GetThis()
        {
            return _sAddInHostManager;
        }
    }
}
