using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Data;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Overtime.Base
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class OvertimeBaseRule
    {
    }

    /// <summary>
    /// Serialization root for one overtime rule: the header settings plus the lists of intervals,
    /// excluded subtypes, relative ranges and reason codes. Any of the arrays may be null when the
    /// XML leaves them out.
    /// </summary>
    public class OvertimeRuleConfiguration
    {
        public int dummyId;
        public OvertimeRuleConfigurationHeader Header;
        public OvertimeRuleInterval[] Intervals;
        public OvertimeRuleIntervalSubtypeToExclude[] ExcludeIntervalSubtypes;
        public OvertimeRelativeRuleInterval[] IntervalsRelative;
        public IsolatedReason[] IsolatedReasons;
        public ReasonCode2Attribute[] ReasonCodeAttributes;
    }

    public class OvertimeRuleConfigurationHeader
    {
        public String Description;
        //<!--descrizione della norma-->
        public int? IntervalSubTypeIdPlannedAttendance;
        //<!--id del sottotipo da cercare nel period fascia pianificata-->
        public int? IntervalSubTypeIdAttendance;
        //<!--id del sottotipo da cercare nelle fascie di presenza-->
        public int? IntervalSubTypeIdFullTime;
        //<!--id del sottotipo da cercare nelle fascie di full time (es. presenza a 8 ore giornaliere)-->
        public int? IntervalSubTypeIdStaggeredWorkingHours;
        //<!--id del sottotipo da cercare nelle fascie di sfalsamento orario-->
        public bool StaggeredWorkingHoursOnlyWithReasonCode;
        //<!--l'intervallo deve produrre straordinario solo se riferito a motivazione attività/tempo/sfalsamenti, e solo se il motivo presente è contrassegnato come tale-->
        public bool IsRoundingActive;
        //<!--indica se la modalità di arrotondamento è attiva oppure no-->
        public bool IsRoundByPartActive;
        //<!--indica se l'intervallo di straordinario intersecato a un'unità intera deve essere considerato già entro il primo minuto di straordinario-->
        public bool IsRoundUp;
        //<!--se l'arrotondamento è attivo, indica se in caso di minuti pari a 7.5 bisogna arrotondare a 15 oppure a 0-->
        public bool IsRoundClosest;
        /// <summary>
        /// Stored as an XML-coded duration string rather than a number, so it has to be parsed as a
        /// duration before it can be compared with overtime minutes.
        /// </summary>
        public string xmlCodedMinutes;
        //<!--se dev'essere trasferito un valore minimo di straordinario, questo può essere impostato. Gli intervalli saranno emessi soltanto se questo minimo viene raggiunto-->
        public int? IntervalSubTypeIdTransfer;
        //<!--filtro facoltativo (se non impostato viene assunto 0): se indicato maggiore di zero, una valorizzazione verranno trasferite soltanto gli intervalli con questa proprietà (ol, bankhours, bonus, night...)-->
        public bool checkReasonCodeForRounding;
        public bool emitOvertimeIntervalsIfReasonMatched;
        //<!--viene emesso straordinario solo se il motivo corrente è stato emesso. Es.: se viene trovato il motivo 10 ufficio e i minuti sono documentati con Overtime-->
        public int? IntervalIdOvertimeRounding;
        //<!--sottotipo per fasce di straordinario da inserire in mensa se non ci sono ore nette ma è presente l'attributo noround con minuti valorizzati-->
        public int? IntervalSubTypeIdTransfer2;
        //<!--secondo sottotipo opzionale (se non impostato a zero) da emettere nel caso di valore positivo-->
        public string xmlCodedThresholdValue;
        //<!--durata minima nel caso in cui sia definito il secondo range di trasferimento se l'intervallo è compreso tra questo valore e IntervalSubTypeIdTransfer2 va messo in 2, se eccede va in 1 (altrimenti niente-->
        public int? IntervalSubTypeIdThresholdTransfer;
    }

    public class OvertimeRuleInterval
    {
        public int dummyId;
        public DateSet condition;
        public int? IntervalSubTypeIdPlannedAttendance;
    }

    public class OvertimeRuleIntervalSubtypeToExclude
    {
        public int dummyId;
        public int? IntervalSubTypeId;
    }

    public class OvertimeRelativeRuleInterval
    {
        public int? dummyId;
        //<!--utilizzato dalla nuova interfaccia di debug per identificare le righe di dettaglio sulla tabella-->
        public PRITANEX.Shared.DateSet.DateSet condition;
        /// <summary>
        /// Read through the Range constructor, which parses d0 and d1 as XML durations.
        /// </summary>
        public RangeXmlCoded range;
        //<!--range di durata giornaliera per l'applicazione di questa fascia di straordinario-->
        public int? IntervalSubTypeIdOvertime;
        //<!--id del sottotipo del nuovo intervallo da emettere-->
    }

    /// <summary>
    /// Keeps the daily duration range as raw XML duration strings; the Range constructor converts
    /// them to TimeSpan values.
    /// </summary>
    public class RangeXmlCoded
    {
        public string d0;
        public string d1;
    }

    public class Range
    {
        public TimeSpan D0 { get; set; }
        public TimeSpan D1 { get; set; }

        public Range()
        {
        }

        /// <summary>
        /// D0 and D1 are parsed independently, so nothing here checks that D0 is not greater than
        /// D1.
        /// </summary>
        public Range(RangeXmlCoded xmlCoded)
        {
            // XmlConvert.ToTimeSpan expects an ISO 8601 duration such as "PT8H30M" (8 h 30 min); a
            // plain "08:30" string or a null field makes this constructor throw, so d0 and d1 must
            // both be set in that form before building a Range.
            D0 = System.Xml.XmlConvert.ToTimeSpan(xmlCoded.d0);
            D1 = System.Xml.XmlConvert.ToTimeSpan(xmlCoded.d1);
        }
    }

    public class IsolatedReason
    {
        public int? dummyId;
        public int? reasonId;
    }

    public class ReasonCode2Attribute
    {
        public int? dummyId;
        public int? reasonId;
        public ReasonCodeAttribute attribute;
    }

    /// <summary>
    /// Serialized by member name, so renaming a member breaks existing configurations.
    /// </summary>
    public enum ReasonCodeAttribute
    {
        Isolated,
        NoRounding,
        NoStaggered
    }


}
