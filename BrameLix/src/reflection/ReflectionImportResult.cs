/*
 * Summarises a settings import: whether defaults were available, and which attribute names loaded,
 * were missing, were unknown or failed.
 */
using System.Collections.Generic;

namespace BrameLix.reflection
{
    public class ReflectionImportResult
    {
        public bool DefaultsAvailable { get; internal set; }

        public List<string> Loaded { get; internal set; }

        public List<string> Missing { get; internal set; }

        public List<string> Unknown { get; internal set; }

        public List<string> Errors { get; internal set; }

    }
}
