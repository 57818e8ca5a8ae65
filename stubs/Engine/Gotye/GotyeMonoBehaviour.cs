// Stand-in for the gotye chat SDK's GotyeMonoBehaviour (not the real SDK): a script base class
// holding the api and receiving the room and message callbacks of GotyeAPI while it is a listener.
using System.Collections.Generic;
using gotye;
using UnityEngine;

public class GotyeMonoBehaviour : MonoBehaviour, GotyeListener
{
    public GotyeAPI api;

    public void Start()
    {
        api = GotyeAPI.GetInstance();
    }

    public void OnDestroy()
    {
        if (api != null) api.RemoveListener(this);
    }

    public virtual void onGetRoomList(GotyeStatusCode code, List<GotyeRoom> rooms)
    {
    }

    public virtual void onReceiveMessage(GotyeMessage message)
    {
    }

    public virtual void onSendMessage(GotyeStatusCode code, GotyeMessage message)
    {
    }
}
