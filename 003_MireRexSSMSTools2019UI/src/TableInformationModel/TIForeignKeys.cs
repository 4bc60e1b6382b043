/*
 * Describes one column pair of a foreign key: the key's schema and name, the table and column on
 * one side, and the Referentied key, table and column on the other, plus its match option, update
 * rule and delete rule. There is a single ColumnName and a single ReferentiedColumnName per
 * object, so a key over several columns needs one object per column pair, with OrdinalPosition as
 * the field that can tell them apart. All properties pass straight through to their fields without
 * checks.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TIForeignKeys
    {
        private string  _ForeignKeySchema           = null;
        private string  _ForeignKeyName             = null;
        /// <summary>
        /// TableSchema, TableName and ColumnName form one side and the Referentied fields the
        /// other. The class puts no link between the two halves, so keeping them consistent is up
        /// to whoever fills the object.
        /// </summary>
        private string  _TableSchema                = null;
        private string  _TableName                  = null;
        private string  _ColumnName                 = null;
        /// <summary>
        /// The public properties keep the Referentied spelling, so binding paths or reflection
        /// lookups must use it exactly, or they find no property.
        /// </summary>
        private string  _ReferentiedKeySchema       = null;
        private string  _ReferentiedKeyName         = null;
        private string  _ReferentiedTableSchema     = null;
        private string  _ReferentiedTableName       = null;
        private string  _ReferentiedColumnName      = null;
        /// <summary>
        /// MatchOption, UpdateRule and DeleteRule are free text. No enum limits them, so any
        /// string, including null, is accepted and later shown as given.
        /// </summary>
        private string  _MatchOption                = null;
        private string  _UpdateRule                 = null;
        private string  _DeleteRule                 = null;
        /// <summary>
        /// Starts at 0 and accepts any int, so nothing keeps the positions within one key unique or
        /// consecutive.
        /// </summary>
        private int     _OrdinalPosition            = 0;

        //-----------------------------------------------------------------------------------------------------
        public string  ForeignKeySchema
        {
            get { return _ForeignKeySchema; }
            set { _ForeignKeySchema = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  ForeignKeyName
        {
            get { return _ForeignKeyName; }
            set { _ForeignKeyName = value; }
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
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string ReferentiedKeySchema
        {
            get { return _ReferentiedKeySchema; }
            set { _ReferentiedKeySchema = value; }
        }
        
        //-----------------------------------------------------------------------------------------------------
        public string ReferentiedKeyName
        {
            get { return _ReferentiedKeyName; }
            set { _ReferentiedKeyName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string ReferentiedTableSchema
        {
            get { return _ReferentiedTableSchema; }
            set { _ReferentiedTableSchema = value; }
        }
        
        //-----------------------------------------------------------------------------------------------------
        public string ReferentiedTableName
        {
            get { return _ReferentiedTableName; }
            set { _ReferentiedTableName = value; }
        }
        
        //-----------------------------------------------------------------------------------------------------
        public string ReferentiedColumnName
        {
            get { return _ReferentiedColumnName; }
            set { _ReferentiedColumnName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string MatchOption
        {
            get { return _MatchOption; }
            set { _MatchOption = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string UpdateRule
        {
            get { return _UpdateRule; }
            set { _UpdateRule = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string DeleteRule
        {
            get { return _DeleteRule; }
            set { _DeleteRule = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
