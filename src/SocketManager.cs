using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The TCP connection to the game server. One frame per line, UTF-8: the client sends
/// command + JSON, the server answers the same way. The receive thread only queues the frames
/// (receive() takes them); TelsavanSocket hands them to MessageHandler on the main loop.
/// The target is the chosen server (Global.LAST_SERVER) or, before one is chosen, the
/// config rows default_ip/default_port. It connects on send when not connected.
/// </summary>
public class SocketManager
{
    public enum STATE
    {
        CONNECTED,
        DISCONNECT
    }

    /// <summary>
    /// Receive thread of the current connection.
    /// </summary>
    public static Thread thread;

    private const int CONNECT_TIMEOUT = 3000;

    private static SocketManager _instance;

    private readonly object _lock = new object();
    private readonly Queue<Message> _received = new Queue<Message>();
    private TcpClient _client;
    private NetworkStream _stream;
    private volatile STATE _state = STATE.DISCONNECT;
    private volatile bool _closed;

    public static SocketManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SocketManager();
        }
        return _instance;
    }

    public bool isConnect()
    {
        return _state == STATE.CONNECTED;
    }

    /// <summary>
    /// When the connection was lost (not closed on purpose), tries one reconnect first, so a
    /// restarted server is picked up.
    /// </summary>
    public STATE GetSocketState()
    {
        if (_state == STATE.DISCONNECT && !_closed)
        {
            connect();
        }
        return _state;
    }

    public void send(string message, string command)
    {
        if (!isConnect())
        {
            connect();
        }
        byte[] data = Encoding.UTF8.GetBytes(command + message + "\n");
        TcpClient client;
        lock (_lock)
        {
            client = _client;
            if (client != null)
            {
                try
                {
                    _stream.Write(data, 0, data.Length);
                    return;
                }
                catch (Exception e)
                {
                    LoggerHelper.Log("Send failed: " + e.Message);
                }
            }
        }
        if (client != null)
        {
            lost(client);
        }
        LoggerHelper.Log("Not connected, frame dropped: " + command);
    }

    public void close()
    {
        drop(true);
    }

    /// <summary>
    /// Next received frame, or null when none is waiting.
    /// </summary>
    public Message receive()
    {
        lock (_received)
        {
            return _received.Count > 0 ? _received.Dequeue() : null;
        }
    }

    private void connect()
    {
        drop(false);
        int server = Global.LAST_SERVER;
        string ip = null;
        int port = 0;
        if (server != 0)
        {
            Server s = ServerDao.getServer(server);
            if (s.id != 0)
            {
                ip = s.ip;
                port = s.port;
            }
        }
        if (string.IsNullOrEmpty(ip))
        {
            ip = ConfigDao.getStringValue("default_ip");
            port = ConfigDao.getIntValue("default_port");
        }

        TcpClient client = new TcpClient();
        try
        {
            IAsyncResult result = client.BeginConnect(ip, port, null, null);
            if (!result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
            {
                throw new TimeoutException("connect timed out");
            }
            client.EndConnect(result);
        }
        catch (Exception e)
        {
            client.Close();
            _state = STATE.DISCONNECT;
            LoggerHelper.Log("Connect to " + ip + ":" + port + " failed: " + e.Message);
            return;
        }

        NetworkStream stream = client.GetStream();
        lock (_lock)
        {
            _client = client;
            _stream = stream;
            _state = STATE.CONNECTED;
        }
        thread = new Thread(() => read(client, stream));
        thread.IsBackground = true;
        thread.Start();
    }

    private void read(TcpClient client, NetworkStream stream)
    {
        try
        {
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    lock (_received)
                    {
                        _received.Enqueue(new Message(line));
                    }
                }
            }
        }
        catch (ThreadAbortException)
        {
            // Quitting: OnApplicationQuit still sends i999 and closes.
            return;
        }
        catch (Exception e)
        {
            LoggerHelper.Log("Receive ended: " + e.Message);
        }
        lost(client);
    }

    private void lost(TcpClient client)
    {
        lock (_lock)
        {
            if (client != _client)
            {
                return;
            }
            _client = null;
            _stream = null;
            _state = STATE.DISCONNECT;
        }
        client.Close();
    }

    private void drop(bool onPurpose)
    {
        TcpClient client;
        lock (_lock)
        {
            client = _client;
            _client = null;
            _stream = null;
            _closed = onPurpose;
            _state = STATE.DISCONNECT;
        }
        if (client != null)
        {
            client.Close();
        }
    }
}
