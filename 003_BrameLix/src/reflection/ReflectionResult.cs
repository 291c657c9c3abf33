/*
 * Carries the code and type of a reflection read or write; Success is true only for SUCCESS.
 */
namespace BrameLix.reflection
{
    public class ReflectionResult
    {
        public ReflectionResultCode ResultCode { get; internal set; }
        public ReflectionType ResultType { get; internal set; }

        public bool Success { get => ResultCode == ReflectionResultCode.SUCCESS; }
    }
}
