/*
 * Byte-backed enum naming the four CRUD operations.
 */
namespace MireRex.SSMSTools2019.UI
{
    internal enum CRUDType : byte
    {
        Create,
        Read,
        /// <summary>
        /// Update is pinned to 3, so Delete becomes 4 and 2 stays unused.
        /// </summary>
        Update = 3,
        Delete,
    }
}
