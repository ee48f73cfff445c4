namespace WSBKernel
{
    public enum WCFieldCateID
    {
        WCFCID_NULL = 0,
        WCFCID_Card = 1,
        WCFCID_File = 2,
        WCFCID_DDB = 3
    }

    // A field id holds its category in the high 16 bits and its sequence number in the low 16 bits.
    public enum WCFieldID
    {
        WCFID_NULL = 0,
        WCFID_ID = 0x10001,
        WCFID_ID_UINT64 = 0x10002,
        WCFID_DefaultTitle = 0x10003,
        WCFID_ExtType = 0x10004,
        WCFID_Grade = 0x10005,
        WCFID_LabelID = 0x10006,
        WCFID_File8_Desc = 0x20008,
        WCFID_File12_AddDate = 0x2000C,
        WCFID_File13_DefSource = 0x2000D,
        WCFID_File16_DefAuthor = 0x20010,
        WCFID_File21_ModifyTime = 0x20015
    }
}
