using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    /// <summary>
    /// Every duration here is an XML duration string made with XmlConvert, and it must be parsed
    /// back with XmlConvert.ToTimeSpan.
    /// </summary>
    [Serializable]
    public class RegistrationOptionsXMLCoded
    {
        /// <summary>
        /// Minimiavstånd mellan registreringar efter sammanslagning med IdentityInterval. Om avståndet blir mindre är därför tas bort.
        /// </summary>
        public String MinimumTimeBetweenRegistrations;

        /// <summary>
        /// Maximi omfång bakåt i tiden för att registreringar vid betraktelsepunkten skall räknas som ett intervall.
        /// </summary>
        public String RangeBeforeInterval;

        /// <summary>
        /// Maximi omfång framåt i tiden för att registreringar vid betraktelsepunkten skall räknas som ett intervall.
        /// </summary>
        public String RangeAfterInterval;

        /// <summary>
        /// Bestämmer antalet timmar som en registrering får gälla utan avbrott.
        /// </summary>
        public String RangeAfterRegistration;

        /// <summary>
        /// Flagga som visar att tiden innan första registrering skall läggas till som rastid. Inluderas i tiden.
        /// </summary>
        public bool ActivateCalcFromFirstWP;
        
    }
}
