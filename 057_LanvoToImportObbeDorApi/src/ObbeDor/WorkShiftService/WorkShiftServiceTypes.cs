// ObbeDor web-service data types (WSDL of http://www.obbedor.se/) the WorkShiftService proxy names, written from their callers.
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService {

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public abstract class TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="TObjectBase", Namespace="http://www.obbedor.se/TimeRules")]
    public abstract class TObjectBase1 {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public abstract class THashObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class WorkShift : TObjectBase {
        public int PersonId { get; set; }
        public int ActivityId { get; set; }
        public System.DateTime StartDateTime { get; set; }
        public System.DateTime EndDateTime { get; set; }
        public System.DateTime Day { get; set; }
        public double Length { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public ChildShift[] ArrayOfChildShift { get; set; }
        public WorkBreak[] ArrayOfWorkBreak { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Person : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class ActivityRuleContract : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Skill : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class DayType : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public enum EActionBalanceType {
        // No caller reads this field; XmlSerializer needs one member to map the type, and the stand-in sends none.
        None,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public enum EShiftType {
        // No caller reads this field; XmlSerializer needs one member to map the type, and the stand-in sends none.
        None,
    }
}
