/*
 * Declares an internal class with no members.
 */
namespace InstallAIShieldNet_WPF.Utils
{
    internal class Utility
    {
    }
}
