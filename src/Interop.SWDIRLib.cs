/*
 * Declares managed views of a COM playback control and a COM installer control, plus the plumbing
 * that turns the playback control's outgoing dispatch calls into .NET events. Callers create the
 * control through the ShockwaveCtl interface, whose CoClass mapping instantiates
 * ShockwaveCtlClass, and call its methods, which the runtime forwards to the COM object. A += on
 * one of its events is routed through _ShockwaveEvents_Event to an event provider. The provider
 * wraps the delegate in a sink helper and advises that helper on the control's connection point.
 * The control then calls the helper through IDispatch, and the helper invokes the delegate; a -=
 * looks the helper up and unadvises it.
 */
namespace SWDIRLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;

    /// <summary>
    /// The control calls this interface by DispId, not by name, so these IDs must match what the
    /// control fires; -609 is the standard OLE dispatch ID for ready-state changes.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), Guid("166B1BC9-3F9C-11CF-8075-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ShockwaveEvents
    {
        [DispId(1), PreserveSig, MethodImpl(MethodImplOptions.InternalCall)]
        void ExternalEvent([In, MarshalAs(UnmanagedType.BStr)] string bstrEvent);
        [DispId(2), PreserveSig, MethodImpl(MethodImplOptions.InternalCall)]
        void Progress([In] int percentComplete);
        [DispId(-609), PreserveSig, MethodImpl(MethodImplOptions.InternalCall)]
        void ReadyStateChange([In] int newState);
    }

    /// <summary>
    /// ComEventInterface ties these three events to _ShockwaveEvents_EventProvider, so add and
    /// remove on the control object run the provider's accessors.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_ShockwaveEvents), typeof(_ShockwaveEvents_EventProvider))]
    public interface _ShockwaveEvents_Event
    {
        event _ShockwaveEvents_ExternalEventEventHandler ExternalEvent;
        event _ShockwaveEvents_ProgressEventHandler Progress;
        event _ShockwaveEvents_ReadyStateChangeEventHandler ReadyStateChange;
    }

    /// <summary>
    /// The runtime creates this for the first += on a ShockwaveCtlClass; each handler gets its own
    /// sink, advised on the control's _ShockwaveEvents connection point.
    /// </summary>
    internal sealed class _ShockwaveEvents_EventProvider : _ShockwaveEvents_Event
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Holds one helper per subscribed delegate, in subscription order, and Unadvise searches
        /// it from first to last.
        /// </summary>
        private ArrayList m_aEventSinkHelpers = new ArrayList();

        /// <summary>
        /// The cast is a QueryInterface on the control object and throws InvalidCastException if
        /// the object exposes no connection points.
        /// </summary>
        public _ShockwaveEvents_EventProvider(object pointContainer)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) pointContainer;
        }

        private void Advise(_ShockwaveEvents_SinkHelper helper)
        {
            // The connection point is looked up only once, by the GUID of _ShockwaveEvents, and is
            // reused for every later subscription.
            if (this.m_ConnectionPoint == null)
            {
                Guid riid = typeof(_ShockwaveEvents).GUID;
                this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out this.m_ConnectionPoint);
            }
            // Advise throws on a failing HRESULT, so a helper enters the list only after the
            // control has accepted it; the returned cookie stays on the helper for Unadvise.
            this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            this.m_aEventSinkHelpers.Add(helper);
        }

        /// <summary>
        /// A delegate equals only one of its own type, so the one handler matches its own helper.
        /// </summary>
        private void Unadvise(Delegate value)
        {
            foreach (_ShockwaveEvents_SinkHelper helper in this.m_aEventSinkHelpers)
            {
                // Only the first match is detached: after Progress += h twice there are two
                // helpers, and one Progress -= h unadvises just one of them. A delegate that was
                // never added matches nothing, and the call does nothing.
                if (value.Equals(helper.m_ExternalEventDelegate) || value.Equals(helper.m_ProgressDelegate) || value.Equals(helper.m_ReadyStateChangeDelegate))
                {
                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    this.m_aEventSinkHelpers.Remove(helper);
                    // Returning at once is required, because continuing the foreach after Remove
                    // would make the ArrayList enumerator throw InvalidOperationException.
                    return;
                }
            }
        }

        public event _ShockwaveEvents_ExternalEventEventHandler ExternalEvent
        {
            // Each += builds a fresh helper with only this delegate set, so every handler gets its
            // own connection and cookie.
            add { this.Advise(new _ShockwaveEvents_SinkHelper { m_ExternalEventDelegate = value }); }
            remove { this.Unadvise(value); }
        }

        public event _ShockwaveEvents_ProgressEventHandler Progress
        {
            add { this.Advise(new _ShockwaveEvents_SinkHelper { m_ProgressDelegate = value }); }
            remove { this.Unadvise(value); }
        }

        public event _ShockwaveEvents_ReadyStateChangeEventHandler ReadyStateChange
        {
            add { this.Advise(new _ShockwaveEvents_SinkHelper { m_ReadyStateChangeDelegate = value }); }
            remove { this.Unadvise(value); }
        }
    }

    /// <summary>
    /// With ClassInterfaceType.None, COM sees only _ShockwaveEvents on this object when the control
    /// calls back through IDispatch.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ShockwaveEvents_SinkHelper : _ShockwaveEvents
    {
        public _ShockwaveEvents_ReadyStateChangeEventHandler m_ReadyStateChangeDelegate;
        public _ShockwaveEvents_ProgressEventHandler m_ProgressDelegate;
        public _ShockwaveEvents_ExternalEventEventHandler m_ExternalEventDelegate;
        /// <summary>
        /// Stays zero until Advise stores the cookie issued by the connection point.
        /// </summary>
        public int m_dwCookie;
        public void ReadyStateChange(int newState)
        {
            // Any helper has two of its three delegates null, so callbacks for the other events
            // return without doing anything.
            if (this.m_ReadyStateChangeDelegate != null)
            {
                this.m_ReadyStateChangeDelegate(newState);
            }
        }
        public void Progress(int percentComplete)
        {
            if (this.m_ProgressDelegate != null)
            {
                this.m_ProgressDelegate(percentComplete);
            }
        }
        public void ExternalEvent(string bstrEvent)
        {
            if (this.m_ExternalEventDelegate != null)
            {
                this.m_ExternalEventDelegate(bstrEvent);
            }
        }
        internal _ShockwaveEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReadyStateChangeDelegate = null;
            this.m_ProgressDelegate = null;
            this.m_ExternalEventDelegate = null;
        }
    }

    /// <summary>
    /// Declaration order fixes the vtable slots after IDispatch for early-bound calls, so members
    /// must not be reordered or removed; the DispIds serve late-bound calls.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("166B1BC8-3F9C-11CF-8075-444553540000")]
    public interface IShockwaveCtl
    {
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        void Play();
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();
        [DispId(30), MethodImpl(MethodImplOptions.InternalCall)]
        void Rewind();
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall)]
        int GetCurrentFrame();
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall)]
        void GotoFrame([In] int FrameNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
        void GotoMovie([In, MarshalAs(UnmanagedType.BStr)] string MovieUrl);
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string EvalScript([In, MarshalAs(UnmanagedType.BStr)] string LingoScript);
        /// <summary>
        /// Both stage dimensions come back from a single call through out parameters.
        /// </summary>
        [DispId(0x27), MethodImpl(MethodImplOptions.InternalCall)]
        void StageSize(out int pWidth, out int pHeight);
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall)]
        void CopyStage([In] int hdc, [In] int x, [In] int y, [In] int w, [In] int h);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ShockwaveVersion([In, MarshalAs(UnmanagedType.BStr)] string Component);
    }

    /// <summary>
    /// This interface shares IShockwaveCtl's GUID and names ShockwaveCtlClass as its coclass, so
    /// new ShockwaveCtl() creates the COM object and exposes both its methods and its events.
    /// </summary>
    [ComImport, CoClass(typeof(ShockwaveCtlClass)), Guid("166B1BC8-3F9C-11CF-8075-444553540000")]
    public interface ShockwaveCtl : IShockwaveCtl, _ShockwaveEvents_Event
    {
    }

    /// <summary>
    /// This GUID is the class ID used to create the control. The extern members have no managed
    /// body, and the runtime dispatches them to the COM object.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces(typeof(_ShockwaveEvents)), ClassInterface(ClassInterfaceType.None), Guid("233C1507-6A77-46A4-9443-F871F945D258")]
    public class ShockwaveCtlClass : IShockwaveCtl, ShockwaveCtl, _ShockwaveEvents_Event
    {
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Play();
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        [DispId(30), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Rewind();
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetCurrentFrame();
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GotoFrame([In] int FrameNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
        public virtual extern void GotoMovie([In, MarshalAs(UnmanagedType.BStr)] string MovieUrl);
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string EvalScript([In, MarshalAs(UnmanagedType.BStr)] string LingoScript);
        [DispId(0x27), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void StageSize(out int pWidth, out int pHeight);
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyStage([In] int hdc, [In] int x, [In] int y, [In] int w, [In] int h);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ShockwaveVersion([In, MarshalAs(UnmanagedType.BStr)] string Component);
        /// <summary>
        /// Adding or removing these handlers reaches the event provider through the
        /// _ShockwaveEvents_Event mapping.
        /// </summary>
        public virtual extern event _ShockwaveEvents_ExternalEventEventHandler ExternalEvent;
        public virtual extern event _ShockwaveEvents_ProgressEventHandler Progress;
        public virtual extern event _ShockwaveEvents_ReadyStateChangeEventHandler ReadyStateChange;
    }

    /// <summary>
    /// The same dual/dispatchable flags as IShockwaveCtl.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("644F7CB5-EE49-44FC-8587-FAA5EC7A2A3E")]
    public interface ISwInstallerCtl
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void SetInstallerMessage([MarshalAs(UnmanagedType.BStr)] string message);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void SetInstallerProgress(int percentComplete);
    }

    /// <summary>
    /// Through this CoClass mapping, new SwInstallerCtl() creates an SwInstallerCtlClass.
    /// </summary>
    [ComImport, CoClass(typeof(SwInstallerCtlClass)), Guid("644F7CB5-EE49-44FC-8587-FAA5EC7A2A3E")]
    public interface SwInstallerCtl : ISwInstallerCtl
    {
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("4DB2E429-B905-479A-9EFF-F7CBD9FD52DE"), ClassInterface(ClassInterfaceType.None)]
    public class SwInstallerCtlClass : ISwInstallerCtl, SwInstallerCtl
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetInstallerMessage([MarshalAs(UnmanagedType.BStr)] string message);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetInstallerProgress(int percentComplete);
    }

    /// <summary>
    /// The three delegate signatures mirror the _ShockwaveEvents methods one to one, including the
    /// BStr string marshaling. ComVisible(false) keeps them out of any exported type library.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ShockwaveEvents_ExternalEventEventHandler([In, MarshalAs(UnmanagedType.BStr)] string bstrEvent);

    [ComVisible(false)]
    public delegate void _ShockwaveEvents_ProgressEventHandler([In] int percentComplete);

    [ComVisible(false)]
    public delegate void _ShockwaveEvents_ReadyStateChangeEventHandler([In] int newState);
}
