/*
 * Contract for objects that need preparing before they are serialized to XML.
 */
namespace DatabaseAdministrator
{
    public interface ICustomizableObject
    {
        void PrepareForXMLSerialization();
    }
}
