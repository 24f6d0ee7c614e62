// Stand-in for the SmartFoxServer 2X client's events, users and requests (Sfs2X.Core, .Entities, .Requests).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; private set; }
        public IDictionary<string, object> Params { get; private set; }

        public BaseEvent(string type, IDictionary<string, object> args)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Params by event: CONNECTION "success" (bool), "errorMessage"; CONNECTION_LOST "reason"
    /// ("manual" or "unknown"); LOGIN "user" (User); LOGIN_ERROR "errorMessage";
    /// EXTENSION_RESPONSE "cmd" (string), "params" (ISFSObject); PUBLIC_MESSAGE "sender" (User),
    /// "message" (string).
    /// </summary>
    public class SFSEvent : BaseEvent
    {
        public static readonly string CONNECTION = "connection";
        public static readonly string CONNECTION_LOST = "connectionLost";
        public static readonly string LOGIN = "login";
        public static readonly string LOGIN_ERROR = "loginError";
        public static readonly string EXTENSION_RESPONSE = "extensionResponse";
        public static readonly string PUBLIC_MESSAGE = "publicMessage";

        public SFSEvent(string type, IDictionary<string, object> args) : base(type, args)
        {
        }
    }
}

namespace Sfs2X.Entities
{
    /// <summary>
    /// Only the name and the local-user flag exist here; the real client's User also carries an Id
    /// and further members.
    /// </summary>
    public class User
    {
        public string Name { get; private set; }
        public bool IsItMe { get; private set; }

        public User(string name, bool isItMe)
        {
            Name = name;
            IsItMe = isItMe;
        }
    }
}

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    /// <summary>Each request turns itself into one wire message, {"t": kind, ...}.</summary>
    public abstract class BaseRequest : IRequest
    {
        /// <summary>
        /// A request becomes one JSON object sent as a text line here, while the real client
        /// encodes requests in the SmartFoxServer binary protocol.
        /// </summary>
        internal abstract JsonObject ToMessage();
    }

    public class LoginRequest : BaseRequest
    {
        private readonly string m_userName, m_password, m_zoneName;

        public LoginRequest(string userName, string password, string zoneName)
        {
            m_userName = userName;
            m_password = password;
            m_zoneName = zoneName;
        }

        internal override JsonObject ToMessage()
        {
            return new JsonObject { ["t"] = "login", ["user"] = m_userName, ["pass"] = m_password, ["zone"] = m_zoneName };
        }
    }

    public class ExtensionRequest : BaseRequest
    {
        private readonly string m_cmd;
        private readonly ISFSObject m_params;

        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            m_cmd = extCmd;
            m_params = parameters;
        }

        internal override JsonObject ToMessage()
        {
            return new JsonObject { ["t"] = "ext", ["cmd"] = m_cmd, ["params"] = ((SFSObject)m_params).ToJson() };
        }
    }

    public class PublicMessageRequest : BaseRequest
    {
        private readonly string m_message;

        public PublicMessageRequest(string message)
        {
            m_message = message;
        }

        internal override JsonObject ToMessage()
        {
            return new JsonObject { ["t"] = "pubmsg", ["msg"] = m_message };
        }
    }
}
