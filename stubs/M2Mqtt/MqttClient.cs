// Stand-in for the M2Mqtt library (uPLibrary.Networking.M2Mqtt), which no package serves for net48.
// A small MQTT 3.1.1 client over TcpClient, written from the callers in src/common/ByMqttClient.cs and the
// MQTT 3.1.1 specification: CONNECT/CONNACK, SUBSCRIBE/SUBACK, receiving PUBLISH at QoS 0/1/2 with
// PUBACK/PUBREC/PUBREL/PUBCOMP, keep-alive PINGREQ/PINGRESP and DISCONNECT. Plain TCP only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    /// <summary>
    /// Unlike the M2Mqtt class, this stub has no Publish or Unsubscribe method and no
    /// MqttMsgSubscribed event, so it can only connect, subscribe, receive and disconnect.
    /// </summary>
    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised on the receiving thread for each PUBLISH the broker sends (a QoS 2 message once).
        /// </summary>
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        /// <summary>
        /// Raised once when a connection that was up is closed (Disconnect, broker or network).
        /// </summary>
        public event ConnectionClosedEventHandler ConnectionClosed;

        // Packet types (high nibble of the fixed header), MQTT 3.1.1 section 2.2.1.
        private const byte CONNECT = 1, CONNACK = 2, PUBLISH = 3, PUBACK = 4, PUBREC = 5, PUBREL = 6,
            PUBCOMP = 7, SUBSCRIBE = 8, SUBACK = 9, PINGREQ = 12, PINGRESP = 13, DISCONNECT = 14;

        private const ushort KeepAliveSeconds = 60;
        private const int ConnectTimeoutMs = 30000;

        private readonly string _brokerHostName;
        private readonly int _brokerPort;

        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private readonly object _writeLock = new object();
        private readonly object _closeLock = new object();
        private ManualResetEvent _stopped;

        private int _lastPacketId;
        private DateTime _lastSent;
        private DateTime _pingSent;
        private bool _pingPending;

        // Packet ids of QoS 2 messages delivered and not yet released by PUBREL (section 4.3.3, method A).
        private readonly HashSet<ushort> _qos2Received = new HashSet<ushort>();

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert,
            X509Certificate clientCert, MqttSslProtocols sslProtocol)
        {
            // M2Mqtt opens a TLS connection when secure is set, using the certificates and
            // protocol given. This stub throws instead, and it never reads caCert, clientCert or
            // sslProtocol.
            if (secure)
                throw new NotSupportedException("This MQTT client speaks plain TCP only.");
            _brokerHostName = brokerHostName;
            _brokerPort = brokerPort;
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Opens the connection with a clean session and returns the CONNACK return code (0 = accepted).
        /// </summary>
        public byte Connect(string clientId, string username, string password)
        {
            _tcpClient = new TcpClient(_brokerHostName, _brokerPort) { NoDelay = true };
            _stream = _tcpClient.GetStream();

            var body = new List<byte>();
            WriteString(body, "MQTT");
            body.Add(4); // protocol level 3.1.1
            byte flags = 0x02; // clean session
            if (username != null)
            {
                flags |= 0x80;
                if (password != null)
                    flags |= 0x40;
            }
            body.Add(flags);
            body.Add(KeepAliveSeconds >> 8);
            body.Add(KeepAliveSeconds & 0xFF);
            WriteString(body, clientId);
            if (username != null)
            {
                WriteString(body, username);
                if (password != null)
                    WriteString(body, password);
            }
            Send(CONNECT << 4, body);

            byte returnCode;
            _tcpClient.ReceiveTimeout = ConnectTimeoutMs;
            try
            {
                var packet = ReadPacket();
                if (packet == null || packet.Type != CONNACK || packet.Body.Length != 2)
                    throw new IOException("The broker did not answer CONNECT with CONNACK.");
                returnCode = packet.Body[1];
            }
            catch
            {
                _tcpClient.Close();
                throw;
            }

            if (returnCode != 0)
            {
                _tcpClient.Close();
                return returnCode;
            }

            _tcpClient.ReceiveTimeout = 0;
            _pingPending = false;
            _stopped = new ManualResetEvent(false);
            IsConnected = true;
            new Thread(ReceiveLoop) { IsBackground = true, Name = "MqttClient receive" }.Start();
            new Thread(KeepAliveLoop) { IsBackground = true, Name = "MqttClient keep-alive" }.Start();
            return returnCode;
        }

        /// <summary>
        /// Sends SUBSCRIBE for the topics at the given QoS levels and returns its packet id; the SUBACK is
        /// read by the receiving thread.
        /// </summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            if (topics == null || qosLevels == null || topics.Length == 0 || topics.Length != qosLevels.Length)
                throw new ArgumentException("Each topic needs one QoS level.");

            var packetId = NextPacketId();
            var body = new List<byte> { (byte)(packetId >> 8), (byte)(packetId & 0xFF) };
            for (var i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                body.Add(qosLevels[i]);
            }
            Send((SUBSCRIBE << 4) | 0x02, body);
            return packetId;
        }

        /// <summary>
        /// Sends DISCONNECT and closes the connection.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Send(DISCONNECT << 4, new List<byte>());
            }
            finally
            {
                Close();
            }
        }

        private void ReceiveLoop()
        {
            try
            {
                while (IsConnected)
                {
                    var packet = ReadPacket();
                    if (packet == null)
                        break;
                    Handle(packet);
                }
            }
            catch (Exception)
            {
                // A broken or closed socket, or a malformed packet: the connection ends.
            }
            Close();
        }

        private void Handle(Packet packet)
        {
            switch (packet.Type)
            {
                case PUBLISH:
                    {
                        var qos = (packet.Flags >> 1) & 0x03;
                        var topicLength = (packet.Body[0] << 8) | packet.Body[1];
                        var offset = 2 + topicLength;
                        ushort packetId = 0;
                        if (qos > 0)
                        {
                            packetId = (ushort)((packet.Body[offset] << 8) | packet.Body[offset + 1]);
                            offset += 2;
                        }
                        var payload = new byte[packet.Body.Length - offset];
                        Array.Copy(packet.Body, offset, payload, 0, payload.Length);

                        if (qos == 0)
                        {
                            Deliver(payload);
                        }
                        else if (qos == 1)
                        {
                            Deliver(payload);
                            SendAck(PUBACK << 4, packetId);
                        }
                        else
                        {
                            bool isNew;
                            lock (_qos2Received)
                                isNew = _qos2Received.Add(packetId);
                            if (isNew)
                                Deliver(payload);
                            SendAck(PUBREC << 4, packetId);
                        }
                        break;
                    }
                case PUBREL:
                    {
                        var packetId = (ushort)((packet.Body[0] << 8) | packet.Body[1]);
                        lock (_qos2Received)
                            _qos2Received.Remove(packetId);
                        SendAck(PUBCOMP << 4, packetId);
                        break;
                    }
                case PINGRESP:
                    _pingPending = false;
                    break;
                case SUBACK:
                    // Granted QoS levels (0x80 = refused) are not reported: ByMqttClient reads none.
                    break;
            }
        }

        /// <summary>
        /// The M2Mqtt event arguments also carry the topic, QoS level and the retain and dup flags.
        /// Here Handle parses the topic only to skip past it, and the handler receives just the
        /// payload.
        /// </summary>
        private void Deliver(byte[] payload)
        {
            var handler = MqttMsgPublishReceived;
            if (handler != null)
                handler(this, new MqttMsgPublishEventArgs(payload));
        }

        /// <summary>
        /// Sends PINGREQ when nothing was sent for the keep-alive period, and closes the connection when its
        /// PINGRESP has not come back within another period.
        /// </summary>
        private void KeepAliveLoop()
        {
            var stopped = _stopped;
            var period = TimeSpan.FromSeconds(KeepAliveSeconds);
            while (!stopped.WaitOne(1000))
            {
                try
                {
                    var now = DateTime.UtcNow;
                    if (_pingPending && now - _pingSent >= period)
                    {
                        Close();
                        return;
                    }
                    if (!_pingPending && now - _lastSent >= period)
                    {
                        _pingPending = true;
                        _pingSent = now;
                        Send(PINGREQ << 4, new List<byte>());
                    }
                }
                catch (Exception)
                {
                    Close();
                    return;
                }
            }
        }

        private void Close()
        {
            lock (_closeLock)
            {
                if (!IsConnected)
                {
                    if (_tcpClient != null)
                        _tcpClient.Close();
                    return;
                }
                IsConnected = false;
                _stopped.Set();
                _tcpClient.Close();
            }

            var handler = ConnectionClosed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private ushort NextPacketId()
        {
            // Packet ids are 1..65535 (0 is not allowed).
            var id = Interlocked.Increment(ref _lastPacketId);
            return (ushort)((id - 1) % 65535 + 1);
        }

        private void SendAck(int header, ushort packetId)
        {
            Send(header, new List<byte> { (byte)(packetId >> 8), (byte)(packetId & 0xFF) });
        }

        private void Send(int header, List<byte> body)
        {
            var packet = new List<byte>(body.Count + 5) { (byte)header };
            // Remaining length: 7 bits a byte, high bit set while more bytes follow (section 2.2.3).
            var length = body.Count;
            do
            {
                var digit = (byte)(length % 128);
                length /= 128;
                if (length > 0)
                    digit |= 0x80;
                packet.Add(digit);
            } while (length > 0);
            packet.AddRange(body);

            var bytes = packet.ToArray();
            lock (_writeLock)
            {
                _stream.Write(bytes, 0, bytes.Length);
                _lastSent = DateTime.UtcNow;
            }
        }

        private static void WriteString(List<byte> body, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            body.Add((byte)(bytes.Length >> 8));
            body.Add((byte)(bytes.Length & 0xFF));
            body.AddRange(bytes);
        }

        /// <summary>
        /// Reads one control packet, or returns null when the broker closed the connection.
        /// </summary>
        private Packet ReadPacket()
        {
            var header = new byte[1];
            if (!ReadFully(header, 1))
                return null;

            var length = 0;
            var multiplier = 1;
            var digit = new byte[1];
            do
            {
                if (!ReadFully(digit, 1))
                    return null;
                length += (digit[0] & 0x7F) * multiplier;
                multiplier *= 128;
                if (multiplier > 128 * 128 * 128 * 128)
                    throw new IOException("Malformed remaining length.");
            } while ((digit[0] & 0x80) != 0);

            var body = new byte[length];
            if (!ReadFully(body, length))
                return null;
            return new Packet { Type = (byte)(header[0] >> 4), Flags = (byte)(header[0] & 0x0F), Body = body };
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                var n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        private class Packet
        {
            public byte Type;
            public byte Flags;
            public byte[] Body;
        }
    }
}
