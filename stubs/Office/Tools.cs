// Stand-in of the VSTO runtime (Microsoft.Office.Tools, .Tools.Word, .Tools.Excel and
// Microsoft.VisualStudio.Tools.Applications.Runtime): not the real product. Written from the add-ins' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// A custom task pane: a UserControl shown beside a document window. Interface with the same full
    /// name and Guid as the embedded copy in OfficeConnectUI, so that copy resolves to this one.
    /// </summary>
    [ComImport, Guid("881b42fd-484d-4494-8500-779de4e4aac1")]
    public interface CustomTaskPane : IDisposable
    {
        event EventHandler VisibleChanged;

        UserControl Control { get; }

        MsoCTPDockPosition DockPosition { get; set; }

        MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        int Width { get; set; }

        bool Visible { get; set; }

        string Title { get; }

        /// <summary>The document window the pane belongs to; null once that window has closed.</summary>
        object Window { get; }
    }

    /// <summary>The stand-in host's task pane (the pane is not drawn; its state is kept).</summary>
    internal sealed class HostTaskPane : CustomTaskPane
    {
        private readonly UserControl mobjControl;
        private readonly string mstrTitle;
        private readonly object mobjWindow;
        private bool mblnVisible;
        private bool mblnDisposed;

        internal HostTaskPane(UserControl pobjControl, string pstrTitle, object pobjWindow)
        {
            mobjControl = pobjControl;
            mstrTitle = pstrTitle;
            mobjWindow = pobjWindow;
            Width = 200;
            DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
            DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNone;
        }

        public event EventHandler VisibleChanged;

        public UserControl Control
        {
            get { return mobjControl; }
        }

        public MsoCTPDockPosition DockPosition { get; set; }

        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public int Width { get; set; }

        public bool Visible
        {
            get { return mblnVisible; }
            set
            {
                if (mblnDisposed)
                {
                    throw new ObjectDisposedException("CustomTaskPane");
                }
                if (mblnVisible != value)
                {
                    mblnVisible = value;
                    EventHandler lobjHandler = VisibleChanged;
                    if (lobjHandler != null)
                    {
                        lobjHandler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public string Title
        {
            get { return mstrTitle; }
        }

        public object Window
        {
            get
            {
                IHostWindow lobjWindow = mobjWindow as IHostWindow;
                if (lobjWindow != null && lobjWindow.IsClosed)
                {
                    return null;
                }
                return mobjWindow;
            }
        }

        public void Dispose()
        {
            if (!mblnDisposed)
            {
                mblnDisposed = true;
                mblnVisible = false;
                if (mobjControl != null)
                {
                    mobjControl.Dispose();
                }
            }
        }
    }

    /// <summary>A document window of the stand-in host that can have closed.</summary>
    internal interface IHostWindow
    {
        bool IsClosed { get; }
    }

    /// <summary>The add-in's task panes (index 0-based).</summary>
    public sealed class CustomTaskPaneCollection : IDisposable, ISupportInitialize
    {
        private readonly List<CustomTaskPane> mlstPanes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection()
        {
        }

        public int Count
        {
            get { return mlstPanes.Count; }
        }

        public CustomTaskPane this[int index]
        {
            get { return mlstPanes[index]; }
        }

        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, null);
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            CustomTaskPane lobjPane = new HostTaskPane(control, title, window);
            mlstPanes.Add(lobjPane);
            return lobjPane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            if (!mlstPanes.Remove(customTaskPane))
            {
                return false;
            }
            customTaskPane.Dispose();
            return true;
        }

        public void RemoveAt(int index)
        {
            CustomTaskPane lobjPane = mlstPanes[index];
            mlstPanes.RemoveAt(index);
            lobjPane.Dispose();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            foreach (CustomTaskPane lobjPane in mlstPanes)
            {
                lobjPane.Dispose();
            }
            mlstPanes.Clear();
        }
    }

    /// <summary>The add-in's smart tags (the add-ins register none).</summary>
    public sealed class SmartTagCollection : IDisposable, ISupportInitialize
    {
        internal SmartTagCollection()
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Cached data of a document-level customization (none in an application add-in).</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }

        void FillCachedData(object hostItem);

        void StartCaching(object obj, string memberName);

        void StopCaching(object obj, string memberName);

        bool IsCached(object obj, string memberName);

        bool NeedsFill(object obj, string memberName);
    }

    /// <summary>Makes the VSTO objects of an add-in (Globals.Factory).</summary>
    public class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }

        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new SmartTagCollection();
        }
    }

    /// <summary>
    /// Base of an application add-in (ThisAddIn). The host calls Initialize, InitializeDataBindings and
    /// FinishInitialization when it loads the add-in (FinishInitialization raises Startup through OnStartup),
    /// CreateRibbonExtensibilityObject for the ribbon, and OnShutdown (raises Shutdown) when it unloads it.
    /// </summary>
    public abstract class AddInBase : ISupportInitialize
    {
        private readonly Factory mobjFactory;
        private readonly IServiceProvider mobjServiceProvider;
        private readonly Dictionary<string, object> mobjHostItems = new Dictionary<string, object>();

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            mobjFactory = factory;
            mobjServiceProvider = serviceProvider;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        /// <summary>Cached data of the host (none for an application add-in).</summary>
        public object DataHost
        {
            get { return null; }
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
            OnStartup();
        }

        protected virtual void OnStartup()
        {
            EventHandler lobjHandler = Startup;
            if (lobjHandler != null)
            {
                lobjHandler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnShutdown()
        {
            EventHandler lobjHandler = Shutdown;
            if (lobjHandler != null)
            {
                lobjHandler(this, EventArgs.Empty);
            }
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>
        /// The host object named by the cookie ("Application"): from the host's IHostItemProvider when the
        /// add-in was given a service provider, else one new instance of the type per add-in.
        /// </summary>
        protected T GetHostItem<T>(Type type, string cookie) where T : class
        {
            object lobjItem;
            if (!mobjHostItems.TryGetValue(cookie, out lobjItem))
            {
                IHostItemProvider lobjProvider = mobjServiceProvider == null ? null :
                    mobjServiceProvider.GetService(typeof(IHostItemProvider)) as IHostItemProvider;
                lobjItem = lobjProvider != null ? lobjProvider.GetHostObject(type, cookie) : Activator.CreateInstance(type);
                mobjHostItems[cookie] = lobjItem;
            }
            return (T)lobjItem;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

    }
}

namespace Microsoft.Office.Tools.Word
{
    /// <summary>The VSTO factory of a Word add-in (Globals.Factory).</summary>
    public class ApplicationFactory : Microsoft.Office.Tools.Factory
    {
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>The VSTO factory of an Excel add-in (Globals.Factory).</summary>
    public class ApplicationFactory : Microsoft.Office.Tools.Factory
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the add-in's entry class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
        }
    }

    /// <summary>Gives an add-in the host's objects by type and cookie.</summary>
    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }
}
