/*
 * Categories a session can be shown as, each serialized under a kebab-case name.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models.Sessions
{
    public enum SessionType
    {
        /// <summary>
        /// Unknown is 0, the enum's default value, and it has no EnumMember name.
        /// </summary>
        Unknown,

        /// <summary>
        /// Members take implicit values in declaration order, so inserting one shifts every later
        /// number; for example, Json is 22 and PostMethodRequest is 23.
        /// </summary>
        [EnumMember(Value="document")]
        GenericDocument,

        [EnumMember(Value="websocket-tunnel")]
        WebSocketTunnel,

        [EnumMember(Value="https-tunnel")]
        HttpsTunnel,

        [EnumMember(Value="aborted-connection")]
        Aborted,

        [EnumMember(Value="rpc-tunnel")]
        RpcTunnel,

        [EnumMember(Value="no-content")]
        NoContent,

        [EnumMember(Value="unauthorized")]
        Unauthorized,

        [EnumMember(Value="error")]
        Error,

        [EnumMember(Value="redirection")]
        Redirect,

        [EnumMember(Value="not-modified")]
        NotModified,

        [EnumMember(Value="partial-content")]
        PartialContent,

        [EnumMember(Value="image")]
        Image,

        [EnumMember(Value="script")]
        Script,

        /// <summary>
        /// Css and Html serialize as "stylesheet" and "webpage", not as their member names.
        /// </summary>
        [EnumMember(Value="stylesheet")]
        Css,

        [EnumMember(Value="webpage")]
        Html,

        [EnumMember(Value="flash")]
        Flash,

        [EnumMember(Value="xml")]
        Xml,

        [EnumMember(Value="silverlight")]
        Silverlight,

        [EnumMember(Value="audio")]
        Audio,

        [EnumMember(Value="video")]
        Video,

        [EnumMember(Value="font")]
        Font,

        [EnumMember(Value="json")]
        Json,

        [EnumMember(Value="post-method")]
        PostMethodRequest,
    }
}
