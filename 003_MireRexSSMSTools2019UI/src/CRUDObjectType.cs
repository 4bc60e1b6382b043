/*
 * Byte-backed enum naming kinds of database objects.
 */
namespace MireRex.SSMSTools2019.UI
{
    internal enum CRUDObjectType : byte
    {
        View,
        Function,
        /// <summary>
        /// Explicit 3 leaves value 2 unused; View is 0, Function 1.
        /// </summary>
        Procedure = 3,
    }
}
