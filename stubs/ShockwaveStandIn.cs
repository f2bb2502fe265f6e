// Stand-in for the SWDIRLib ActiveX control, a Windows COM server that renders movies and that these
// machines lack. It keeps the control's state in memory, renders nothing, and raises its events on
// advised sinks. ComHost does the COM runtime's part that Mono on Linux lacks.
namespace SWDIRLib
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ShockwaveStandIn : IShockwaveCtl, IConnectionPointContainer, IConnectionPoint
    {
        private readonly int m_width;
        private readonly int m_height;
        private readonly Dictionary<int, _ShockwaveEvents> m_sinks = new Dictionary<int, _ShockwaveEvents>();
        private int m_nextCookie;
        private int m_frame;

        public ShockwaveStandIn(int width, int height)
        {
            this.m_width = width;
            this.m_height = height;
        }

        public string MovieUrl { get; private set; }
        public bool Playing { get; private set; }
        public int[] CopiedStage { get; private set; }

        public void Play() { this.Playing = true; }
        public void Stop() { this.Playing = false; }
        public void Rewind() { this.m_frame = 1; }
        public int GetCurrentFrame() { return this.m_frame; }
        public void GotoFrame(int FrameNumber) { this.m_frame = FrameNumber; }

        public void GotoMovie(string MovieUrl)
        {
            this.MovieUrl = MovieUrl;
            this.m_frame = 1;
            this.Raise(sink => sink.Progress(100));
            this.Raise(sink => sink.ReadyStateChange(4));
        }

        public string EvalScript(string LingoScript)
        {
            // This stub handles only the trimmed script the frame and the externalEvent("...")
            // form. Every other script does nothing and returns an empty string, whereas the real
            // control evaluates any Lingo.
            string script = LingoScript.Trim();
            if (script == "the frame")
            {
                return this.m_frame.ToString();
            }
            if (script.StartsWith("externalEvent(\"") && script.EndsWith("\")"))
            {
                string text = script.Substring(15, script.Length - 17);
                this.Raise(sink => sink.ExternalEvent(text));
            }
            return "";
        }

        public void StageSize(out int pWidth, out int pHeight)
        {
            pWidth = this.m_width;
            pHeight = this.m_height;
        }

        public void CopyStage(int hdc, int x, int y, int w, int h) { this.CopiedStage = new[] { hdc, x, y, w, h }; }

        public string ShockwaveVersion(string Component) { return Component == "" ? "0.1 stand-in" : ""; }

        private void Raise(Action<_ShockwaveEvents> raise)
        {
            foreach (_ShockwaveEvents sink in new List<_ShockwaveEvents>(this.m_sinks.Values))
            {
                raise(sink);
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_ShockwaveEvents).GUID)
            {
                throw new COMException("no such connection point", unchecked((int) 0x80040200));
            }
            ppCP = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++this.m_nextCookie;
            this.m_sinks.Add(pdwCookie, (_ShockwaveEvents) pUnkSink);
        }

        /// <summary>
        /// A cookie that names no connection is silently ignored here, while a COM connection point
        /// reports an error for it.
        /// </summary>
        public void Unadvise(int dwCookie) { this.m_sinks.Remove(dwCookie); }

        /// <summary>
        /// These four methods throw NotImplementedException, whereas a COM connection point and its
        /// container implement them.
        /// </summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class SwInstallerStandIn : ISwInstallerCtl
    {
        public string Message { get; private set; }
        public int Progress { get; private set; }

        public void SetInstallerMessage(string message) { this.Message = message; }
        public void SetInstallerProgress(int percentComplete) { this.Progress = percentComplete; }
    }

    /// <summary>
    /// Does the COM runtime's part that Mono on Linux lacks. On Windows, new ShockwaveCtlClass()
    /// stands for Activate and ctl.Progress += ... for Events.
    /// </summary>
    public static class ComHost
    {
        public static T Activate<T>(object control)
        {
            return (T) Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(control), typeof(T));
        }

        public static T Events<T>(object wrapper)
        {
            ComEventInterfaceAttribute events = (ComEventInterfaceAttribute) Attribute.GetCustomAttribute(typeof(T), typeof(ComEventInterfaceAttribute));
            return (T) Activator.CreateInstance(events.EventProvider, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new[] { wrapper }, null);
        }
    }
}
