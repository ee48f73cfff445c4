namespace WSBKernel
{
    public enum WCLabelID
    {
        WCL_MyCard = 0,
        WCL_ShareDirExchange = 1,
        WCL_NameCardExchange = 2
    }

    // Every label has a root and a Recycle Bin category: their id is the label in the high bits and the kind in the low byte.
    public class WCSpecCategory
    {
        private const string SPEC_PREFIX = "WCSpec_";
        private const uint SPEC_ROOT = 1;
        private const uint SPEC_RECYCLE = 2;

        public static uint GetRoot(WCLabelID label)
        {
            return ((uint)label << 8) | SPEC_ROOT;
        }

        public static uint GetRecycle(WCLabelID label)
        {
            return ((uint)label << 8) | SPEC_RECYCLE;
        }

        public static string ConvertID2String(uint id)
        {
            return SPEC_PREFIX + id.ToString();
        }

        public static bool IsRoot(string id)
        {
            return GetKind(id) == SPEC_ROOT;
        }

        public static bool IsRecycle(string id)
        {
            return GetKind(id) == SPEC_RECYCLE;
        }

        private static uint GetKind(string id)
        {
            uint uID;
            if (id != null && id.StartsWith(SPEC_PREFIX) && uint.TryParse(id.Substring(SPEC_PREFIX.Length), out uID))
                return uID & 0xFF;
            return 0;
        }
    }
}
