// Stand-in for BaristaLabs.ChromeDevTools.Runtime (not served by any registry here): the Debugger
// domain's commands, answers and events, with the fields that CysaTor's Debugger reads and sets.
using BaristaLabs.ChromeDevTools.Runtime.Runtime;

namespace BaristaLabs.ChromeDevTools.Runtime.Debugger
{
    public class Location
    {
        public string ScriptId { get; set; }

        public long LineNumber { get; set; }
    }

    public class CallFrame
    {
        public string CallFrameId { get; set; }

        public Location Location { get; set; }
    }

    public class SetBreakpointCommand
    {
        public Location Location { get; set; }
    }

    /// <summary>
    /// The protocol answers setBreakpoint with actualLocation too, where the breakpoint really
    /// landed; this stub keeps only BreakpointId.
    /// </summary>
    public class SetBreakpointCommandResponse
    {
        public string BreakpointId { get; set; }
    }

    public class RemoveBreakpointCommand
    {
        public string BreakpointId { get; set; }
    }

    public class EvaluateOnCallFrameCommand
    {
        public string CallFrameId { get; set; }

        public string Expression { get; set; }
    }

    public class EvaluateOnCallFrameCommandResponse
    {
        public RemoteObject Result { get; set; }
    }

    public class PausedEvent
    {
        public CallFrame[] CallFrames { get; set; }
    }

    public class ResumedEvent
    {
    }

    public class ScriptParsedEvent
    {
        public string ScriptId { get; set; }

        public string Url { get; set; }
    }
}
