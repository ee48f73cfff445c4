/*
 * Supplies list view column settings; each call returns a new ListColumn.
 */
namespace WSBSystem
{
    public class WSProjectSetting
    {
        public ListColumn GetListViewColumn()
        {
            return new ListColumn();
        }
    }
}
