// The asynchronous completion types of the WorkShiftService proxy, as wsdl.exe writes them beside it.
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService {

    public delegate void GetWorkShiftsByIdCompletedEventHandler(object sender, GetWorkShiftsByIdCompletedEventArgs e);

    public partial class GetWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventHandler(object sender, GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventArgs e);

    public partial class GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventHandler(object sender, GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventArgs e);

    public partial class GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetWorkShiftsFromWorkPlaceByIdCompletedEventHandler(object sender, GetWorkShiftsFromWorkPlaceByIdCompletedEventArgs e);

    public partial class GetWorkShiftsFromWorkPlaceByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetWorkShiftsFromWorkPlaceByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetWorkShiftsFromWorkPlaceByRefCompletedEventHandler(object sender, GetWorkShiftsFromWorkPlaceByRefCompletedEventArgs e);

    public partial class GetWorkShiftsFromWorkPlaceByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetWorkShiftsFromWorkPlaceByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetWorkShiftsByRefCompletedEventHandler(object sender, GetWorkShiftsByRefCompletedEventArgs e);

    public partial class GetWorkShiftsByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetWorkShiftsByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllWorkShiftsByIdCompletedEventHandler(object sender, GetAllWorkShiftsByIdCompletedEventArgs e);

    public partial class GetAllWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllWorkShiftsByRefCompletedEventHandler(object sender, GetAllWorkShiftsByRefCompletedEventArgs e);

    public partial class GetAllWorkShiftsByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllWorkShiftsByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllPersonsWithChangedWorkShiftsCompletedEventHandler(object sender, GetAllPersonsWithChangedWorkShiftsCompletedEventArgs e);

    public partial class GetAllPersonsWithChangedWorkShiftsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllPersonsWithChangedWorkShiftsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllChangedWorkShiftsByIdCompletedEventHandler(object sender, GetAllChangedWorkShiftsByIdCompletedEventArgs e);

    public partial class GetAllChangedWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllChangedWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllChangedWorkShiftsCompletedEventHandler(object sender, GetAllChangedWorkShiftsCompletedEventArgs e);

    public partial class GetAllChangedWorkShiftsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllChangedWorkShiftsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void DeleteWorkShiftCompletedEventHandler(object sender, DeleteWorkShiftCompletedEventArgs e);

    public partial class DeleteWorkShiftCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal DeleteWorkShiftCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void DeleteWorkShiftsByIdCompletedEventHandler(object sender, DeleteWorkShiftsByIdCompletedEventArgs e);

    public partial class DeleteWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal DeleteWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void DeleteWorkShiftsByRefCompletedEventHandler(object sender, DeleteWorkShiftsByRefCompletedEventArgs e);

    public partial class DeleteWorkShiftsByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal DeleteWorkShiftsByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void SaveWorkShiftByIdCompletedEventHandler(object sender, SaveWorkShiftByIdCompletedEventArgs e);

    public partial class SaveWorkShiftByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal SaveWorkShiftByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void SaveWorkShiftsByIdCompletedEventHandler(object sender, SaveWorkShiftsByIdCompletedEventArgs e);

    public partial class SaveWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal SaveWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

    public delegate void CreateWorkShiftByIdCompletedEventHandler(object sender, CreateWorkShiftByIdCompletedEventArgs e);

    public partial class CreateWorkShiftByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal CreateWorkShiftByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void CreateWorkShiftsByIdCompletedEventHandler(object sender, CreateWorkShiftsByIdCompletedEventArgs e);

    public partial class CreateWorkShiftsByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal CreateWorkShiftsByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public WorkShift[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((WorkShift[])(this.results[0]));
            }
        }
    }

}
