/*
 * Fixed set of device codes as typed instances: the private constructor means only ANDROID ("A")
 * and WM ("WM") exist, and getCode returns the stored string.
 */
namespace ValriRa.common.byenum
{
    public class DeviceEnum
    {
        /// <summary>
        /// 安卓
        /// </summary>
        private const string CAndroid = "A";
        /// <summary>
        /// windows
        /// </summary>
        private const string CWM = "WM";

        private string _code;

        private DeviceEnum(string code)
        {
            _code = code;
        }

        public string getCode()
        {
            return _code;
        }

        public static readonly DeviceEnum ANDROID = new DeviceEnum(CAndroid);
        public static readonly DeviceEnum WM = new DeviceEnum(CWM);
    }
}
