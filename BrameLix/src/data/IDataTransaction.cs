/*
 * Commits or rolls back pending changes; Changes pairs two values per name.
 */
using System;
using System.Collections.Generic;

namespace BrameLix.data
{
    public interface IDataTransaction
    {
        void commit();
        void rollback();
        bool IsChanged { get; }
        Dictionary<string, Tuple<object, object>> Changes { get; }
    }
}
