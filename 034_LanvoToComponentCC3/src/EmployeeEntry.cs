/*
 * Builds, from a resource-side Employee, the employee record a terminal receives, and keeps the id
 * and sequence number that go with it in list replies. The constructor fills one EmpEntry3Ack_evt.
 * The EmpEntry, EmpEntry2 and EmpEntry3 properties all return that same instance typed as its base
 * classes, so a change made through any of them shows in all three. EmpListEntry builds a new
 * empId/seqNo pair on each read, and equality is left to the record's own comparison.
 */
using System;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using LanvoTo.Component.CC3.FrameTypes;

namespace LanvoTo.Component.CC3
{
    public class EmployeeEntry
    {
        public UInt32 EmpId { get; set; }
        public UInt32 RmId { get; set; }
        public UInt32 SeqNo { get; set; }
      
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }

        private Int32 HashCode { get; set; }
      
        public bool TerminalNeedUpdate { get; set; }
        private EmpEntry3Ack_evt empEntryAck;

        public EmployeeEntry(Employee resourceEmployee, Int32 rmId)
        {
            // Convert.ToUInt32 throws if the internal id value is negative or too large for
            // UInt32.
            EmpId = Convert.ToUInt32(resourceEmployee.Id.ToInternalId().Value);
            RmId = Convert.ToUInt32(rmId);

            empEntryAck = new EmpEntry3Ack_evt();

            empEntryAck.empId = this.EmpId;

            // The setters copy text into fixed-size byte arrays through String2Byte, so text that
            // is too long is cut to one byte less than the array.
            empEntryAck.SetName(MakeFullName(resourceEmployee.Name));
            empEntryAck.SetEmpNo(resourceEmployee.EmployeeNumber);
            empEntryAck.SetCardNo(resourceEmployee.Identification);
            if (!String.IsNullOrEmpty(resourceEmployee.Signature))
            {
                empEntryAck.SetSign(resourceEmployee.Signature);
            }
            else
            {
                // A missing signature becomes four spaces, which fills the five-byte sign field
                // and leaves its last byte zero.
                empEntryAck.SetSign("    ");
            }

            empEntryAck.cardVer = 1;
            empEntryAck.flex = 0;
            empEntryAck.flexTime = 0;
            empEntryAck.overTime = 0;
            empEntryAck.memos = 0;
            empEntryAck.attendance = 0;
            empEntryAck._flgMenu = 0;
            empEntryAck._flgPrice = 0;
            empEntryAck._flgRep = 0;

            // The hash covers only name, card number, employee number and signature, and is taken
            // before seqNo is set.
            this.HashCode = empEntryAck.GetHashCode();

            // SeqNo is the number of whole seconds from 1970-01-01 to the local clock time. For
            // example, 90 seconds past midnight on 1970-01-02 gives 86490. The record carries the
            // same value.
            this.SeqNo = this.Seconds();
            empEntryAck.seqNo = this.SeqNo;

            IsUpdated = true;
        }

        private UInt32 Seconds()
        {
            return (UInt32) DateTime.Now.Subtract(new DateTime(1970,1,1)).TotalSeconds;
        }

        public EmpEntryAck_evt EmpEntry
        {
            get { return this.empEntryAck; }
        }

        public EmpEntry2Ack_evt EmpEntry2
        {
            get { return this.empEntryAck; }
        }
        
        public EmpEntry3Ack_evt EmpEntry3
        {
            get { return this.empEntryAck; }
        }

        public EmplistEntry EmpListEntry
        {
            get {
                    EmplistEntry e = new EmplistEntry()
                    {
                        empId = this.EmpId,
                        seqNo = this.SeqNo
                    };
                    return e;
                }    
        }


        /// <summary>
        /// The last name is required. All three parts are joined by single spaces when all are
        /// present, and first and last are joined when the middle name is missing. Otherwise the
        /// last name is used alone, e.g. an empty first name with "Lee" gives "Lee". With no last
        /// name the method throws ArgumentNullException, which aborts the constructor.
        /// </summary>
        private String MakeFullName(EmployeeName employeeName)
        {
            var firstName = employeeName.FirstName;
            var middleNames = employeeName.MiddleName;
            var lastName = employeeName.LastName;

            if (!String.IsNullOrEmpty(lastName) && !String.IsNullOrEmpty(middleNames) && !String.IsNullOrEmpty(firstName))
            {
                return firstName + " " + middleNames + " " + lastName;
            }
            if (!String.IsNullOrEmpty(lastName) && !String.IsNullOrEmpty(firstName))
            {
                return firstName + " " + lastName;
            }
            if (!String.IsNullOrEmpty(lastName))
            {
                return lastName;
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// Two entries are equal only when both are EmployeeEntry objects whose records compare
        /// equal; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var a = obj as EmployeeEntry;
            return a != null && this.empEntryAck.Equals(a.empEntryAck);
        }
    }
}
