/*
 * Holds one level's terminal code together with that level's position, required length and display
 * name, and accepts a code only when it has exactly the required length.
 */
namespace LanvoTo.WebTime.ViewModels
{
    public class ActivityTerminalCodeViewModel : M3.Presentation.ViewModel.ViewModel
    {
        #region Fields
        string code;
        int worksysLevel;
        int worksysLength;
        string worksysName;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the required length at 0, so only an empty code is accepted until WorksysLength
        /// is set.
        /// </summary>
        public ActivityTerminalCodeViewModel()
        {
        }

        public ActivityTerminalCodeViewModel(int level, int length, string worksysName)
        {
            worksysLevel = level;
            worksysLength = length;
            this.worksysName = worksysName;
        }

        #endregion

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                // A code is kept only when its length matches exactly: with a length of 4, "AB12"
                // is stored while "AB1" is replaced by an empty string. A null value throws
                // NullReferenceException here. The notification fires either way.
                if (value.Length == worksysLength)
                {
                    code = value;
                }
                else
                {
                    code = "";
                }
                RaisePropertyChangedEvent("Code");
            }
        }

        public int WorksysLength
        {
            get { return worksysLength; }
            // Changing the length later does not recheck a code that is already stored.
            set { worksysLength = value; }
        }
        public int WorksysLevel
        {
            get { return worksysLevel; }
            set { worksysLevel = value; }
        }
        public string WorksysName
        {
            get { return worksysName; }
            set { worksysName = value; }
        }
    }
}
