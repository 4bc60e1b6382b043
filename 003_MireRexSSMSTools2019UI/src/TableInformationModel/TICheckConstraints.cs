/*
 * Holds one check constraint as plain text: its schema and name, the schema and name of its table,
 * and its clause. Every property reads and writes its field directly with no checks, so null,
 * empty or any other string is stored as given. A new object reports null for all five until they
 * are set.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TICheckConstraints
    {
        private string  _CheckConstraintSchema  = null;
        private string  _CheckConstraintName    = null;
        private string  _TableSchema            = null;
        private string  _TableName              = null;
        /// <summary>
        /// The clause is kept as one opaque string, and nothing here parses or validates it.
        /// </summary>
        private string  _CheckClause            = null;

        //-----------------------------------------------------------------------------------------------------
        public string  CheckConstraintSchema
        {
            get { return _CheckConstraintSchema; }
            set { _CheckConstraintSchema = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  CheckConstraintName
        {
            get { return _CheckConstraintName; }
            set { _CheckConstraintName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  TableSchema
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
        public string  CheckClause
        {
            get { return _CheckClause; }
            set { _CheckClause = value; }
        }
    }
}
