/*
 * Declares middleman, a class with no members.
 */
namespace Policies_UpdationModule
{
    class middleman
    {
    }
}
