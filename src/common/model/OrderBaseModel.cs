/*
 * Extends the shared base model with reversal, recording, modification and document-type columns
 * mapped through ByTable. It also adds computed display properties marked IgnoreCopy. Several of
 * these getters apply one test: an order counts as backfilled when RecordedTime and the inherited
 * CreatedTime are both set and differ. DocumentTypeText and DocumentTypeColor check a set
 * ModifiedTime before that test, then fall back to the DocumentType code. DocumentTypeTextForBd
 * and IsBd use only the backfill test. The getters only read properties, so the order of calls
 * does not matter.
 */
using System;
using ValriRa.common.annotation;
using ValriRa.common.byenum;

namespace ValriRa.common.model
{
    /// <summary>
    /// 收款单，销售出库单基础类
    /// </summary>
    public class OrderBaseModel : BaseModel
    {
        /// <summary>
        /// 红冲（废弃）时间
        /// </summary>
        [ByTable(Column = "rejected_time")]
        public DateTime? RejectedTime { get; set; }

        /// <summary>
        /// 红冲（废弃）用户
        /// </summary>
        [ByTable(Column = "rejected_user")]
        public string RejectedUser { get; set; }

        /// <summary>
        /// 红冲（废弃）备注
        /// </summary>
        [ByTable(Column = "rejected_description")]
        public string RejectedDescription { get; set; }

        /// <summary>
        /// 录单时间
        /// </summary>
        [ByTable(Column = "recorded_time")]
        public DateTime? RecordedTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [ByTable(Column = "modified_time")]
        public DateTime? ModifiedTime { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ByTable(Column = "document_type")]
        public string DocumentType { get; set; }
        /// <summary>
        /// 红冲经手人姓名
        /// </summary>
        public string RejectedEmployeeName { get; set; }

        /// <summary>
        /// 修改经手人姓名
        /// </summary>
        public string ModifiedEmployeeName { get; set; }
        /// <summary>
        /// 备注可与修改经手人共存
        /// </summary>
        [IgnoreCopy]
        public string ModifiedDescription
        {
            get
            {
                // A description counts as empty when it is null or whitespace. If neither a
                // description nor an editor name is present, the result is an empty string, never
                // null.
                if (string.IsNullOrWhiteSpace(Description)
                    && string.IsNullOrWhiteSpace(ModifiedEmployeeName)
                )
                    return string.Empty;
                else if (
                    string.IsNullOrWhiteSpace(ModifiedEmployeeName)
                )
                    return Description;
                else
                    return "(改:" + ModifiedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + " " + ModifiedEmployeeName + ")" + Description;
            }
        }

        /// <summary>
        /// 接口层统一取单据类型
        /// </summary>
        [IgnoreCopy]
        public string DocumentTypeText
        {
            // The checks run in priority order. A modified order gets its label even if it is also
            // backfilled, a return code, or an unknown code.
            get
            {
                if (ModifiedTime.HasValue)
                {
                    return "改";
                }
                else if (
                    RecordedTime.HasValue && CreatedTime.HasValue && RecordedTime.GetValueOrDefault() != CreatedTime.GetValueOrDefault()
                )
                {
                    // Backfilled orders split by code: only HYJS and GSJS get the first label;
                    // every other code gets the second label.
                    if (DocumentType == "HYJS" || DocumentType == "GSJS")
                    {
                        return "期";
                    }
                    else
                        return "补";
                }
                else if (DocumentType == "XT" || DocumentType == "JT")
                {
                    return "退货";
                }
                else
                {
                    // For any other code, the label comes from the enum lookup.
                    var docType = DocumentTypeEnum.FromCode(DocumentType);
                    // An unrecognised code gives null rather than an empty string, unlike
                    // DocumentTypeTextForBd.
                    return (docType == null) ? null : docType.Name;
                }
            }
        }

        /// <summary>
        /// 接口层统一取单据类型
        /// </summary>
        [IgnoreCopy]
        public string DocumentTypeTextForBd
        {
            get
            {
                // Unlike DocumentTypeText, this ignores ModifiedTime. A modified order that is
                // also backfilled still gets a backfill label here.
                if (
                    RecordedTime.HasValue && CreatedTime.HasValue && RecordedTime.GetValueOrDefault() != CreatedTime.GetValueOrDefault()
                )
                {
                    if (DocumentType == "HYJS" || DocumentType == "GSJS")
                    {
                        return "期";
                    }
                    else if (DocumentType == "ZC" || DocumentType == "SR")
                    {
                        return "补";
                    }
                }
                // This is reached when the order is not backfilled, or when it is backfilled but
                // its code is outside HYJS, GSJS, ZC and SR.
                return "";
            }
        }


        /// <summary>
        /// 接口层统一取颜色
        /// </summary>
        [IgnoreCopy]
        public string DocumentTypeColor
        {
            get
            {
                // The color follows the same priority as DocumentTypeText. Modified comes first,
                // then backfilled, then the code.
                if (ModifiedTime.HasValue)
                {
                    return "#BBFF0000";
                }
                else if (
                    RecordedTime.HasValue && CreatedTime.HasValue && RecordedTime.GetValueOrDefault() != CreatedTime.GetValueOrDefault()
                )
                {
                    return "#AB57FA";
                }
                else switch (DocumentType)
                    {
                        // XS and JH return the same value as the default branch, so only XT and JT
                        // get a distinct color.
                        case "XS":
                        case "JH":
                            return "#FFA500";
                        case "XT":
                        case "JT":
                            return "#808080";
                        default:
                            return "#FFA500";
                    }
            }
        }

        /// <summary>
        /// 录单时间显示文本
        /// </summary>
        public string RecordedTimeAsString
        {
            get
            {
                // A null RecordedTime formats as DateTime.MinValue, giving "0001-01-01 00:00:00"
                // instead of an empty string.
                return RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 判断本单是否是补单（录单时间与经方的单据时间不相等）。
        /// 不使用ModifiedTime是因为只需要判断是否需要回传经方，而不是只要修改就回传经方。
        /// </summary>
        [IgnoreCopy]
        public bool IsBd
        {
            get
            {
                // For example, a RecordedTime that matches CreatedTime gives false. So does a null
                // in either value, even if the order was edited.
                if (
                    RecordedTime.HasValue && CreatedTime.HasValue && RecordedTime.GetValueOrDefault() != CreatedTime.GetValueOrDefault()
                )
                {
                    return true;
                }
                return false;
            }
        }
    }
}
