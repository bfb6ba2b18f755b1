// Stand-in for the M2Mqtt library (no package serves it for net48): the arguments of
// MqttClient.MqttMsgPublishReceived, raised for each PUBLISH the broker sends.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(byte[] message)
        {
            Message = message;
        }

        /// <summary>
        /// The payload of the PUBLISH packet.
        /// </summary>
        public byte[] Message { get; private set; }
    }
}
