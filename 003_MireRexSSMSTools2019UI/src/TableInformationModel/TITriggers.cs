/*
 * Holds one trigger of a table as ten strings: the table's schema and name, the trigger's name and
 * type, three flags, its events, and its creation and modification dates. No property converts or
 * checks its value, so flags, events and dates stay in whatever text form the caller supplies. A
 * new object reports null for all of them.
 */
#pragma warning disable CS0219


namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    internal class TITriggers
    {
        private string  _TableSchema            = null;
        private string  _TableName              = null;
        private string  _TriggerName            = null;
        private string  _TriggerType            = null;
        /// <summary>
        /// Enabled, IsNotForReplication and IsInteadOf are strings, not booleans, so any code that
        /// tests them has to compare text.
        /// </summary>
        private string  _Enabled                = null;
        private string  _IsNotForReplication    = null;
        private string  _IsInteadOf             = null;
        /// <summary>
        /// A single string, so a trigger that fires on more than one event must have all of them
        /// packed into this one value.
        /// </summary>
        private string  _TriggerEvents          = null;
        /// <summary>
        /// The dates are text, not DateTime. Sorting objects by them orders them character by
        /// character, which matches time order only if every value has the same fixed-width,
        /// year-first format.
        /// </summary>
        private string  _TriggerCreateDate      = null;
        private string  _TriggerModifyDate      = null;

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
        public string  TriggerName
        {
            get { return _TriggerName; }
            set { _TriggerName = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  TriggerType
        {
            get { return _TriggerType; }
            set { _TriggerType = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  IsNotForReplication
        {
            get { return _IsNotForReplication; }
            set { _IsNotForReplication = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  IsInteadOf
        {
            get { return _IsInteadOf; }
            set { _IsInteadOf = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string TriggerEvents
        {
            get { return _TriggerEvents; }
            set { _TriggerEvents = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string  TriggerCreateDate
        {
            get { return _TriggerCreateDate; }
            set { _TriggerCreateDate = value; }
        }

        //-----------------------------------------------------------------------------------------------------
        public string TriggerModifyDate
        {
            get { return _TriggerModifyDate; }
            set { _TriggerModifyDate = value; }
        }
    }
}
