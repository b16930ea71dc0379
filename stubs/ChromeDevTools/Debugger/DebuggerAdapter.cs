// Stand-in for BaristaLabs.ChromeDevTools.Runtime (not served by any registry here): the protocol's
// Debugger domain, with the commands and events that CysaTor's Debugger uses.
using System;
using System.Threading.Tasks;

namespace BaristaLabs.ChromeDevTools.Runtime.Debugger
{
    public class DebuggerAdapter
    {
        readonly ChromeSession session;

        public DebuggerAdapter(ChromeSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// In the protocol Debugger.enable answers with a debuggerId; this stub sends no
        /// parameters, and its plain Task drops that answer.
        /// </summary>
        public Task Enable()
        {
            return session.SendCommand<object>("Debugger.enable", null);
        }

        public Task Disable()
        {
            return session.SendCommand<object>("Debugger.disable", null);
        }

        public Task Pause()
        {
            return session.SendCommand<object>("Debugger.pause", null);
        }

        public Task Resume()
        {
            return session.SendCommand<object>("Debugger.resume", null);
        }

        public Task StepInto()
        {
            return session.SendCommand<object>("Debugger.stepInto", null);
        }

        public Task StepOver()
        {
            return session.SendCommand<object>("Debugger.stepOver", null);
        }

        public Task<SetBreakpointCommandResponse> SetBreakpoint(SetBreakpointCommand command)
        {
            return session.SendCommand<SetBreakpointCommandResponse>("Debugger.setBreakpoint", command);
        }

        public Task RemoveBreakpoint(RemoveBreakpointCommand command)
        {
            return session.SendCommand<object>("Debugger.removeBreakpoint", command);
        }

        public Task<EvaluateOnCallFrameCommandResponse> EvaluateOnCallFrame(EvaluateOnCallFrameCommand command)
        {
            return session.SendCommand<EvaluateOnCallFrameCommandResponse>("Debugger.evaluateOnCallFrame", command);
        }

        public void SubscribeToPausedEvent(Action<PausedEvent> handler)
        {
            session.Subscribe("Debugger.paused", handler);
        }

        public void SubscribeToResumedEvent(Action<ResumedEvent> handler)
        {
            session.Subscribe("Debugger.resumed", handler);
        }

        public void SubscribeToScriptParsedEvent(Action<ScriptParsedEvent> handler)
        {
            session.Subscribe("Debugger.scriptParsed", handler);
        }
    }
}
