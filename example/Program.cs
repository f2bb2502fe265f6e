using System;
using SWDIRLib;

class Program
{
    static void Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : "intro.dcr";
        ShockwaveCtlClass ctl = ComHost.Activate<ShockwaveCtlClass>(new ShockwaveStandIn(320, 240));
        _ShockwaveEvents_Event events = ComHost.Events<_ShockwaveEvents_Event>(ctl);
        // The handlers are kept in locals so that the same delegate instances can be detached
        // again below.
        _ShockwaveEvents_ProgressEventHandler progress = p => Console.WriteLine("Progress " + p);
        _ShockwaveEvents_ReadyStateChangeEventHandler ready = s => Console.WriteLine("ReadyStateChange " + s);
        _ShockwaveEvents_ExternalEventEventHandler external = e => Console.WriteLine("ExternalEvent " + e);
        events.Progress += progress;
        events.ReadyStateChange += ready;
        events.ExternalEvent += external;

        ctl.GotoMovie(url);
        ctl.Play();
        ctl.GotoFrame(12);
        Console.WriteLine("movie " + url + ", frame " + ctl.GetCurrentFrame());
        // This prints 12, the frame set just above. The next call prints ExternalEvent hello
        // through the external handler.
        Console.WriteLine("the frame = " + ctl.EvalScript("the frame"));
        ctl.EvalScript("externalEvent(\"hello\")");
        ctl.StageSize(out int width, out int height);
        Console.WriteLine("stage " + width + " x " + height);
        Console.WriteLine("version " + ctl.ShockwaveVersion(""));
        ctl.CopyStage(0, 0, 0, width, height);
        ctl.Stop();
        ctl.Rewind();

        events.Progress -= progress;
        events.ReadyStateChange -= ready;
        events.ExternalEvent -= external;

        SwInstallerStandIn standIn = new SwInstallerStandIn();
        SwInstallerCtlClass installer = ComHost.Activate<SwInstallerCtlClass>(standIn);
        installer.SetInstallerMessage("Installing");
        installer.SetInstallerProgress(42);
        Console.WriteLine("installer: " + standIn.Message + " " + standIn.Progress + "%");
    }
}
