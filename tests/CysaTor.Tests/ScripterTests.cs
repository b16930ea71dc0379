/*
 * Runs a script file with Scripter and drives a Debugger attached to it. xunit makes a new
 * instance for each test, so each test gets its own temporary script file. Dispose stops the
 * scripter and deletes that file. The first test calls the script's functions and reads its
 * globals through the dynamic Script. The second test starts Scripter with a debug port, then
 * attaches, sets a breakpoint, evaluates, steps, resumes, detaches and attaches again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Xunit;

namespace CysaTor.Tests
{
    public class ScripterTests : IDisposable
    {
        const string Script =
            "var total = 0;\n" +                       // 1
            "function OnUpdate(timeSinceLastUpdate) {\n" + // 2
            "    var step = 2;\n" +                     // 3
            "    total += step;\n" +                    // 4
            "    return total;\n" +                     // 5
            "}\n" +                                     // 6
            "function OnRender(bounds, drawingContext) {\n" +
            "    drawingContext.Draw(Math.round(bounds.Width));\n" +
            "}\n";

        readonly string fileName = Path.Combine(Path.GetTempPath(), "cysator-" + Guid.NewGuid().ToString("N") + ".js");
        readonly Scripter scripter = new Scripter();

        public ScripterTests()
        {
            File.WriteAllText(fileName, Script);
        }

        public void Dispose()
        {
            scripter.Stop();
            File.Delete(fileName);
        }

        /// <summary>
        /// Passed as OnRender's drawingContext; the script rounds the width before calling Draw, so
        /// 99.6 arrives as 100.
        /// </summary>
        public class Canvas
        {
            public int Drawn;

            public void Draw(int width)
            {
                Drawn = width;
            }
        }

        public class Bounds
        {
            public double Width { get; set; }
        }

        [Fact]
        public void RunsTheScriptAndCallsItsFunctions()
        {
            Assert.False(scripter.IsStarted);
            scripter.Start(fileName, new[] { typeof(Bounds) });
            Assert.True(scripter.IsStarted);

            // Each OnUpdate adds step (2) to the global total, so two calls from 0 leave 4.
            scripter.Script.OnUpdate(TimeSpan.FromMilliseconds(16));
            scripter.Script.OnUpdate(TimeSpan.FromMilliseconds(16));
            Assert.Equal(4, scripter.Script.total);

            var canvas = new Canvas();
            scripter.Script.OnRender(new Bounds { Width = 99.6 }, canvas);
            Assert.Equal(100, canvas.Drawn);

            scripter.Stop();
            Assert.False(scripter.IsStarted);
        }

        // Mono's Dispatcher does not implement BeginInvoke(Delegate, params object[]), through
        // which the Debugger calls its site, so the site is never called here; the test follows
        // the Debugger's own state instead.
        class Site : Debugger.ISite
        {
            public void OnStopped(ExecutionPosition executionPosition)
            {
            }

            public void OnResumed()
            {
            }
        }

        /// <summary>
        /// Polls up to 200 times, 100 ms apart (about 20 seconds), then asserts once more, so a
        /// condition that never turns true fails the test.
        /// </summary>
        static async Task WaitUntil(Func<Task<bool>> condition)
        {
            for (int i = 0; i < 200 && !await condition(); i++)
                await Task.Delay(100);
            Assert.True(await condition());
        }

        /// <summary>
        /// Port 0 lets the system choose a free port. The listener is stopped again so the scripter
        /// can bind that port.
        /// </summary>
        static int FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The thread creates its own Dispatcher and runs its loop. The event holds the caller back
        /// until the dispatcher variable has been set. As a background thread, it does not keep the
        /// process alive.
        /// </summary>
        static Dispatcher StartDispatcher()
        {
            Dispatcher dispatcher = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true, Name = "dispatcher" };
            thread.Start();
            ready.Wait();
            return dispatcher;
        }

        [Fact]
        public async Task DebuggerStopsEvaluatesStepsAndResumes()
        {
            int port = FreeLoopbackPort();
            scripter.Start(fileName, new Type[0], port);
            var debugger = new Debugger(Path.GetFileName(fileName), new Site(), StartDispatcher(), false);
            // True when the expression evaluates to "2" in the stopped frame.
            Func<string, Task<bool>> evaluatesTo = async expression => (await debugger.EvaluateExpression(expression)).Value == "2";

            await debugger.Attach(port, false);
            Assert.True(debugger.IsScriptParsed);
            await debugger.AddBreakpoint(new Breakpoint(fileName, 4));

            // The call that stops runs on a thread of its own.
            var call = Task.Run(() => (int)scripter.Script.OnUpdate(TimeSpan.Zero));
            await WaitUntil(() => Task.FromResult(debugger.IsStopped));
            Assert.True(await evaluatesTo("step"));
            Assert.Equal("0", (await debugger.EvaluateExpression("total")).Value);
            var bad = await debugger.EvaluateExpression("missing.name");
            Assert.Contains("ReferenceError", bad.Value);

            await debugger.StepOver();
            await WaitUntil(() => evaluatesTo("total"));
            Assert.False(call.IsCompleted);

            // Resuming lets the call finish with 2. Once the script is no longer stopped,
            // evaluation yields an error message instead of a value.
            await debugger.Resume();
            Assert.Equal(2, await call);
            Assert.False(debugger.IsStopped);
            Assert.NotNull((await debugger.EvaluateExpression("step")).ErrorMessage);

            // After Detach the breakpoint is still listed but no longer stops the script, so the
            // call runs straight through and total goes 2 to 4.
            await debugger.Detach();
            Assert.Equal(new[] { new Breakpoint(fileName, 4) }, debugger.Breakpoints);
            Assert.Equal(4, (int)scripter.Script.OnUpdate(TimeSpan.Zero));

            // Attaching again makes the kept breakpoint stop the next call; resuming it brings
            // total to 6.
            await debugger.Attach(port, false);
            call = Task.Run(() => (int)scripter.Script.OnUpdate(TimeSpan.Zero));
            await WaitUntil(() => Task.FromResult(debugger.IsStopped));
            await debugger.Resume();
            Assert.Equal(6, await call);
            await debugger.Detach(true);
        }
    }
}
