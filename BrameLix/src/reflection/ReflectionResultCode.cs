/*
 * Outcome codes for a lookup by name: success, missing name, or failed set.
 */
namespace BrameLix.reflection
{
    public enum ReflectionResultCode
    {
        OK,
        ERROR_NOT_FOUND,
        ERROR_SET_VALUE
    }
}
