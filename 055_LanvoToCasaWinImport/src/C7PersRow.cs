/*
 * Wraps one employee row and builds a WebTime Employee from it, tagging the identifier with the
 * external system name "C7Pers.C7id". The constructor splits c7namn into last, middle and first
 * names once, while the other getters re-read the row each time. CreateEmployee is stateful: the
 * first call returns a populated employee and marks the row as represented, and every later call
 * returns an employee that carries only the identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class C7PersRow : WebTimeBase
    {
        /// <summary>
        /// False until the first CreateEmployee call; nothing resets it.
        /// </summary>
        private Boolean isFullyRepresented;

        private DataRow dr;

        public C7PersRow(DataRow dr) :
            base("C7Pers.C7id")
        {
            this.isFullyRepresented = false;
            this.dr = dr;

            // Splits on spaces and commas, and adjacent separators produce empty parts. For
            // example, "Last, First" gives ["Last", "", "First"]: three parts, so MiddleName
            // becomes "" and FirstName "First".
            String [] nameParts = Name.Split(' ', ',');
            
            
            FirstName   = String.Empty;
            MiddleName  = String.Empty;
            LastName    = String.Empty;

            // Split always returns at least one element, so this branch always runs; an empty name
            // leaves LastName as "".
            if ( nameParts.Length > 0 )
            {
                LastName = nameParts[0];

                // "Last First" gives two parts and "Last Mid First" three. With four or more
                // parts, the last part becomes FirstName and the parts between are not stored.
                if ( nameParts.Length == 2 )
                {
                    FirstName = nameParts[1];
                }
                else if ( nameParts.Length == 3 )
                {
                    MiddleName = nameParts[1];
                    FirstName  = nameParts[2];
                }
                else if ( nameParts.Length > 1 )
                {
                    // More than three parts: take the last one as first name
                    FirstName = nameParts[nameParts.Length-1];
                }
            }
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public String Name
        {
            get
            {
                return ((String)dr["c7namn"]).Trim();
            }
        }

        public String EmpId
        {
            get
            {
                return ((String)dr["c7id"]).Trim();
            }
        }

        /// <summary>
        /// Returns c7kort only when every character is a digit; a single other character yields "",
        /// and an empty column stays "".
        /// </summary>
        public String EmpIdentification
        {
            get
            {
                String s = ((String)dr["c7kort"]).Trim();

                foreach ( char c in s )
                {
                    if ( !Char.IsDigit(c) )
                        return "";
                }

                return s;
            }
        }

        /// <summary>
        /// An empty c7anstnr becomes "&lt;missing&gt;", which CreateEmployee then uses both as
        /// EmployeeNumber and as the login name.
        /// </summary>
        public String EmpNo
        {
            get
            {
                String s = ((String)dr["c7anstnr"]).Trim();

                if ( s.Equals("") )
                    return "<missing>";

                return s;
            }
        }


        public String Department
        {
            get
            {
                return ((String)dr["c7avd"]).Trim();
            }
        }

        public String CostCenterId
        {
            get
            {
                return ((String)dr["c7kid"]).Trim();
            }
        }

        public String StartDate
        {
            get
            {
                return ((String)dr["c7startdat"]).Trim();
            }
        }

        public String ToDate
        {
            get
            {
                return ((String)dr["c7todate"]).Trim();
            }
        }

        public String From
        {
            get
            {
                return ((String)dr["c7fom"]).Trim();
            }
        }

        public String To
        {
            get
            {
                return ((String)dr["c7tom"]).Trim();
            }
        }

        public String Company
        {
            get
            {
                return ((String)dr["c7ftg"]).Trim();
            }
        }

        public String Contract
        {
            get
            {
                return ((String)dr["c7avtal1"]).Trim();
            }
        }

        public String AttestArea
        {
            get
            {
                return ((String)dr["c7attomr"]).Trim();
            }
        }

        public String TermGrp
        {
            get
            {
                return (String)dr["c7termgrp"];
            }
        }

        public bool IsDeleted
        {
            get
            {
                // Compared without trimming, so only a column holding exactly "9" counts as
                // deleted.
                return ((String)dr["c7delmark"]).Equals("9");
            }
        }

        public String C7TidplanT
        {
            get
            {
                return ((String)dr["c7tidplant"]).Trim();
            }
        }

        public bool IsPlanNOTime
        {
            get
            {
                // True when the trimmed c7tidplant equals "E".
                return this.C7TidplanT.Equals("E");
            }
        }

        public Boolean IsFullyRepresented
        {
            get { return this.isFullyRepresented; }
        }

        public LanvoTo.WebTime.Bocif.Employee CreateEmployee(
            List<LanvoTo.WebTime.Bocif.Permission> globalPermissions)
        {
            // Every call after the first lands here and returns an employee with only Id set;
            // globalPermissions is not read on this path.
            if ( this.IsFullyRepresented )
            {
                LanvoTo.WebTime.Bocif.Employee mostlyEmptyEmployee = new LanvoTo.WebTime.Bocif.Employee();
                mostlyEmptyEmployee.Id = this.CreateExternalIdentifier(this.EmpId);
                // Leave all others fields with NULL;
                mostlyEmptyEmployee.ContactInformation  = null;
                mostlyEmptyEmployee.EmployeeNumber      = null;
                mostlyEmptyEmployee.Employments         = null;
                mostlyEmptyEmployee.Groups              = null;
                mostlyEmptyEmployee.History             = null;
                mostlyEmptyEmployee.Identification      = null;
                mostlyEmptyEmployee.Login               = null;
                mostlyEmptyEmployee.Name                = null;
                mostlyEmptyEmployee.Permissions         = null;
                mostlyEmptyEmployee.PersonalInformation = null;

                return mostlyEmptyEmployee;
            }

            // Set before the employee is built, so if a later step throws, subsequent calls still
            // return only the identifier.
            this.isFullyRepresented = true;

            LanvoTo.WebTime.Bocif.EmployeeHistory his = new LanvoTo.WebTime.Bocif.EmployeeHistory();

            LanvoTo.WebTime.Bocif.Employee emp = new LanvoTo.WebTime.Bocif.Employee();
            emp.Id = this.CreateExternalIdentifier(this.EmpId);
            emp.Name = new EmployeeName(FirstName, MiddleName, LastName);
            // The employee number is the login name. The password comes from the
            // CasaWinInitialPassword app setting, with a fixed fallback when that setting is
            // absent.
            emp.Login = new LanvoTo.WebTime.Bocif.EmployeeLogin(this.EmpNo, ConfigurationManager.AppSettings["CasaWinInitialPassword"] ?? "1234");
            emp.EmployeeNumber = this.EmpNo;
            emp.Identification = this.EmpIdentification;
            emp.PersonalInformation = new PersonalInformation();
            emp.ContactInformation = new ContactInformation();
            // ToArray copies the list, so later changes to globalPermissions do not reach this
            // employee; a null list throws NullReferenceException.
            emp.Permissions = globalPermissions.ToArray();
            emp.Employments = null;
            // History is a fresh, empty EmployeeHistory, while Employments stays null.
            emp.History = his;

            return emp;
        }
    }
}
