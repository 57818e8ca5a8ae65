/*
 * Tracks request and reply rounds over SocketManager. Each box numbers its messages from a shared
 * counter, keeps their sn values as pending and removes them as MessageHandler reports replies
 * through the Messenger event; its Update then finishes or fails the box. Every box's Update first
 * drains the receive queue through Pump, so frames are handled on the main loop by whichever box
 * runs first, and the persistent pump box keeps this going when no other box exists. Messages sent
 * through the pump are never tracked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A message box: sends requests, numbered by MessageStructure.sn, waits for MessageHandler's
/// "comm.process.bar" broadcast of each reply and, once all are answered, runs its finished
/// callbacks and destroys itself. A time-out, a lost connection or a failing handler ends the
/// wait with an error instead. Every box's Update hands the received frames to MessageHandler on
/// the main loop; a hidden box kept across scenes sends the silent messages and always pumps.
/// </summary>
public class TelsavanSocket : MonoBehaviour
{
    /// <summary>
    /// Shared by all boxes, so sn values are unique in a run: the first message gets 1.
    /// </summary>
    private static int _serial;
    /// <summary>
    /// The hidden box kept across scenes; OnDestroy clears it so MakePump can build a new one.
    /// </summary>
    private static TelsavanSocket _pump;
    /// <summary>
    /// The sn of the frame MessageHandler is handling, null between frames, which lets OnProcess
    /// tie a COMM.ERROR without sn to the box that sent that request.
    /// </summary>
    private static string _handlingSn;

    /// <summary>
    /// True only for the pump, which sends without tracking and never finishes.
    /// </summary>
    private bool _persistent;
    /// <summary>
    /// A box waits only after its first send, so a box that never sends never finishes or fails.
    /// </summary>
    private bool _sent;
    private bool _done;
    /// <summary>
    /// Reset on every send, so the time-out counts from the latest message.
    /// </summary>
    private DateTime _sentAt;
    /// <summary>
    /// The code of the last reply matched to this box, passed to onResult callbacks.
    /// </summary>
    private string _code;
    private Exception _error;
    private HashSet<string> _pending = new HashSet<string>();
    private List<MessageStructure> _messages = new List<MessageStructure>();
    private List<EventDelegate.Callback> _onFinished = new List<EventDelegate.Callback>();
    private List<Action<string, Exception>> _onResult = new List<Action<string, Exception>>();

    /// <summary>
    /// The pump is made first so frames keep flowing; the waiting label is a child of the box and
    /// disappears with it.
    /// </summary>
    public static TelsavanSocket MakeSocketMessageBox(GameObject parent)
    {
        MakePump();
        GameObject box = new GameObject("SocketMessageBox");
        if (parent != null)
        {
            box.transform.parent = parent.transform;
        }
        GameObject waiting = new GameObject("waiting");
        waiting.transform.parent = box.transform;
        waiting.AddComponent<UILabel>().text = "正在与服务器通讯……";
        return box.AddComponent<TelsavanSocket>();
    }

    public static void SendMessageSilently(MessageStructure message)
    {
        MakePump();
        // The pump is persistent, so no label, wait or callback follows; the reply is still
        // handled by Pump.
        _pump.SendMessage(message);
    }

    /// <summary>
    /// onFinished runs only on success; a failure shows the network-error tips under parent
    /// instead.
    /// </summary>
    public static void SendSingleMessage(GameObject parent, MessageStructure message, EventDelegate.Callback onFinished)
    {
        TelsavanSocket box = MakeSocketMessageBox(parent);
        box.AddOnFinished(onFinished);
        box.SendMessage(message);
    }

    /// <summary>
    /// onResult gets the handler's result string, or an exception when the request failed.
    /// </summary>
    public static void SendSingleMessage(GameObject parent, MessageStructure message, Action<string, Exception> onResult)
    {
        TelsavanSocket box = MakeSocketMessageBox(parent);
        // With an onResult callback a failure goes to the callback and no tips are shown.
        box._onResult.Add(onResult);
        box.SendMessage(message);
    }

    public void AddOnFinished(EventDelegate.Callback onFinished)
    {
        _onFinished.Add(onFinished);
    }

    public void AddMessage(MessageStructure message)
    {
        _messages.Add(message);
    }

    public void SendMessages()
    {
        // The list is swapped out before sending, so the queue is empty afterwards and messages
        // added later wait for the next call.
        List<MessageStructure> messages = _messages;
        _messages = new List<MessageStructure>();
        foreach (MessageStructure message in messages)
        {
            SendMessage(message);
        }
    }

    public void SendMessage(MessageStructure message)
    {
        // The sn is written into the message before it is serialized so the reply can carry it
        // back; sending the same object again gives it a new sn.
        message.sn = (++_serial).ToString();
        if (!_persistent)
        {
            _pending.Add(message.sn);
            _sent = true;
            _sentAt = DateTime.UtcNow;
        }
        SocketManager.GetInstance().send(message.toJson(), message.command);
    }

    private static void MakePump()
    {
        if (_pump != null)
        {
            return;
        }
        GameObject go = new GameObject("TelsavanSocket");
        DontDestroyOnLoad(go);
        _pump = go.AddComponent<TelsavanSocket>();
        _pump._persistent = true;
    }

    /// <summary>
    /// Hands every received frame to MessageHandler. A handler that throws past MessageHandler's
    /// own catch is reported like one it catches.
    /// </summary>
    private static void Pump()
    {
        SocketManager socket = SocketManager.GetInstance();
        Message message;
        // Drains every queued frame in one call, so the next box's Update in the same frame finds
        // none.
        while ((message = socket.receive()) != null)
        {
            _handlingSn = new TelsavanJson(message.getJsonData()).GetStringValue("sn");
            try
            {
                MessageHandler.Handler(message);
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                // The broadcast comes while _handlingSn still holds this frame's sn, which
                // OnProcess uses to find the box.
                Messenger.Broadcast<string, string, string>("comm.process.bar", "COMM.ERROR", string.Empty, string.Empty);
            }
            _handlingSn = null;
        }
    }

    void Awake()
    {
        // Every box listens, the pump too, but the pump's pending set stays empty so OnProcess
        // never changes it.
        Messenger.AddListener<string, string, string>("comm.process.bar", OnProcess);
    }

    void OnDestroy()
    {
        // Unregistering stops Messenger from calling a destroyed box.
        Messenger.RemoveListener<string, string, string>("comm.process.bar", OnProcess);
        if (_pump == this)
        {
            _pump = null;
        }
    }

    // COMM.ERROR carries no sn: it belongs to the frame being handled at that moment.
    private void OnProcess(string state, string sn, string code)
    {
        if (state == "COMM.SENDED")
        {
            // Only sn values this box sent count; a duplicate reply removes nothing and leaves the
            // code as it was.
            if (_pending.Remove(sn))
            {
                _code = code;
            }
        }
        else if (state == "COMM.ERROR" && _handlingSn != null && _pending.Contains(_handlingSn))
        {
            _error = new CommandException("reply " + _handlingSn + " could not be handled");
        }
    }

    void Update()
    {
        // Connection state is read before pumping, and a box whose last replies arrive in this
        // Pump still finishes, since the pending check comes before the connection check.
        bool connected = SocketManager.GetInstance().isConnect();
        Pump();
        if (_persistent || _done || !_sent)
        {
            return;
        }
        // A handler error fails the box even when every reply has arrived.
        if (_error != null)
        {
            Fail(_error);
        }
        else if (_pending.Count == 0)
        {
            Finish();
        }
        else if (!connected)
        {
            Fail(new IOException("connection lost"));
        }
        else if ((DateTime.UtcNow - _sentAt).TotalSeconds > Global.MAX_COMMUNICATION_TIMEOUT)
        {
            Fail(new TimeoutException("no reply in " + Global.MAX_COMMUNICATION_TIMEOUT + " s"));
        }
    }

    private void Finish()
    {
        // _done is set first because Destroy waits for the end of the frame, and any Update before
        // then must do nothing.
        _done = true;
        Destroy(gameObject);
        // Each callback runs in its own try so one failure doesn't stop the rest; onFinished
        // callbacks run before onResult ones.
        foreach (EventDelegate.Callback callback in _onFinished)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
            }
        }
        foreach (Action<string, Exception> callback in _onResult)
        {
            try
            {
                // A null exception marks success, and the code is the one OnProcess recorded.
                callback(_code, null);
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
            }
        }
    }

    private void Fail(Exception error)
    {
        _done = true;
        Destroy(gameObject);
        LoggerHelper.Log("Communication failed: " + error.Message);
        // Without onResult callbacks a generic network-error tip is shown under the box's parent,
        // or with UITips' default when there is none, and onFinished callbacks never run.
        if (_onResult.Count == 0)
        {
            // The transform is still readable here because Destroy is deferred.
            GameObject parent = transform.parent != null ? transform.parent.gameObject : null;
            UITips tips = parent != null ? new UITips(parent) : new UITips();
            tips.show("网络错误", "与服务器通讯失败，请检查网络后重试。");
            return;
        }
        foreach (Action<string, Exception> callback in _onResult)
        {
            try
            {
                callback(null, error);
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
            }
        }
    }
}
