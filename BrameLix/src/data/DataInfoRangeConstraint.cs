namespace BrameLix.data
{  
    public class DataInfoRangeConstraint : DataInfoConstraint
    {
        /// <summary>
        /// MIN VALUE OF DataInfo
        /// </summary>
        public long Min { get; internal set; }
        /// <summary>
        /// MAX VALUE OF DataInfo
        /// </summary>
        public long Max { get; internal set; }
    }
}
