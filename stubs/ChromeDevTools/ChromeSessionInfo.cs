// Stand-in for BaristaLabs.ChromeDevTools.Runtime (not served by any registry here): one entry of a
// debug target's /json list.
namespace BaristaLabs.ChromeDevTools.Runtime
{
    public class ChromeSessionInfo
    {
        public string WebSocketDebuggerUrl { get; set; }
    }
}
