/*
 * Typed access to named attributes together with their description, and the same with a
 * transaction.
 */
namespace BrameLix.data
{
    public interface IDataAccessInfo : IDataAccess, IDataInfo
    {
    }

    public interface IDataAccessInfoTransaction : IDataAccessInfo, IDataTransaction
    {
    }
}
