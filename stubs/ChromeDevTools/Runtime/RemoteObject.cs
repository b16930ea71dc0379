// Stand-in for BaristaLabs.ChromeDevTools.Runtime (not served by any registry here): the Runtime
// domain's mirror of a value, with the fields that CysaTor's Debugger reads.
namespace BaristaLabs.ChromeDevTools.Runtime.Runtime
{
    public class RemoteObject
    {
        public string ClassName { get; set; }

        public object Value { get; set; }

        public string Description { get; set; }
    }
}
