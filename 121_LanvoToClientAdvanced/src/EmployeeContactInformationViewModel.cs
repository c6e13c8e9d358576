/*
 * Holds an employee's e-mail address and office and mobile telephone numbers for editing. The
 * constructor copies them out of a ContactInformation. On save, it builds a new Employee that
 * carries only the identifier and the edited contact details, with blank values left out, and
 * passes the update to DoAsyncWork with OnEndSave to run after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using Bocif = LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class EmployeeContactInformationViewModel : EditableViewModel
    {
        /// <summary>
        /// Registered dynamic properties that back EMail, OfficeTelephone and MobileTelephone; the
        /// public properties read and write only through these keys.
        /// </summary>
        private static readonly IDynamicProperty EMailProperty
            = RegisterProperty<string>("EMail", typeof(EmployeeContactInformationViewModel));
        private static readonly IDynamicProperty OfficeTelephoneProperty
            = RegisterProperty<string>("OfficeTelephone", typeof(EmployeeContactInformationViewModel));
        private static readonly IDynamicProperty MobileTelephoneProperty
            = RegisterProperty<string>("MobileTelephone", typeof(EmployeeContactInformationViewModel));
        /// <summary>
        /// Used twice on save: as the sole entry of Employee.Id and, through ToString, as the key
        /// passed to Employees.Update.
        /// </summary>
        private Identifier id;

        public EmployeeContactInformationViewModel(ViewModel parent, Identifier id, ContactInformation contactInfo)
            : base(parent, true)
        {
            this.id = id;
            // A null contactInfo, or a null e-mail or telephone list, leaves the matching
            // properties unset, so they read as null.
            if (contactInfo != null)
            {
                if (contactInfo.Email != null)
                {
                    // Only the first address is shown, and save sends at most this one address
                    // back.
                    EMail = contactInfo.Email.FirstOrDefault();
                }
                if (contactInfo.TelephoneNumber != null)
                {
                    // Takes the first number of each type, and numbers of any other type are
                    // ignored; e.g. [Mobile "070", Office "08", Office "09"] gives Office "08" and
                    // Mobile "070".
                    OfficeTelephone = contactInfo.TelephoneNumber.Where(t => t.Type == TelephoneNumberType.Office).Select(t => t.Number).FirstOrDefault();
                    MobileTelephone = contactInfo.TelephoneNumber.Where(t => t.Type == TelephoneNumberType.Mobile).Select(t => t.Number).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Yields zero, one or two numbers, office first, and skips a null or empty property;
        /// TypeSpecified is set to true so that the Type value counts as set.
        /// </summary>
        private IEnumerable<LanvoTo.WebTime.Bocif.TelephoneNumber> GetTelephoneNumbers()
        {
            if (!string.IsNullOrEmpty(OfficeTelephone))
            {
                yield return new LanvoTo.WebTime.Bocif.TelephoneNumber { Type = LanvoTo.WebTime.Bocif.TelephoneNumberType.Office, TypeSpecified = true, Number = OfficeTelephone };
            }
            if (!string.IsNullOrEmpty(MobileTelephone))
            {
                yield return new LanvoTo.WebTime.Bocif.TelephoneNumber { Type = LanvoTo.WebTime.Bocif.TelephoneNumberType.Mobile, TypeSpecified = true, Number = MobileTelephone };
            }
        }

        /// <summary>
        /// Sends the address and the numbers as the employee's contact information.
        /// </summary>
        protected override void OnBeginSave()
        {
            // A blank EMail becomes an empty array rather than null; e.g. EMail "" with
            // OfficeTelephone "08" sends Email [] and a single Office number.
            var employee = new Employee
            {
                Id = new Identifier[] { id },
                ContactInformation = new ContactInformation
                {
                    Email = string.IsNullOrEmpty(EMail) ? new string[0] : new[] { EMail },
                    TelephoneNumber = GetTelephoneNumbers().ToArray()
                }
            };
            // The update runs for the current view period, and OnEndSave is passed as the step
            // that follows the update.
            DoAsyncWork(() => BocifModel.Current.Employees.Update(employee, id.ToString(), ViewPeriod.Now), () => OnEndSave());
        }

        #region Properties

        public string EMail
        {
            get
            {
                return GetPropertyValue<string>(EMailProperty);
            }
            set
            {
                SetPropertyValue(EMailProperty, value);
            }
        }

        public string OfficeTelephone
        {
            get
            {
                return GetPropertyValue<string>(OfficeTelephoneProperty);
            }
            set
            {
                SetPropertyValue(OfficeTelephoneProperty, value);
            }
        }

        public string MobileTelephone
        {
            get
            {
                return GetPropertyValue<string>(MobileTelephoneProperty);
            }
            set
            {
                SetPropertyValue(MobileTelephoneProperty, value);
            }
        }

        #endregion



    }
}
