/*
 * Turns one imported data row into a named rights group. The constructor stores the row and at
 * once builds a CreateRightsGroup named by the trimmed c7id, then adds it to the collection from
 * RightsGroupCollection.GetCollection(). Each private flag property reads one character of the
 * c7behorig string by position. RegistrateRightsGroup grants a RightsAttribute for each flag that
 * is set, so constructing the object is enough to register it.
 */
using System;
using System.Data;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class C7BehorRow
    {
        private DataRow dr;

        public C7BehorRow(DataRow dr)
        {
            this.dr = dr;
            // Runs inside the constructor, so dr must already be assigned; each new instance adds
            // one more group to the collection.
            this.RegistrateRightsGroup();
        }

        public String ID
        {
            get
            {
                // Trimmed, so a padded value such as "AB  " gives the group ID "AB"; the direct
                // cast throws if the column holds DBNull.
                return ((String)dr["c7id"]).Trim();
            }
        }

        private String Behorig
        {
            get
            {
                // The flag properties below index this string from zero, so it must be at least
                // 126 characters long or reading position 125 throws.
                return (String)dr["c7behorig"];
            }
        }

        private Boolean AttestGranted
        {
            get { return this.Behorig[1] == '1'; }
        }

        private Boolean ResetPayrollGranted
        {
            get { return this.Behorig[125] == '1'; }
        }

        private Boolean ApproveGranted
        {
            get { return this.Behorig[76] == '1'; }
        }

        private Boolean ViewEmployee
        {
            get
            {
                // Position 18 is a level, not a yes/no flag: '1' is view only, '2' adds edit and
                // '3' adds create; for example '2' makes ViewEmployee and EditEmployee true and
                // CreateEmployee false.
                char tmp = this.Behorig[18];
                return tmp == '1' || tmp == '2' || tmp == '3';
            }
        }

        private Boolean EditEmployee
        {
            get
            {
                char tmp = this.Behorig[18];
                return tmp == '2' || tmp == '3';
            }
        }

        private Boolean CreateEmployee
        {
            get
            {
                char tmp = this.Behorig[18];
                return tmp == '3';
            }
        }

        private Boolean ChangeEmpNo
        {
            get
            {
                char tmp = this.Behorig[21];
                // The field-level change rights count only when the level at position 18 is '2' or
                // '3', so a '1' here together with level '1' grants nothing.
                return tmp == '1' && (this.CreateEmployee || this.EditEmployee);
            }
        }

        private Boolean ChangeName
        {
            get
            {
                char tmp = this.Behorig[22];

                return tmp == '1' && (this.CreateEmployee || this.EditEmployee);
            }
        }

        private Boolean ChangeIdentification
        {
            get
            {
                char tmp = this.Behorig[23];

                return tmp == '1' && (this.CreateEmployee || this.EditEmployee);
            }
        }

        private Boolean ChangePassword
        {
            get
            {
                char tmp = this.Behorig[37];

                return tmp == '1' && (this.CreateEmployee || this.EditEmployee);
            }
        }

        private void RegistrateRightsGroup()
        {
            RightsGroupCollection rightsGroupCollection = RightsGroupCollection.GetCollection();
            CreateRightsGroup rightsGroup = new CreateRightsGroup(ID);

            // The group is added before any grants; the grants below are then set on the same
            // rightsGroup reference.
            rightsGroupCollection.Add(rightsGroup);

            if ( this.AttestGranted )
                rightsGroup.AddGranted(RightsAttribute.Attest_Attest);

            if ( this.ApproveGranted )
            {
                // One flag grants both approving and withdrawing approval.
                rightsGroup.AddGranted(RightsAttribute.Attest_Approve);
                rightsGroup.AddGranted(RightsAttribute.Attest_WithdrawApproval);
            }

            if ( this.ViewEmployee )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_Read);
                rightsGroup.AddGranted(RightsAttribute.Employee_ReadHistory);
                rightsGroup.AddGranted(RightsAttribute.Employee_ReadHistory);
                rightsGroup.AddGranted(RightsAttribute.Employee_ReadDetails);
            }

            if ( this.EditEmployee )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_UpdateDetails);
            }

            if ( this.CreateEmployee )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_Create);
            }
            
            if ( this.ChangeEmpNo )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_UpdateEmployeeNumber);
            }

            if ( this.ChangeName )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_UpdateName);
            }

            if ( this.ChangeIdentification )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_UpdateIdentification);
            }

            if ( this.ChangePassword )
            {
                rightsGroup.AddGranted(RightsAttribute.Employee_UpdateLogin);
            }
        }
    }
}
