
/*
 * Order property codes as byte constants plus one shared instance per code. The private
 * constructor limits the instances to Normal, Modified and Bd, so code can compare them by
 * reference or read Code; for example, Modified.Code is 2.
 */
namespace ValriRa.common.byenum
{
    /**
      * 订单属性  1正常订单  2修改订单  3报单
      * */
    public class OrderPropEnum
    {
        /**
         * 正常订单  1
         */
        public const byte Normal_Code = 1;
        /**
         * 修改订单  2
         */
        public const byte Modified_Code = 2;

        /**
         * 报单 3
         */
        public const byte Bd_Code = 3;

        private readonly byte _code;

        private OrderPropEnum(byte code)
        {
            _code = code;
        }

        public byte Code { get => _code;}

        public static readonly OrderPropEnum Normal = new OrderPropEnum(Normal_Code);
        public static readonly OrderPropEnum Modified = new OrderPropEnum(Modified_Code);
        public static readonly OrderPropEnum Bd = new OrderPropEnum(Bd_Code);
    }
}
