// Stand-in for the gotye chat SDK's GotyeAPI (not the real SDK): a chat service inside the process.
// One user is logged in at a time ("<server>-<uid>"); the room list holds "sw-<server>"; rooms keep
// their messages for the life of the process; users are cached by name. Every listener callback is
// delivered on the main loop (EngineHost.Post); the other calls are made on the main loop too.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace gotye
{
    public class GotyeAPI
    {
        private static readonly GotyeAPI instance = new GotyeAPI();

        private readonly List<GotyeListener> listeners = new List<GotyeListener>();
        private readonly Dictionary<string, GotyeUser> users = new Dictionary<string, GotyeUser>();
        private readonly Dictionary<string, GotyeRoom> rooms = new Dictionary<string, GotyeRoom>();
        private readonly Dictionary<long, List<GotyeMessage>> messages = new Dictionary<long, List<GotyeMessage>>();
        private readonly HashSet<long> entered = new HashSet<long>();
        private string appKey;
        private GotyeUser loginUser;
        private int loginSeq; // a Logout drops the answer of a Login still waiting
        private long nextId = 1;

        public static GotyeAPI GetInstance()
        {
            return instance;
        }

        public void Init(string appKey, string packageName)
        {
            this.appKey = appKey;
        }

        // Refused while Init has not given an app key; otherwise answered by onLogin at the next tick.
        public GotyeStatusCode Login(string username, string password)
        {
            if (string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(username)) return GotyeStatusCode.CodeLoginFailed;
            int seq = ++loginSeq;
            GotyeUser user = getUserDetail(username, false);
            EngineHost.Post(() =>
            {
                if (seq != loginSeq) return;
                loginUser = user;
                Each<LoginListener>(l => l.onLogin(GotyeStatusCode.CodeOK, user));
            });
            return GotyeStatusCode.CodeWaitingCallback;
        }

        public void Logout()
        {
            loginSeq++;
            loginUser = null;
            entered.Clear();
        }

        public int IsOnLine()
        {
            return loginUser == null ? 0 : 1;
        }

        public GotyeUser GetLoginUser()
        {
            return loginUser;
        }

        public void AddListener(GotyeListener listener)
        {
            if (listener != null && !listeners.Contains(listener)) listeners.Add(listener);
        }

        public void RemoveListener(GotyeListener listener)
        {
            listeners.Remove(listener);
        }

        // Page 0 holds the world room of the login user's server.
        public void ReqRoomList(int pageIndex)
        {
            EngineHost.Post(() =>
            {
                List<GotyeRoom> list = new List<GotyeRoom>();
                GotyeStatusCode code = GotyeStatusCode.CodeNotLoginYet;
                if (loginUser != null)
                {
                    code = GotyeStatusCode.CodeOK;
                    string server = loginUser.Name.Split('-')[0];
                    if (pageIndex == 0) list.Add(GetRoom("sw-" + server));
                }
                Each<GotyeMonoBehaviour>(l => l.onGetRoomList(code, list));
            });
        }

        // Sessions and offline messages make no difference in a chat service inside the process.
        public void ActiveSession(GotyeChatTarget target)
        {
        }

        public void DeactiveSession(GotyeChatTarget target)
        {
        }

        public void BeginReceiveOfflineMessage()
        {
        }

        public bool IsInRoom(GotyeRoom room)
        {
            return room != null && entered.Contains(room.ID);
        }

        public GotyeStatusCode EnterRoom(GotyeRoom room)
        {
            if (loginUser == null) return GotyeStatusCode.CodeNotLoginYet;
            if (room == null || !rooms.ContainsKey(room.Name)) return GotyeStatusCode.CodeRoomNotExist;
            entered.Add(room.ID);
            return GotyeStatusCode.CodeOK;
        }

        // The target's messages so far, oldest first (null for no target).
        public List<GotyeMessage> GetMessageList(GotyeChatTarget target, bool more)
        {
            if (target == null) return null;
            List<GotyeMessage> list;
            return messages.TryGetValue(target.ID, out list) ? new List<GotyeMessage>(list) : new List<GotyeMessage>();
        }

        // Only the login user's own details can be changed.
        public GotyeStatusCode ReqModifyUserInfo(GotyeUser user, string iconPath)
        {
            if (loginUser == null || user == null || user.Name != loginUser.Name) return GotyeStatusCode.CodeNotLoginYet;
            loginUser.NickName = user.NickName;
            loginUser.Info = user.Info;
            return GotyeStatusCode.CodeOK;
        }

        // Always answers at once from the cache; an unknown name is cached with its name as nickname.
        public GotyeUser getUserDetail(string username, bool forceRequest)
        {
            string key = username ?? string.Empty;
            GotyeUser user;
            if (!users.TryGetValue(key, out user))
            {
                user = new GotyeUser(key) { ID = nextId++, NickName = key };
                users[key] = user;
            }
            return user;
        }

        // The message (always the login user's own: CreateTextMessage makes it) is kept with its
        // receiver and answered by onSendMessage (as the SDK does, it does not come back as
        // onReceiveMessage too: BattleField would show it twice).
        public void SendMessage(GotyeMessage message)
        {
            if (message == null || message.Receiver == null || loginUser == null)
            {
                Debug.Log("gotye stand-in: message not sent (not logged in or no receiver)");
                return;
            }
            List<GotyeMessage> list;
            if (!messages.TryGetValue(message.Receiver.ID, out list)) messages[message.Receiver.ID] = list = new List<GotyeMessage>();
            list.Add(message);
            EngineHost.Post(() => Each<GotyeMonoBehaviour>(l => l.onSendMessage(GotyeStatusCode.CodeOK, message)));
        }

        public void PlayMessage(GotyeMessage message)
        {
        }

        private GotyeRoom GetRoom(string name)
        {
            GotyeRoom room;
            if (!rooms.TryGetValue(name, out room)) rooms[name] = room = new GotyeRoom(nextId++, name);
            return room;
        }

        // Calls the listeners of type T registered now; one failing listener does not stop the others.
        private void Each<T>(Action<T> call) where T : class
        {
            foreach (GotyeListener listener in listeners.ToArray())
            {
                T target = listener as T;
                if (target == null || !listeners.Contains(listener)) continue;
                try { call(target); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
