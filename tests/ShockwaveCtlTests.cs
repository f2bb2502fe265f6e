namespace SWDIRLib.Tests
{
    using System.Collections.Generic;
    using Xunit;

    public class ShockwaveCtlTests
    {
        private readonly ShockwaveStandIn m_standIn = new ShockwaveStandIn(320, 240);
        private readonly ShockwaveCtlClass m_ctl;

        public ShockwaveCtlTests()
        {
            this.m_ctl = ComHost.Activate<ShockwaveCtlClass>(this.m_standIn);
        }

        [Fact]
        public void Playback()
        {
            this.m_ctl.GotoMovie("intro.dcr");
            this.m_ctl.Play();
            this.m_ctl.GotoFrame(7);
            Assert.Equal("intro.dcr", this.m_standIn.MovieUrl);
            Assert.True(this.m_standIn.Playing);
            Assert.Equal(7, this.m_ctl.GetCurrentFrame());
            this.m_ctl.Stop();
            // Rewind sets the frame back to 1 whatever frame was set before, here 7, and Stop
            // clears Playing.
            this.m_ctl.Rewind();
            Assert.False(this.m_standIn.Playing);
            Assert.Equal(1, this.m_ctl.GetCurrentFrame());
        }

        [Fact]
        public void EvalScriptReturnsTheResult()
        {
            this.m_ctl.GotoFrame(9);
            Assert.Equal("9", this.m_ctl.EvalScript("the frame"));
        }

        [Fact]
        public void Stage()
        {
            int width, height;
            this.m_ctl.StageSize(out width, out height);
            Assert.Equal(new[] { 320, 240 }, new[] { width, height });
            this.m_ctl.CopyStage(5, 1, 2, 3, 4);
            Assert.Equal(new[] { 5, 1, 2, 3, 4 }, this.m_standIn.CopiedStage);
        }

        [Fact]
        public void Version()
        {
            Assert.NotEqual("", this.m_ctl.ShockwaveVersion(""));
            Assert.Equal("", this.m_ctl.ShockwaveVersion("missing"));
        }

        [Fact]
        public void EventsReachSubscribersUntilRemoved()
        {
            List<string> seen = new List<string>();
            _ShockwaveEvents_Event events = ComHost.Events<_ShockwaveEvents_Event>(this.m_ctl);
            _ShockwaveEvents_ProgressEventHandler progress = p => seen.Add("Progress " + p);
            _ShockwaveEvents_ReadyStateChangeEventHandler ready = s => seen.Add("ReadyStateChange " + s);
            _ShockwaveEvents_ExternalEventEventHandler external = e => seen.Add("ExternalEvent " + e);
            events.Progress += progress;
            events.ReadyStateChange += ready;
            events.ExternalEvent += external;
            this.m_ctl.GotoMovie("intro.dcr");
            // The text between externalEvent(" and ") becomes the event argument. This script is
            // 19 characters long, so Substring(15, 19 - 17) gives "hi".
            this.m_ctl.EvalScript("externalEvent(\"hi\")");
            Assert.Equal(new[] { "Progress 100", "ReadyStateChange 4", "ExternalEvent hi" }, seen);

            // Removing the Progress and ExternalEvent handlers leaves only ReadyStateChange, so
            // the second load and script report just that one event.
            events.Progress -= progress;
            events.ExternalEvent -= external;
            seen.Clear();
            this.m_ctl.GotoMovie("intro.dcr");
            this.m_ctl.EvalScript("externalEvent(\"hi\")");
            Assert.Equal(new[] { "ReadyStateChange 4" }, seen);
        }

        [Fact]
        public void AnEventNobodyHandlesIsDropped()
        {
            int progress = 0;
            // GotoMovie also raises ReadyStateChange, which nothing handles here. The test passes
            // only if that event is dropped without an exception and Progress still arrives as
            // 100.
            ComHost.Events<_ShockwaveEvents_Event>(this.m_ctl).Progress += p => progress = p;
            this.m_ctl.GotoMovie("intro.dcr");
            Assert.Equal(100, progress);
        }

        [Fact]
        public void Installer()
        {
            SwInstallerStandIn standIn = new SwInstallerStandIn();
            SwInstallerCtlClass installer = ComHost.Activate<SwInstallerCtlClass>(standIn);
            installer.SetInstallerMessage("Installing");
            installer.SetInstallerProgress(42);
            Assert.Equal("Installing", standIn.Message);
            Assert.Equal(42, standIn.Progress);
        }
    }
}
