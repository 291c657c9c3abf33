using System.Collections.Generic;

namespace BrameLix.data
{
    public class DataInfoValuesConstraint : DataInfoConstraint
    {
        /// <summary>
        /// Values of DataInfo Constrait (0, 1,25, 100)
        /// </summary>
        public List<long> Values { get; internal set; }
    }
}
