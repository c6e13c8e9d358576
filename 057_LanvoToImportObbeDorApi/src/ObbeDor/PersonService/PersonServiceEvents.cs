// The asynchronous completion types of the PersonService proxy, as wsdl.exe writes them beside it.
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {

    public delegate void GetPersonsCompletedEventHandler(object sender, GetPersonsCompletedEventArgs e);

    public partial class GetPersonsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the values of the finished call. Element 0 is the return value that Result
        /// exposes.
        /// </summary>
        private object[] results;

        internal GetPersonsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            // Exception, cancellation and user state go to the base class. Only the raw results
            // are kept here.
            this.results = results;
        }

        public Person[] Result {
            get {
                // RaiseExceptionIfNecessary throws when the call failed or was cancelled, so no
                // cast happens on a failed call.
                this.RaiseExceptionIfNecessary();
                // A null element gives a null array rather than an error.
                return ((Person[])(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Handlers receive the proxy as sender and read the outcome from the args below.
    /// </summary>
    public delegate void GetAllPersonsCompletedEventHandler(object sender, GetAllPersonsCompletedEventArgs e);

    public partial class GetAllPersonsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        /// <summary>
        /// Internal, so only code in this assembly, such as the proxy, creates these args.
        /// </summary>
        internal GetAllPersonsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person[] Result {
            get {
                // Reading Result on a failed or cancelled call throws here instead of returning
                // stale data.
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllEmployedPersonsCompletedEventHandler(object sender, GetAllEmployedPersonsCompletedEventArgs e);

    public partial class GetAllEmployedPersonsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Same layout: one slot per call, with the returned array at element 0.
        /// </summary>
        private object[] results;

        internal GetAllEmployedPersonsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person[] Result {
            get {
                // A failed or cancelled call throws before results is read.
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetChangedPersonsCompletedEventHandler(object sender, GetChangedPersonsCompletedEventArgs e);

    public partial class GetChangedPersonsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// As above, the base class keeps the error and cancellation state that the check below
        /// reads.
        /// </summary>
        private object[] results;

        internal GetChangedPersonsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person[] Result {
            get {
                // The check comes before the cast, so a failed call whose results may be empty
                // never reaches the indexer.
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetEmploymentByIdCompletedEventHandler(object sender, GetEmploymentByIdCompletedEventArgs e);

    public partial class GetEmploymentByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetEmploymentById.
        /// </summary>
        private object[] results;

        internal GetEmploymentByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// This operation also returns a Person array, not a single Person.
        /// </summary>
        public Person[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetEmploymentByRefCompletedEventHandler(object sender, GetEmploymentByRefCompletedEventArgs e);

    public partial class GetEmploymentByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetEmploymentByRef.
        /// </summary>
        private object[] results;

        internal GetEmploymentByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same shape as the ById variant: a Person array at element 0.
        /// </summary>
        public Person[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Person[])(this.results[0]));
            }
        }
    }

    public delegate void GetPersonByIdCompletedEventHandler(object sender, GetPersonByIdCompletedEventArgs e);

    public partial class GetPersonByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// From here on, some operations return one Person rather than an array.
        /// </summary>
        private object[] results;

        internal GetPersonByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Casts element 0 to a single Person. A null element gives null.
                return ((Person)(this.results[0]));
            }
        }
    }

    public delegate void GetChangedPersonByIdCompletedEventHandler(object sender, GetChangedPersonByIdCompletedEventArgs e);

    public partial class GetChangedPersonByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetChangedPersonById.
        /// </summary>
        private object[] results;

        internal GetChangedPersonByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Returns one Person, after the same failure check.
                return ((Person)(this.results[0]));
            }
        }
    }

    public delegate void GetPersonByRefCompletedEventHandler(object sender, GetPersonByRefCompletedEventArgs e);

    public partial class GetPersonByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetPersonByRef.
        /// </summary>
        private object[] results;

        internal GetPersonByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person Result {
            get {
                this.RaiseExceptionIfNecessary();
                // One Person, or null when the element is null.
                return ((Person)(this.results[0]));
            }
        }
    }

    public delegate void GetChangedPersonByRefCompletedEventHandler(object sender, GetChangedPersonByRefCompletedEventArgs e);

    public partial class GetChangedPersonByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetChangedPersonByRef.
        /// </summary>
        private object[] results;

        internal GetChangedPersonByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Person Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Same single-Person cast as the ById form.
                return ((Person)(this.results[0]));
            }
        }
    }

    public delegate void DeletePersonByIdCompletedEventHandler(object sender, DeletePersonByIdCompletedEventArgs e);

    public partial class DeletePersonByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// The delete, update, create and password operations below return an int.
        /// </summary>
        private object[] results;

        internal DeletePersonByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Unboxing needs a boxed int at element 0. A null element throws
                // NullReferenceException here.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void DeletePersonByRefCompletedEventHandler(object sender, DeletePersonByRefCompletedEventArgs e);

    public partial class DeletePersonByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for DeletePersonByRef.
        /// </summary>
        private object[] results;

        internal DeletePersonByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Same unboxing rule: element 0 must be a boxed int.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void UpdatePersonCompletedEventHandler(object sender, UpdatePersonCompletedEventArgs e);

    public partial class UpdatePersonCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for UpdatePerson.
        /// </summary>
        private object[] results;

        internal UpdatePersonCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Unboxes the int result after the failure check.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void CreatePersonCompletedEventHandler(object sender, CreatePersonCompletedEventArgs e);

    public partial class CreatePersonCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for CreatePerson.
        /// </summary>
        private object[] results;

        internal CreatePersonCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // The int result is unboxed from element 0.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void UpdatePasswordByIdCompletedEventHandler(object sender, UpdatePasswordByIdCompletedEventArgs e);

    public partial class UpdatePasswordByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for UpdatePasswordById.
        /// </summary>
        private object[] results;

        internal UpdatePasswordByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Unboxes the int result. Failure or cancellation throws first.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void UpdatePasswordByRefCompletedEventHandler(object sender, UpdatePasswordByRefCompletedEventArgs e);

    public partial class UpdatePasswordByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for UpdatePasswordByRef.
        /// </summary>
        private object[] results;

        internal UpdatePasswordByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Same int unboxing as the ById form.
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void GetPersonFactorByIdCompletedEventHandler(object sender, GetPersonFactorByIdCompletedEventArgs e);

    public partial class GetPersonFactorByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// The last two operations return a PersonFactor array.
        /// </summary>
        private object[] results;

        internal GetPersonFactorByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public PersonFactor[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Casts element 0 to PersonFactor[], which is null if the element is null.
                return ((PersonFactor[])(this.results[0]));
            }
        }
    }

    public delegate void GetPersonFactorByRefCompletedEventHandler(object sender, GetPersonFactorByRefCompletedEventArgs e);

    public partial class GetPersonFactorByRefCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the raw results for GetPersonFactorByRef.
        /// </summary>
        private object[] results;

        internal GetPersonFactorByRefCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public PersonFactor[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Same check and cast as the ById form.
                return ((PersonFactor[])(this.results[0]));
            }
        }
    }

}
