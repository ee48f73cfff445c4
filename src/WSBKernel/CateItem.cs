/*
 * A category with a string id and a display name; ToString gives the name, so lists show it.
 */
namespace WSBKernel
{
    public class CateItem
    {
        public string ID = "";
        public string Name = "";

        public CateItem()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
