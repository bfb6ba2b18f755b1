
/*
 * Order state codes as int constants, each with one shared instance whose Code returns it, and the
 * private constructor keeps the set to these five. The values are not consecutive: Rejected is 0,
 * Normal 1, Xj 2, Hs 3 and Modified 9, so code must not treat them as a contiguous range.
 */
namespace ValriRa.common.byenum
{
    /**
     * 订单状态
     * */
    public class OrderStateEnum
    {
        /**
         * 正常订单
         */
        public const int Normal_Code = 1;
        /**
       * 驳回订单  中止订单  oa订单审核不通过
       */
        public const int Rejected_Code = 0;
        /**
       * 详见最后一个接口日志
       */
        public const int Xj_Code = 2;
        /**
       * 详见最后一个接口日志
       */
        public const int Hs_Code = 3;
        /**
       * 修改订单
       */
        public const int Modified_Code = 9;

        private int _code;

        private OrderStateEnum(int code)
        {
            _code = code;
        }

        public int Code { get => _code; }

        public static readonly OrderStateEnum Normal = new OrderStateEnum(Normal_Code);
        public static readonly OrderStateEnum Rejected = new OrderStateEnum(Rejected_Code);
        public static readonly OrderStateEnum Hs = new OrderStateEnum(Hs_Code);
        public static readonly OrderStateEnum Xj = new OrderStateEnum(Xj_Code);
        public static readonly OrderStateEnum Modified = new OrderStateEnum(Modified_Code);

    }
}
