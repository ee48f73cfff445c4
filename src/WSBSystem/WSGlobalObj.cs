/*
 * Holds the card collection shared through the WSSystem singleton.
 */
namespace WSBSystem
{
    public class WSGlobalObj
    {
        public WSCardCollection CardCollection = new WSCardCollection();
    }
}
