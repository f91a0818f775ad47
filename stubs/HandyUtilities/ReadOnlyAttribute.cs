// Stand-in for HandyUtilities (an outside utility package, not in this repo): ReadOnlyAttribute,
// which only greys a field out in Unity's inspector; it has no effect at run time.
namespace HandyUtilities
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReadOnlyAttribute : System.Attribute
    {
    }
}
