using System;
using System.Collections.Generic;

namespace WorkList
{
    /// <summary>
    /// A node in a tree of database objects that a WorkList compares pass by pass.
    /// </summary>
    public interface IDataObject
    {
        #region Get Identifier of the object

        string Identifier
        {
            get;
        }

        #endregion

        #region Information about the IDataObject

        /// <summary>
        /// Origin of the IDataObject, must be unique for each IDataObject.
        /// Sometimes it is the database origin, but can also be "Gateway", "File" etc.
        /// </summary>
        string Origin
        {
            get;
        }
        string TypeAndIdentifier
        {
            get;
        }
        string PropertiesSummary
        {
            get;
        }
        string TypeIdentifierAndSummary
        {
            get;
        }

        #endregion

        #region Methods concerning Identifier and Properties

        /// <summary>
        /// Only called when both objects exist; the result becomes the type of the new work list
        /// item.
        /// </summary>
        WorkListItemType CompareProperties(IDataObject otherDataObject);
        /// <summary>
        /// Returns true when the child's change alters this parent, which then turns an Equal
        /// parent into ToChange.
        /// </summary>
        bool TakeOverChildChanges(WorkListItem wliChild);

        #endregion

        #region Get IDataObject children (for current pass)

        /// <summary>
        /// May return null, which counts the same as no children for that pass.
        /// </summary>
        IEnumerable<IDataObject> GetChildren(WorkPass pass);

        #endregion

        #region Check if it is permitted to execute update/create/drop statement

        /// <summary>
        /// It is not permitted to change source or target, if there is insufficient information.
        /// Add the reason to the reason list in the WLItem
        /// </summary>
        bool SetChangePermitted(IDataObject otherDataObject, WorkListItem wlItem);

        bool HasWarning();

        bool HasError();

        #endregion

        #region Do work passes

        /// <summary>
        /// Returning false stops the walk into this item's children for the pass.
        /// </summary>
        bool DoWorkPass
        (
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            WorkListContext context,
            ref Object result
        );

        void DoWorkPassNotPermitted
        (
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            WorkListContext context,
            ref Object result
        );

        void DoWorkPassItemInformation
        (
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            WorkListContext context,
            ref Object result
        );

        /// <summary>
        /// Returning false ends the whole pass and every later pass, so no work is done at all.
        /// </summary>
        bool DoWorkPassInformationBefore
        (
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            WorkListContext context,
            ref Object result
        );

        void DoWorkPassInformationAfter
        (
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            WorkListContext context,
            ref Object result
        );

        /// <summary>
        /// Returns true when the stored preview was applied, so the normal passes are skipped.
        /// </summary>
        bool DoWorkUsingPreview
        (
            object workPreview,
            WorkListContext context,
            ref Object result
        );

        #endregion
        bool IsOptionalObject();
    }

    #region Enumerations

    /// <summary>
    /// Passes run in numeric order; Undefined is skipped everywhere and is only used for the root
    /// item.
    /// </summary>
    public enum WorkPass
    {
        Undefined = 0,
        First = 1,
        Second = 2,
        Third = 3
    };
    /// <summary>
    /// Later checks can overwrite a compared type with ToFixError or ToFixWarning, and a child can
    /// raise an Equal parent to ToChange.
    /// </summary>
    public enum WorkListItemType
    {
        WorkListItemTypeUnknown = 0,
        Equal = 1,              // inga ändringar - ska egentligen inte finnas med i listan
        IdDifferent = 2,
        ToChange = 3,           // parent ändrar sig
        ToCreate = 4,
        ToDelete = 5,
        ToFixWarning = 6,       // target object har varning
        ToFixError = 7,         // target object har felmeddelande
    };

    #endregion
}
