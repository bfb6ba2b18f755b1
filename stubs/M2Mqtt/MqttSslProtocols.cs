// Stand-in for the M2Mqtt library (no package serves it for net48): the SSL/TLS choice the MqttClient
// constructor takes. The stand-in speaks plain TCP only, so only None can be used.
namespace uPLibrary.Networking.M2Mqtt
{
    public enum MqttSslProtocols
    {
        None,
        SSLv3,
        TLSv1_0,
        TLSv1_1,
        TLSv1_2
    }
}
