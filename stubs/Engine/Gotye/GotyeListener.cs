// Stand-in for the gotye chat SDK (not the real SDK): its listener interfaces. GotyeAPI.AddListener
// takes any GotyeListener; a LoginListener gets onLogin. The room and message callbacks go to the
// listeners that are GotyeMonoBehaviours.
namespace gotye
{
    public interface GotyeListener
    {
    }

    public interface LoginListener : GotyeListener
    {
        void onLogin(GotyeStatusCode code, GotyeUser user);
    }

    public interface UserListener : GotyeListener
    {
    }
}
