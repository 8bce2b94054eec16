/*
 * Holds a shared message constant for when no response is found.
 */
namespace SELVOTEC.Common
{
    public static class ApplicationConstants
    {
        public const string NoResponseFound = "No response found.";
    }
}
