/*
 * Remembers the last caption seen for one document, keyed by a hash of its path, and reports
 * caption changes through a static event that all instances share.
 */
namespace MireRex.SSMSTools2019.Tabs
{
    internal class TabTitle
    {
        private string _currentTitle;
        private int _fileHash = 0;



        internal TabTitle(int FileHash, string CurrentTitle)
        {
            this.FileHash = FileHash;
            this.CurrentTitle = CurrentTitle;
        }



        internal string CurrentTitle
        {
            get
            {
                return _currentTitle;
            }
            set
            {
                _currentTitle = value;
            }
        }

        internal int FileHash
        {
            get
            {
                return _fileHash;
            }
            set
            {
                _fileHash = value;
            }
        }



        /// <summary>
        /// Uses ordinal string inequality; a null caption counts as changed against any stored
        /// non-null caption.
        /// </summary>
        internal bool IsTitleUpdated(string Title)
		{
            return CurrentTitle != Title;
		}

        /// <summary>
        /// Raises TextChange with the old caption before storing the new one, so handlers see both.
        /// Handlers run on the calling thread.
        /// </summary>
        internal void LaunchEvent(string Title)
		{
            if (TextChange != null)
			{
                TextChange(this, FileHash, CurrentTitle, Title);
            }
            
            CurrentTitle = Title;
        }



        internal delegate void TextChangeHandler(object Sender, int FileHash, string PreviousText, string CurrentText);
        /// <summary>
        /// Static, so every subscriber is notified for every tab and has to use FileHash to tell
        /// the tabs apart.
        /// </summary>
        internal static event TextChangeHandler TextChange;
    }
}
