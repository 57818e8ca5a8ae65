// Stand-in for the gotye chat SDK (not the real SDK): its status codes. Callers compare them by
// name only; the last three are the answers this stand-in gives when it refuses a call.
namespace gotye
{
    public enum GotyeStatusCode
    {
        CodeOK,
        CodeWaitingCallback,
        CodeSystemBusy,
        CodeReloginOK,
        CodeLoginFailed,
        CodeNotLoginYet,
        CodeRoomNotExist
    }
}
