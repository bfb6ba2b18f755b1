/*
 * Defines the two sale modes, weighing and per-piece, as fixed instances pairing an integer mode
 * with a description. The private constructor allows no others.
 */
namespace ValriRa.sale.model
{
    public class SaleModeEnum
    {
        public string Desc { get; private set; }

        public int Mode { get; private set; }

        /// <summary>
        /// These constants match the instances' Mode values.
        /// </summary>
        public const int WeightMode = 1;
        public const int PackageMode = 2;

        //1 称重
        public static readonly SaleModeEnum Weight = new SaleModeEnum(1, "称重销售");   
        //2 计件
        public static readonly SaleModeEnum Package = new SaleModeEnum(2, "按件销售");

        private SaleModeEnum(int mode, string desc)
        {
            Mode = mode;
            Desc = desc;
        }
    }
}
