/*
 * Declares the class VB_fn, which has no members, in Core_class.
 */
namespace Core_class
{
    class VB_fn
    {
    }
}
