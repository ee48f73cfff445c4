/*
 * Wraps a field's string value: Name and ToString return it, and ToValue parses it as a uint,
 * giving 0 when it does not parse. The static helpers split a field id, so 0x2000C gives category
 * 2 (WCFCID_File) and sequence 12.
 */
namespace WSBKernel
{
    public class WSField
    {
        private string m_Value;

        public WSField(string value)
        {
            m_Value = value;
        }

        public string Name
        {
            get { return m_Value; }
        }

        public override string ToString()
        {
            return m_Value;
        }

        public uint ToValue()
        {
            uint uValue;
            uint.TryParse(m_Value, out uValue);
            return uValue;
        }

        public static WCFieldCateID GetCateID(WCFieldID id)
        {
            return (WCFieldCateID)((int)id >> 16);
        }

        public static int GetFieldSeq(WCFieldID id)
        {
            return (int)id & 0xFFFF;
        }
    }
}
