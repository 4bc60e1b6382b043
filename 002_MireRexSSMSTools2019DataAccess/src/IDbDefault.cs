using System.Collections.Generic;
namespace MireRex.SSMSTools2019.DataAccess {
    /// <summary>
    /// A class that DbController fills: its mapped fields, in the order DbController reads them.
    /// </summary>
    public interface IDbDefault {
        List<DbFieldAttribute> SelectFields { get; set; }
    }
}
