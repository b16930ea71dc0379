/*
 * Drives a Chrome DevTools debugging session for one script file. Attach finds the first session
 * listed at localhost:port/json, opens a ChromeSession and subscribes to the paused, resumed and
 * scriptParsed events. Breakpoints added while detached wait in a queue, are sent with
 * SetBreakpoint once attached, and go back to the queue on Detach. The scriptParsed handler
 * records the script id that breakpoints need, and the pause and resume handlers update state and
 * notify the site on the dispatcher thread. In pause-on-start mode without pauseOnStart, the first
 * pause is used to set the breakpoints and is then resumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BaristaLabs.ChromeDevTools.Runtime;
using BaristaLabs.ChromeDevTools.Runtime.Debugger;
using Newtonsoft.Json;

namespace CysaTor
{
    internal class Debugger
    {
        ChromeSession session;

        /// <summary>
        /// Volatile because the DevTools event handlers write these flags while callers may read
        /// them from another thread.
        /// </summary>
        volatile bool isAttached;
        volatile bool isStopped;
        /// <summary>
        /// scriptId stays null until a scriptParsed event for scriptFileName arrives;
        /// topCallFrameId is set on each pause and cleared on resume.
        /// </summary>
        string scriptId, topCallFrameId;

        readonly string scriptFileName;
        readonly ISite site;
        readonly System.Windows.Threading.Dispatcher dispatcher;
        readonly bool pauseOnStartMode;

        /// <summary>
        /// Holds breakpoints while detached; RemoveAndSaveAllBreakpointsOnDetach throws unless it
        /// is empty when detaching.
        /// </summary>
        List<Breakpoint> breakpointsToSetOnAttach = new List<Breakpoint>();
        /// <summary>
        /// Maps each breakpoint set in the session to the id returned by SetBreakpoint, which
        /// RemoveBreakpoint needs.
        /// </summary>
        Dictionary<Breakpoint, string> setBreakpointIds = new Dictionary<Breakpoint, string>();
        // needed to automatically resume (even if the user has added any breakpoint!) on first 'pause'
        bool autoResumeAfterFirstStop;

        public Debugger(string scriptFileName, ISite site, System.Windows.Threading.Dispatcher dispatcher, bool pauseOnStartMode)
        {
            this.scriptFileName = scriptFileName;
            this.site = site ?? throw new ArgumentNullException("site");
            this.dispatcher = dispatcher ?? throw new ArgumentNullException("dispatcher");
            this.pauseOnStartMode = pauseOnStartMode;
        }

        public bool IsAttached { get => isAttached; private set => isAttached = value; }
        public bool IsStopped { get => isStopped; private set => isStopped = value; }
        public bool IsScriptParsed => scriptId != null;

        /// <summary>
        /// Returns whichever of the two collections is in use, so the result is consistent whether
        /// or not the debugger is attached.
        /// </summary>
        public IEnumerable<Breakpoint> Breakpoints => IsAttached ? (IEnumerable<Breakpoint>)setBreakpointIds.Keys : breakpointsToSetOnAttach;

        /// <summary>
        /// Evaluates against the top frame of the last pause. A HostObject result is evaluated
        /// again with ".ToString()" appended, so "x" becomes "x.ToString()". Any exception becomes
        /// a Fail result instead of propagating.
        /// </summary>
        public async Task<ExpressionEvaluationResult> EvaluateExpression(string expression)
        {
            try
            {
                var response = await session.Debugger.EvaluateOnCallFrame(new EvaluateOnCallFrameCommand { CallFrameId = topCallFrameId, Expression = expression });

                if (response.Result.ClassName == "HostObject")
                    return await EvaluateExpression(expression + ".ToString()");

                var value = response.Result.Value?.ToString();
                // Uses the primitive value first, then the description, then the literal "null".
                return ExpressionEvaluationResult.Ok(expression, value ?? response.Result.Description ?? "null");
            }
            catch (Exception ex)
            {
                return ExpressionEvaluationResult.Fail(expression, ex.ToString());
            }
        }

        public static async Task<ICollection<ChromeSessionInfo>> GetSessions(string chromeUrl)
        {
            using (var webClient = new HttpClient())
            {
                webClient.BaseAddress = new Uri(chromeUrl);
                var remoteSessions = await webClient.GetStringAsync("/json");
                return JsonConvert.DeserializeObject<ICollection<ChromeSessionInfo>>(remoteSessions);
            }
        }

        public async Task Attach(int port, bool pauseOnStart)
        {
            if (IsAttached)
                throw new Exception();

            // A session kept from an earlier Detach without disposal is reused, so the event
            // subscriptions are made only once per session.
            if (session == null)
            {
                var sessions = await GetSessions($"http://localhost:{port}/");
                session = new ChromeSession(sessions.First().WebSocketDebuggerUrl);
                var debugger = session.Debugger;
                debugger.SubscribeToPausedEvent(OnPaused);
                debugger.SubscribeToResumedEvent(OnResumed);
                debugger.SubscribeToScriptParsedEvent(OnScriptParsed);
            }

            // Example: with pauseOnStartMode true and pauseOnStart false, this is true; with
            // pauseOnStartMode false it is always false.
            autoResumeAfterFirstStop = !pauseOnStart;
            if (!pauseOnStartMode)
                autoResumeAfterFirstStop = false;

            await session.Debugger.Enable();

            // A fixed one-second wait after Enable, during which scriptParsed events can set
            // scriptId before breakpoints are set.
            await Task.Delay(1000);

            IsAttached = true;

            // When the first pause is swallowed, breakpoints are set from OnPaused instead, after
            // the first stop, when the script has been parsed and scriptId is known.
            if (!pauseOnStartMode || pauseOnStart)
            {
                await SetBreakpointsOnAttach();
            }
        }

        public async Task Detach(bool disposeSession = false)
        {
            if (!IsAttached)
                throw new Exception();

            // Runs while still attached, so RemoveBreakpoint talks to the session instead of
            // editing the queue.
            await RemoveAndSaveAllBreakpointsOnDetach();

            await session.Debugger.Disable();

            if (disposeSession)
            {
                session.Dispose();
                session = null;
                // A new session sends its own scriptParsed events, so the old script id is
                // dropped.
                scriptId = null;
            }
            IsAttached = false;
        }

        async Task SetBreakpointsOnAttach()
        {
            foreach (var bp in breakpointsToSetOnAttach)
                await AddBreakpoint(bp);

            // Cleared only after the loop, because AddBreakpoint writes to the map, not the queue,
            // while attached.
            breakpointsToSetOnAttach.Clear();
        }

        async Task RemoveAndSaveAllBreakpointsOnDetach()
        {
            if (breakpointsToSetOnAttach.Count > 0)
                throw new Exception();

            // Copies the keys because RemoveBreakpoint removes entries from the dictionary during
            // the loop.
            foreach (var bp in setBreakpointIds.Keys.ToArray())
            {
                breakpointsToSetOnAttach.Add(bp);
                await RemoveBreakpoint(bp);
            }
        }

        public async Task Resume()
        {
            await session.Debugger.Resume();
            IsStopped = false;
        }

        public async Task Break()
        {
            try
            {
                // An InvalidOperationException from Pause is swallowed, so a failed break request
                // is ignored.
                await session.Debugger.Pause();
            }
            catch(InvalidOperationException)
            {
            }
        }

        public async Task StepInto()
        {
            await session.Debugger.StepInto();
        }

        public async Task StepOver()
        {
            await session.Debugger.StepOver();
        }

        public async Task AddBreakpoint(Breakpoint breakpoint)
        {
            if(!IsAttached)
            {
                breakpointsToSetOnAttach.Add(breakpoint);
                return;
            }

            // Breakpoints can only be placed after the script has been parsed.
            if (scriptId == null)
                throw new Exception();

            var result = await session.Debugger.SetBreakpoint(new SetBreakpointCommand
            {
                Location = new Location { ScriptId = scriptId, LineNumber = breakpoint.LineNumber - 1 /* zero-based */},
            });
            // Dictionary.Add throws if the same breakpoint is already set.
            setBreakpointIds.Add(breakpoint, result.BreakpointId);
        }

        public async Task RemoveBreakpoint(Breakpoint breakpoint)
        {
            if(!IsAttached)
            {
                breakpointsToSetOnAttach.Remove(breakpoint);
                return;
            }

            // The indexer throws KeyNotFoundException for a breakpoint that was never set.
            await session.Debugger.RemoveBreakpoint(new RemoveBreakpointCommand { BreakpointId = setBreakpointIds[breakpoint]});
            setBreakpointIds.Remove(breakpoint);
        }

        private void OnScriptParsed(ScriptParsedEvent e)
        {
            // Only an exact URL match counts; other parsed scripts are ignored.
            if (e.Url == scriptFileName)
                scriptId = e.ScriptId;
        }

        private void OnResumed(ResumedEvent e)
        {
            topCallFrameId = null;
            IsStopped = false;
            ExecuteOnDispatcherThread(() => site.OnResumed());
        }

        void ExecuteOnDispatcherThread(Action action)
        {
            // BeginInvoke queues the action, so the event handler does not wait for the site.
            dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Async void, so exceptions here are not returned to the caller that raised the event.
        /// </summary>
        private async void OnPaused(PausedEvent e)
        {
            if (autoResumeAfterFirstStop)
            {
                if (!pauseOnStartMode)
                    throw new Exception();
                autoResumeAfterFirstStop = false;
                // The first pause can arrive while Attach still waits for scriptParsed events;
                // the debugger is attached from here, so the queued breakpoints are set, not
                // queued again.
                IsAttached = true;
                await SetBreakpointsOnAttach();
                await session.Debugger.Resume();
                return;
            }

            topCallFrameId = e.CallFrames.First().CallFrameId;
            var currentLine = (int)e.CallFrames.First().Location.LineNumber + 1;
            IsStopped = true;
            ExecuteOnDispatcherThread(() => site.OnStopped(new ExecutionPosition("", currentLine)));
        }

        /// <summary>
        /// Its callbacks are always invoked through the dispatcher, never on the event thread
        /// directly.
        /// </summary>
        public interface ISite
        {
            void OnStopped(ExecutionPosition executionPosition);
            void OnResumed();
        }
    }
}
