/*
 * Says how a name was resolved: field, property, array, or not found.
 */
namespace BrameLix.reflection
{

    public enum ReflectionType
    {
        NOT_FOUND,
        FIELD,
        PROPERTY,
        ARRAY
    }
}
