/*
 * Loads and saves the list's columns as text in the card database's Setting table under one name.
 * Example: a title column 120 wide and aligned left is saved as "65539,120,0", from 0x10003 and
 * TextAlignment.Left. A missing setting reads as empty and gives no columns. A line without three
 * numbers makes Parse throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

using WSBKernel;

namespace WSBSystem
{
    // The list's columns, kept in the current project's setting as one "field,width,alignment" line a column.
    public class ListColumn
    {
        private const string SETTING_NAME = "ListViewColumn";

        public List<ColumnDefine> GetDispaly()
        {
            List<ColumnDefine> columns = new List<ColumnDefine>();
            string setting = WSSystem.GetSystem().GetDB().GetSetting(WSSystem.GetSystem().GetCurrProject().DBID, SETTING_NAME);
            foreach (string line in setting.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = line.Split(',');
                ColumnDefine column = new ColumnDefine((WCFieldID)int.Parse(values[0]), uint.Parse(values[1]));
                column.colAlign = (TextAlignment)int.Parse(values[2]);
                columns.Add(column);
            }
            return columns;
        }

        public void SaveDispaly(List<ColumnDefine> columns)
        {
            StringBuilder setting = new StringBuilder();
            foreach (ColumnDefine column in columns)
            {
                // Each line ends with a newline, and reading splits on newlines and drops empty
                // entries, so the trailing one adds no column.
                setting.Append((int)column.wcField + "," + column.uWidth + "," + (int)column.colAlign + "\n");
            }
            WSSystem.GetSystem().GetDB().SaveSetting(WSSystem.GetSystem().GetCurrProject().DBID, SETTING_NAME, setting.ToString());
        }
    }
}
