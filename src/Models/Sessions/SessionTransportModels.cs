/*
 * Declares the MessagePack shapes that carry session details: request and response records with
 * their sizes and timing, a windowed slice of the session grid, an aggregate overview of many
 * sessions, and per-session counts. Most classes use spaced, title-case map keys such as "Client
 * IP", while SessionsGridResult and SessionStats use camel-case keys, so each Key string, not the
 * property name, is the wire name.
 */
using System;
using MessagePack;

namespace Fiddler.WebUi.Models.Sessions
{
    /// <summary>
    /// Request side of one session; Sizes and Times are nested objects, so a null there is sent as
    /// nil rather than as an empty map.
    /// </summary>
    [MessagePackObject()]
    public class SessionRequest
    {
        [Key("Url")]
        public string Url { get; set; }

        [Key("Method")]
        public string Method { get; set; }

        [Key("Client IP")]
        public string ClientIp { get; set; }

        [Key("Remote IP")]
        public string RemoteIp { get; set; }

        [Key("Protocol")]
        public string Protocol { get; set; }
        
        [Key("SSL Version")]
        public string SslVersion { get; set; }

        [Key("Sizes")]
        public SessionSizes Sizes { get; set; }

        [Key("Times")]
        public SessionRequestTimes Times { get; set; }
    }

    /// <summary>
    /// The four phase durations are plain ints, while each timestamp defaults to the Unix epoch, so
    /// an unset stage serializes as that fixed instant rather than DateTime.MinValue.
    /// </summary>
    [MessagePackObject()]
    public class SessionRequestTimes
    {
        [Key("Gateway Determination Time")]
        public int GatewayDeterminationTime { get; set; }

        [Key("DNS Time")]
        public int DNSTime { get; set; }

        [Key("TCP Connect Time")]
        public int TCPConnectTime { get; set; }

        [Key("HTTPS Handshake Time")]
        public int HTTPSHandshakeTime { get; set; }

        [Key("Client Connected")]
        public DateTime ClientConnected { get; set; } = DateTime.UnixEpoch;
        
        [Key("Client Begin Request")]
        public DateTime ClientBeginRequest { get; set; } = DateTime.UnixEpoch;

        [Key("Fiddler Got Request Headers")]
        public DateTime FiddlerGotRequestHeaders { get; set; } = DateTime.UnixEpoch;

        [Key("Client Done Request")]
        public DateTime ClientDoneRequest { get; set; } = DateTime.UnixEpoch;

        [Key("Server Connected")]
        public DateTime ServerConnected { get; set; } = DateTime.UnixEpoch;

        [Key("Fiddler Begin Request")]
        public DateTime FiddlerBeginRequest { get; set; } = DateTime.UnixEpoch;

        [Key("Server Got Request")]
        public DateTime ServerGotRequest { get; set; } = DateTime.UnixEpoch;
    }

    [MessagePackObject()]
    public class SessionResponse
    {
        /// <summary>
        /// The wire key is "Status" while the C# name is StatusText; renaming the property does not
        /// change the wire key, but changing the Key string does.
        /// </summary>
        [Key("Status")]
        public string StatusText { get; set; }

        [Key("Sizes")]
        public SessionSizes Sizes { get; set; }

        [Key("Times")]
        public SessionResponseTimes Times { get; set; }
    }

    [MessagePackObject()]
    public class SessionResponseTimes
    {
        /// <summary>
        /// Stored as long, unlike the int durations in SessionRequestTimes.
        /// </summary>
        [Key("Duration")]
        public long Duration { get; set; }

        [Key("Server Begin Response")]
        public DateTime ServerBeginResponse { get; set; } = DateTime.UnixEpoch;

        [Key("Fiddler Got Response Headers")]
        public DateTime FiddlerGotResponseHeaders { get; set; } = DateTime.UnixEpoch;

        [Key("Server Done Response")]
        public DateTime ServerDoneResponse { get; set; } = DateTime.UnixEpoch;

        [Key("Client Begin Response")]
        public DateTime ClientBeginResponse { get; set; } = DateTime.UnixEpoch;

        [Key("Client Done Response")]
        public DateTime ClientDoneResponse { get; set; } = DateTime.UnixEpoch;
    }

    /// <summary>
    /// One window of grid rows: the items in ProcessedSessionsWithBuffer travel together with the
    /// BufferStart and BufferEnd positions and the TotalSessions count of the full list.
    /// </summary>
    [MessagePackObject()]
    public class SessionsGridResult
    {
        [Key("processedSessionsWithBuffer")]
        public System.Collections.Generic.IEnumerable<SessionListItem> ProcessedSessionsWithBuffer { get; set; }

        [Key("bufferStart")]
        public int BufferStart { get; set; }

        [Key("bufferEnd")]
        public int BufferEnd { get; set; }

        [Key("totalSessions")]
        public int TotalSessions { get; set; }
        
        [Key("forceScrollToBottom")]
        public bool ForceScrollToBottom { get; set; }

        [Key("withAutoScrollToBottom")]
        public bool WithAutoScrollToBottom { get; set; }
        
        [Key("hasAnyRawData")]
        public bool HasAnyRawData { get; set; }
        
        [Key("hasDataChange")]
        public bool HasDataChange { get; set; }
    }


    /// <summary>
    /// Body and BodyUncompressed are separate long counts and BodyEncoded is a separate flag;
    /// nothing here keeps them consistent, so whoever builds this object must fill all three.
    /// </summary>
    [MessagePackObject()]
    public class SessionSizes
    {
        [Key("Headers")]
        public long Headers { get; set; }

        [Key("Body")]
        public long Body { get; set; }

        [Key("Body Encoded")]
        public bool BodyEncoded { get; set; }

        [Key("Body Uncompressed")]
        public long BodyUncompressed { get; set; }
    }

    /// <summary>
    /// Totals over many sessions; the key is "Session Count" for the property SessionsCount, and
    /// the DNS, connect and handshake totals are long, wider than the int times in
    /// SessionRequestTimes.
    /// </summary>
    [MessagePackObject()]
    public class SessionsOverview
    {
        [Key("Session Count")]
        public int SessionsCount { get; set; }

        [Key("Headers Sent")]
        public long HeaderBytesSent { get; set; }

        [Key("Body Sent")]
        public long BodyBytesSent { get; set; }

        [Key("Headers Received")]
        public long HeaderBytesReceived { get; set; }

        [Key("Body Received")]
        public long BodyBytesReceived { get; set; }

        [Key("Aggregate Duration")]
        public long AggregateDuration { get; set; }

        [Key("DNS Time")]
        public long DnsTime { get; set; }

        [Key("Connect Time")]
        public long ConnectTime { get; set; }

        [Key("Handshake Time")]
        public long HandshakeTime { get; set; }

        /// <summary>
        /// Both bounds default to the Unix epoch, so an overview whose times are never set still
        /// has defined start and completion instants.
        /// </summary>
        [Key("Started At")]
        public DateTime StartedAt { get; set; } = DateTime.UnixEpoch;

        [Key("Completed At")]
        public DateTime CompletedAt { get; set; } = DateTime.UnixEpoch;

        /// <summary>
        /// These three statistics are sequences of key/value pairs rather than dictionaries, so
        /// enumeration order is kept and the type allows repeated keys; a null sequence is sent as
        /// nil.
        /// </summary>
        [Key("Requests Per Host")]
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, int>> RequestsPerHost { get; set; }

        [Key("Responses By Code")]
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, int>> ResponsesByCode { get; set; }

        [Key("Response Size By Type")]
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, long>> ResponseSizeByType { get; set; }
    }
    
    /// <summary>
    /// Per-session counts and request-line parts; unlike most classes in this file, its keys are
    /// camel-case.
    /// </summary>
    [MessagePackObject()]
    public class SessionStats
    {
        [Key("headers")]
        public int Headers { get; set; }
        
        [Key("cookies")]
        public int Cookies { get; set; }
        
        [Key("queryParams")]
        public int QueryParams { get; set; }
        
        [Key("bodyParams")]
        public int BodyParams { get; set; }
        
        [Key("bodySize")]
        public long BodySize { get; set; }
        
        [Key("path")]
        public string Path { get; set; }
        
        [Key("httpVersion")]
        public string HttpVersion { get; set; }
        
        [Key("httpMethod")]
        public string HttpMethod { get; set; }
        
        [Key("responseCode")]
        public int ResponseCode { get; set; }
    }
}
