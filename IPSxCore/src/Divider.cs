
/*
 * A Document subtype whose constructors always pass ItemType.Divider upward.
 */
namespace IPSxCore
{
    public class Divider: Document
    {
        internal Divider(): base(ItemType.Divider)
        {

        }
        public Divider(string name): base(name, ItemType.Divider, false)
        {

        }
    }
}
