// Stand-in for the SmartFoxServer 2X client (Sfs2X.SmartFox): JSON lines over a loopback TCP socket, events queued until ProcessEvents.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
    /// <summary>
    /// Wire messages, one JSON object a line. Client to server: {"t":"login","user","pass","zone"},
    /// {"t":"ext","cmd","params"}, {"t":"pubmsg","msg"}. Server to client: {"t":"login","id","user"},
    /// {"t":"loginError","msg"}, {"t":"ext","cmd","params"}, {"t":"pubmsg","msg","id","user"}.
    /// "params" is an SFSObject: key -> [type tag, value].
    /// </summary>
    public class SmartFox
    {
        private readonly object m_lock = new object();
        /// <summary>
        /// Every event waits in this queue until ProcessEvents, whereas the real client queues
        /// events only in its thread-safe mode and otherwise calls listeners from its own threads.
        /// </summary>
        private readonly ConcurrentQueue<BaseEvent> m_events = new ConcurrentQueue<BaseEvent>();
        private readonly Dictionary<string, List<EventListenerDelegate>> m_listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private TcpClient m_client;
        private StreamWriter m_writer;
        private bool m_connected;
        private int m_generation;
        private int m_myId = -1;

        public bool IsConnected
        {
            get { lock (m_lock) { return m_connected; } }
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!m_listeners.ContainsKey(eventType))
            {
                m_listeners[eventType] = new List<EventListenerDelegate>();
            }
            m_listeners[eventType].Add(listener);
        }

        /// <summary>Connects in the background; CONNECTION tells the result.</summary>
        public void Connect(string host, int port)
        {
            int gen;
            lock (m_lock)
            {
                if (m_connected)
                {
                    return;
                }
                gen = ++m_generation;
            }
            Thread t = new Thread(() => Run(host, port, gen));
            t.IsBackground = true;
            t.Start();
        }

        public void Disconnect()
        {
            lock (m_lock)
            {
                m_generation++;
                if (m_client == null)
                {
                    return;
                }
                m_client.Close();
                m_client = null;
                m_writer = null;
                m_connected = false;
            }
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", "manual");
        }

        public void Send(IRequest request)
        {
            string line = ((BaseRequest)request).ToMessage().ToJsonString();
            lock (m_lock)
            {
                if (m_writer == null)
                {
                    return;
                }
                try
                {
                    m_writer.WriteLine(line);
                }
                catch (IOException)
                {
                    // The reader thread notices the broken socket and reports CONNECTION_LOST.
                }
            }
        }

        /// <summary>Runs the listeners of every queued event on the caller's thread.</summary>
        public void ProcessEvents()
        {
            BaseEvent evt;
            while (m_events.TryDequeue(out evt))
            {
                List<EventListenerDelegate> list;
                if (m_listeners.TryGetValue(evt.Type, out list))
                {
                    foreach (EventListenerDelegate l in list.ToArray())
                    {
                        l(evt);
                    }
                }
            }
        }

        private void Enqueue(string type, params object[] keyValues)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                args[(string)keyValues[i]] = keyValues[i + 1];
            }
            m_events.Enqueue(new SFSEvent(type, args));
        }

        private void Run(string host, int port, int gen)
        {
            TcpClient client = new TcpClient();
            StreamReader reader;
            try
            {
                client.Connect(host, port);
                reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
            }
            catch (Exception e)
            {
                client.Close();
                Enqueue(SFSEvent.CONNECTION, "success", false, "errorMessage", e.Message);
                return;
            }
            lock (m_lock)
            {
                if (gen != m_generation)
                {
                    client.Close();
                    return;
                }
                m_client = client;
                m_writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
                m_writer.AutoFlush = true;
                m_writer.NewLine = "\n";
                m_connected = true;
            }
            Enqueue(SFSEvent.CONNECTION, "success", true);
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Receive(JsonNode.Parse(line).AsObject());
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (m_lock)
            {
                if (gen != m_generation)
                {
                    return;
                }
                client.Close();
                m_client = null;
                m_writer = null;
                m_connected = false;
            }
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", "unknown");
        }

        private void Receive(JsonObject msg)
        {
            string t = (string)msg["t"];
            if (t == "login")
            {
                m_myId = (int)msg["id"];
                // LOGIN carries only "user" here; the real event also gives "zone" and "data".
                Enqueue(SFSEvent.LOGIN, "user", new User((string)msg["user"], true));
            }
            else if (t == "loginError")
            {
                // Only "errorMessage" is passed; the real LOGIN_ERROR also carries an "errorCode".
                Enqueue(SFSEvent.LOGIN_ERROR, "errorMessage", (string)msg["msg"]);
            }
            else if (t == "ext")
            {
                Enqueue(SFSEvent.EXTENSION_RESPONSE, "cmd", (string)msg["cmd"], "params", SFSObject.FromJson(msg["params"].AsObject()));
            }
            else if (t == "pubmsg")
            {
                int id = (int)msg["id"];
                // The event has only "sender" and "message"; the real PUBLIC_MESSAGE also carries
                // "room" and "data".
                Enqueue(SFSEvent.PUBLIC_MESSAGE, "sender", new User((string)msg["user"], id == m_myId), "message", (string)msg["msg"]);
            }
        }
    }
}
