// ObbeDor web-service data types (WSDL of http://www.obbedor.se/) the PersonService proxy names, written from their callers.
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Activity : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class ActivityRuleContract : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class BonusContract : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class BonusDay : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class DutyCalcType : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Employment : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class PerIntSettings : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Period : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class PersonBonusContract : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class PersonFactor : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class PersonRuleContract : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class Skill : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class WorkLimit : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public class WorkPlace : TObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/TimeRules")]
    public class Contract : TObjectBase1 {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/TimeRules")]
    public class ContractRule : TObjectBase1 {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/TimeRules")]
    public class ContractRuleSetting : TObjectBase1 {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/TimeRules")]
    public class RuleCheckType : TObjectBase1 {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public abstract class THashObjectBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obbedor.se/")]
    public enum UpdateTypeFlag {
        // No caller reads this field; XmlSerializer needs one member to map the type, and the stand-in sends none.
        None,
    }
}
