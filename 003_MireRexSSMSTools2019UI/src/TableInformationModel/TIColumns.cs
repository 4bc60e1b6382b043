/*
 * Carries the description of one table column: its name, data type, default value, three flags and
 * an ordinal position. IsNullable, IsIdentity and IsComputed are strings, not booleans, so
 * whatever text the caller assigns is kept and must be compared as text, because nothing converts
 * it. Each property is a direct pass-through to its field with no validation.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TIColumns
    {
        private string  _ColumnName     = null;
        private string  _DataType       = null;
        private string  _IsNullable     = null;
        private string  _IsIdentity     = null;
        private string  _IsComputed     = null;
        /// <summary>
        /// Null until set, so a column that has no default and one that was never filled in look
        /// alike.
        /// </summary>
        private string  _DefaultValue   = null;
        /// <summary>
        /// Defaults to 0 and accepts any int, so a new object cannot be told apart from one set to
        /// 0, and negative values are stored unchanged.
        /// </summary>
        private int     _OrdinalPosition = 0;

        //-----------------------------------------------------------------------------------------------------
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string IsNullable
        {
            get { return _IsNullable; }
            set { _IsNullable = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string IsIdentity
        {
            get { return _IsIdentity; }
            set { _IsIdentity = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string IsComputed
        {
            get { return _IsComputed; }
            set { _IsComputed = value; }
        }
    }
}
