/*
 * Describes one list column: the field it shows, its width, its alignment and a header name. The
 * name is not among what ListColumn saves, so loaded columns have an empty name until SetName is
 * called.
 */
using System.Windows;

using WSBKernel;

namespace WSBSystem
{
    public class ColumnDefine
    {
        public WCFieldID wcField = WCFieldID.WCFID_NULL;
        public uint uWidth = 0;
        public TextAlignment colAlign = TextAlignment.Left;
        private string m_Name = "";

        public ColumnDefine()
        {
        }

        public ColumnDefine(WCFieldID field, uint width)
        {
            wcField = field;
            uWidth = width;
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        // the column header shows it
        public override string ToString()
        {
            return m_Name;
        }
    }
}
