namespace LanvoTo.WebTime.Bocif {
    using System;
    using System.Collections.Generic;
    
    /// <remarks/>
    public interface IRegistrationService {
        /// <remarks/>
        void CreateRegistration(OrganizationIdentifier oid, System.Nullable<int> terminalSerialNo, Registration registration, ViewPeriod viewPeriod);

        /// <remarks/>
        Registration[] GetRegistrationsForEmployees(OrganizationIdentifier oid, Identifier[] employees, ViewPeriod viewPeriod);

        /// <remarks/>
        Registration[] GetRegistrationsForTerminals(OrganizationIdentifier oid, Identifier[] terminals, ViewPeriod viewPeriod);

        /// <remarks/>
        System.Collections.Generic.Dictionary<Identifier, Registration[]> GetRegistrationsPerEmployee(OrganizationIdentifier oid, Identifier[] employeeIds, ViewPeriod viewPeriod, bool serviceAuthorization);
    }
}
