/*
 * Fills two observable collections of Source items with fixed one-character names at construction,
 * so each new instance starts with a complete option list ready for binding. ProvinceSource holds
 * 31 Chinese characters and CarNoSource holds 24 capital letters; the classes share no state, and
 * items keep the order in which they are added.
 */
namespace ValriRa.supply.model
{
   /// <summary>
   /// Each Name is a single Chinese character, and the list order is the order of the Add calls
   /// below rather than any sort order, so moving a line moves that entry in a bound list.
   /// </summary>
   public class ProvinceSource:System.Collections.ObjectModel.ObservableCollection<Source>
    {
       public ProvinceSource()
       {
           // The object is not yet reachable by other code during construction, so no
           // CollectionChanged handler can be subscribed to see these adds.
           Add(new Source { Name = "川" });
           Add(new Source { Name = "鄂" });
           Add(new Source { Name = "桂" });
           Add(new Source { Name = "甘" });
           Add(new Source { Name = "贵" });
           Add(new Source { Name = "赣" });
           Add(new Source { Name = "沪" });
           Add(new Source { Name = "黑" });
           Add(new Source { Name = "京" });
           Add(new Source { Name = "冀" });
             Add(new Source { Name = "吉" });
             Add(new Source { Name = "晋" });
             Add(new Source { Name = "津" });
             Add(new Source { Name = "辽" });
             Add(new Source { Name = "鲁" });
             Add(new Source { Name = "闽" });
             Add(new Source { Name = "蒙" });
             Add(new Source { Name = "宁" });
             Add(new Source { Name = "琼" });
             Add(new Source { Name = "青" });
             Add(new Source { Name = "陕" });
             Add(new Source { Name = "苏" });
             Add(new Source { Name = "皖" });
             Add(new Source { Name = "新" });
             Add(new Source { Name = "湘" });
             Add(new Source { Name = "云" });
             Add(new Source { Name = "渝" });
             Add(new Source { Name = "粤" });
             Add(new Source { Name = "豫" });
             Add(new Source { Name = "浙" });
             Add(new Source { Name = "藏" });
       }
    }


    public class CarNoSource : System.Collections.ObjectModel.ObservableCollection<Source>
    {
        public CarNoSource()
        {
            Add(new Source { Name = "A" });
            Add(new Source { Name = "B" });
            Add(new Source { Name = "C" });
            Add(new Source { Name = "D" });
            Add(new Source { Name = "E" });
            Add(new Source { Name = "F" });
            Add(new Source { Name = "G" });
            Add(new Source { Name = "H" });
            Add(new Source { Name = "J" });
            Add(new Source { Name = "K" });
            Add(new Source { Name = "L" });
            Add(new Source { Name = "M" });
            Add(new Source { Name = "N" });
            Add(new Source { Name = "P" });
            Add(new Source { Name = "Q" });
            Add(new Source { Name = "R" });
            Add(new Source { Name = "S" });
            Add(new Source { Name = "T" });
            Add(new Source { Name = "U" });
            Add(new Source { Name = "V" });
            Add(new Source { Name = "W" });
            Add(new Source { Name = "X" });
            Add(new Source { Name = "Y" });
            Add(new Source { Name = "Z" });

        }
    }
}
