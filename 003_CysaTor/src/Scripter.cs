using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.ClearScript.V8;

namespace CysaTor
{
    /// <summary>
    /// Runs a JavaScript file in V8. The script's functions, such as OnUpdate and OnRender, are
    /// called through Script; the types it draws with are handed in by the caller.
    /// </summary>
    public class Scripter
    {
        V8ScriptEngine engine;

        public bool IsStarted => engine != null;

        /// <summary>
        /// The running script's global object.
        /// </summary>
        public dynamic Script => engine.Script;

        /// <summary>
        /// Runs the file with the host types under their names. With a debug port, V8 debugging
        /// listens on that loopback port. The document is named by the file's name, as the
        /// debugger knows it.
        /// </summary>
        public void Start(string fileName, IEnumerable<Type> hostTypes, int? debugPort = null)
        {
            if (IsStarted)
                throw new InvalidOperationException("The script is already started.");

            var flags = V8ScriptEngineFlags.None;
            if (debugPort != null)
                flags |= V8ScriptEngineFlags.EnableDebugging;

            string documentName = Path.GetFileName(fileName);
            var newEngine = new V8ScriptEngine(documentName, flags, debugPort ?? 0);
            try
            {
                foreach (var type in hostTypes)
                    newEngine.AddHostType(type.Name, type);
                newEngine.Execute(documentName, File.ReadAllText(fileName));
            }
            catch
            {
                newEngine.Dispose();
                throw;
            }
            engine = newEngine;
        }

        public void Stop()
        {
            engine?.Dispose();
            engine = null;
        }
    }
}
