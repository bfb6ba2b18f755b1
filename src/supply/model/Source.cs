/*
 * A single Name string used as one entry in a list of choices.
 */
namespace ValriRa.supply.model
{
    /// <summary>
    /// 车牌省份/字母等可选项
    /// </summary>
    public class Source
    {
        public string Name { get; set; }
    }
}
