/*
 * Maps kernel field and label identifiers to the English captions shown to users, with a fallback
 * when an identifier has no caption of its own.
 */
using WSBKernel;

namespace WSBSystem
{
    public class WSDisplayCard
    {
        public string FieldName(WCFieldID id)
        {
            switch (id)
            {
                // Both ID forms share one caption.
                case WCFieldID.WCFID_ID:
                case WCFieldID.WCFID_ID_UINT64:
                    return "ID";
                case WCFieldID.WCFID_DefaultTitle:
                    return "Title";
                case WCFieldID.WCFID_ExtType:
                    return "Type";
                case WCFieldID.WCFID_Grade:
                    return "Grade";
                case WCFieldID.WCFID_LabelID:
                    return "Label";
                case WCFieldID.WCFID_File8_Desc:
                    return "Description";
                case WCFieldID.WCFID_File12_AddDate:
                    return "Date Added";
                case WCFieldID.WCFID_File13_DefSource:
                    return "Source";
                case WCFieldID.WCFID_File16_DefAuthor:
                    return "Author";
                case WCFieldID.WCFID_File21_ModifyTime:
                    return "Modified";
            }
            // A field without a caption shows its enum member name, so a newly added field still
            // gets a non-empty caption.
            return id.ToString();
        }

        public string LabelName(WCLabelID label)
        {
            switch (label)
            {
                case WCLabelID.WCL_ShareDirExchange:
                    return "Shared Folder Exchange";
                case WCLabelID.WCL_NameCardExchange:
                    return "Name Card Exchange";
            }
            // Every label other than the two exchange labels, unknown values included, falls under
            // this caption.
            return "My Cards";
        }
    }
}
