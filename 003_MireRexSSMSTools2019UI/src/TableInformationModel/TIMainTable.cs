using System;

namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    /// <summary>
    /// The one row of the table's main information.
    /// </summary>
    internal class TIMainTable
    {
        public string   SchemaName  { get; set; }
        public string   TableName   { get; set; }
        public DateTime CreateDate  { get; set; }
        public DateTime ModifyDate  { get; set; }
        public long     RowCount    { get; set; }
    }
}
