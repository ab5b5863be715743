/*
 * A marker attribute with no members, declared internal and sealed in the PropertyChanged
 * namespace.
 */
namespace PropertyChanged
{
    internal sealed class DoNotNotifyAttribute : System.Attribute
    {
        public DoNotNotifyAttribute()
        {
        }
    }
}
