/*
 * Holds one index of a table: the table's schema and name, the index name and type as text, and a
 * fragmentation percentage. The properties store whatever they are given, with no checks.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TIIndexes
    {
        private string  _TableSchema            = null;
        private string  _TableName              = null;
        private string  _IndexName              = null;
        private string  _IndexType              = null;
        /// <summary>
        /// Held as a decimal, so a value such as 12.5 is stored exactly. Nothing limits it to
        /// 0–100, and a new object reports 0, which cannot be told apart from a real reading of 0.
        /// </summary>
        private decimal _FragmentationPercent   = 0;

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
        public string  IndexType
        {
            get { return _IndexType; }
            set { _IndexType = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public  decimal FragmentationPercent
        {
            get { return _FragmentationPercent; }
            set { _FragmentationPercent = value; }
        }
    }
}
