using System;

namespace LanvoTo.WebTime.ViewModels
{
    public class BocifConnection : M3.Presentation.ViewModel.ViewModel
    {
        #region Ctor
        public BocifConnection(M3.Presentation.ViewModel.ViewModel parent) : base(parent) { }
        #endregion

        #region Public Properties

        private string uri;
        public string Uri
        {
            get { return this.uri; }
            set
            {
                this.uri = value;
                RaisePropertyChangedEvent("Uri");
            }
        }

        private string name;

        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        #endregion


        public override bool Equals(object obj)
        {
            // Name is not compared, and a null URI equals only another null URI.
            return (obj is BocifConnection) && StringComparer.InvariantCultureIgnoreCase.Compare(this.uri, ((BocifConnection)obj).uri) == 0;
        }

        public override int GetHashCode()
        {
            return this.uri == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.uri);
        }
    }
}
