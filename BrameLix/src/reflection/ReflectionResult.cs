/*
 * Carries the code and type of a reflection read or write; Success is true only for OK with a
 * member of the right type found.
 */
namespace BrameLix.reflection
{
    public class ReflectionResult
    {
        public ReflectionResultCode ResultCode { get; internal set; }
        public ReflectionType ResultType { get; internal set; }

        public bool Success { get => ResultCode == ReflectionResultCode.OK && ResultType != ReflectionType.NOT_FOUND; }
    }
}
