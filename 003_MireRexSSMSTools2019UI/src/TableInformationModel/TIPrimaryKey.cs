/*
 * Holds one column of a primary key: the key's schema and name (as PimaryKeySchema and
 * PimaryKeyName), the table's schema and name, the column name and an ordinal position. With one
 * ColumnName per object, a composite key needs one object per column. All six properties read and
 * write their fields directly and accept any value.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TIPrimaryKey
    {
        /// <summary>
        /// Binding paths and any reflection lookup must use the PimaryKey spelling exactly as it
        /// stands, or the lookup finds no property.
        /// </summary>
        private string  _PimaryKeySchema    = null;
        private string  _PimaryKeyName      = null;
        private string  _TableSchema        = null;
        private string  _TableName          = null;
        private string  _ColumnName         = null;
        /// <summary>
        /// 0 until set. Nothing checks that the value is positive or unique within a key.
        /// </summary>
        private int     _OrdinalPosition    = 0;

        //-----------------------------------------------------------------------------------------------------
        public string PimaryKeySchema
        {
            get { return _PimaryKeySchema; }
            set { _PimaryKeySchema = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string PimaryKeyName
        {
            get { return _PimaryKeyName; }
            set { _PimaryKeyName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string TableSchema
        {
            get { return _TableSchema; }
            set { _TableSchema = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
