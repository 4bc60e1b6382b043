/*
 * Describes one column inside an index, identified by table schema, table name and index name,
 * along with the column name, two text fields IncludedColumn and ColumnOrder, and an ordinal
 * position. An index over several columns is therefore several objects that share the three
 * identifying strings and differ in ColumnName. Every property is a plain get/set on its field
 * with no validation.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TIIndexesColumns
    {
        private string  _TableSchema        = null;
        private string  _TableName          = null;
        private string  _IndexName          = null;
        private string  _ColumnName         = null;
        /// <summary>
        /// IncludedColumn and ColumnOrder are strings, so their values are kept exactly as
        /// supplied, and nothing here interprets them.
        /// </summary>
        private string  _IncludedColumn     = null;
        private string  _ColumnOrder        = null;
        /// <summary>
        /// 0 on a new object. Any int is stored, so the order among the columns of one index
        /// depends entirely on whoever sets it.
        /// </summary>
        private int     _OrdinalPosition    = 0;

        //-----------------------------------------------------------------------------------------------------
        public string  TableSchema
        {
            get { return _TableSchema; }
            set { _TableSchema = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }


        //-----------------------------------------------------------------------------------------------------
        public string  IndexName
        {
            get { return _IndexName; }
            set { _IndexName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }


        //-----------------------------------------------------------------------------------------------------
        public string  IncludedColumn
        {
            get { return _IncludedColumn; }
            set { _IncludedColumn = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  ColumnOrder
        {
            get { return _ColumnOrder; }
            set { _ColumnOrder = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition=value; }
        }
    }
}
