using System.Globalization;
using System.Resources;

namespace ZenvoVo
{
    /// <summary>
    /// The texts of the client, from the embedded LocalizedStrings resources (Swedish).
    /// </summary>
    internal static class LocalizedStrings
    {
        static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("ZenvoVo.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ButtonBrowse { get { return ResourceManager.GetString("ButtonBrowse", Culture); } }
        internal static string CaptionChangeServer { get { return ResourceManager.GetString("CaptionChangeServer", Culture); } }
        internal static string CaptionEditorExisting { get { return ResourceManager.GetString("CaptionEditorExisting", Culture); } }
        internal static string CaptionExit { get { return ResourceManager.GetString("CaptionExit", Culture); } }
        internal static string CaptionFileOpenError { get { return ResourceManager.GetString("CaptionFileOpenError", Culture); } }
        internal static string CaptionGenericError { get { return ResourceManager.GetString("CaptionGenericError", Culture); } }
        internal static string CaptionInvalidDateSet { get { return ResourceManager.GetString("CaptionInvalidDateSet", Culture); } }
        internal static string CaptionLogout { get { return ResourceManager.GetString("CaptionLogout", Culture); } }
        internal static string CaptionPrintError { get { return ResourceManager.GetString("CaptionPrintError", Culture); } }
        internal static string FileNameSavePrintout { get { return ResourceManager.GetString("FileNameSavePrintout", Culture); } }
        internal static string LabelConnecting { get { return ResourceManager.GetString("LabelConnecting", Culture); } }
        internal static string LabelCreating { get { return ResourceManager.GetString("LabelCreating", Culture); } }
        internal static string LabelDeleting { get { return ResourceManager.GetString("LabelDeleting", Culture); } }
        internal static string LabelEdit { get { return ResourceManager.GetString("LabelEdit", Culture); } }
        internal static string LabelInvalidDateSet { get { return ResourceManager.GetString("LabelInvalidDateSet", Culture); } }
        internal static string LabelLoading { get { return ResourceManager.GetString("LabelLoading", Culture); } }
        internal static string LabelNoDateSet { get { return ResourceManager.GetString("LabelNoDateSet", Culture); } }
        internal static string LabelNoFile { get { return ResourceManager.GetString("LabelNoFile", Culture); } }
        internal static string LabelNumberOfCharacters { get { return ResourceManager.GetString("LabelNumberOfCharacters", Culture); } }
        internal static string LabelPasswordMismatch { get { return ResourceManager.GetString("LabelPasswordMismatch", Culture); } }
        internal static string LabelPrinting { get { return ResourceManager.GetString("LabelPrinting", Culture); } }
        internal static string LabelSaving { get { return ResourceManager.GetString("LabelSaving", Culture); } }
        internal static string LabelValueCannotBeNull { get { return ResourceManager.GetString("LabelValueCannotBeNull", Culture); } }
        internal static string LabelValueInvalidFormat { get { return ResourceManager.GetString("LabelValueInvalidFormat", Culture); } }
        internal static string LabelValueTooLarge { get { return ResourceManager.GetString("LabelValueTooLarge", Culture); } }
        internal static string LabelValueTooSmall { get { return ResourceManager.GetString("LabelValueTooSmall", Culture); } }
        internal static string LabelValueUpdated { get { return ResourceManager.GetString("LabelValueUpdated", Culture); } }
        internal static string MenuChangeServer { get { return ResourceManager.GetString("MenuChangeServer", Culture); } }
        internal static string MenuExit { get { return ResourceManager.GetString("MenuExit", Culture); } }
        internal static string MenuFile { get { return ResourceManager.GetString("MenuFile", Culture); } }
        internal static string MenuLogout { get { return ResourceManager.GetString("MenuLogout", Culture); } }
        internal static string MessageConfirmChangeServer { get { return ResourceManager.GetString("MessageConfirmChangeServer", Culture); } }
        internal static string MessageConfirmExit { get { return ResourceManager.GetString("MessageConfirmExit", Culture); } }
        internal static string MessageConfirmLogout { get { return ResourceManager.GetString("MessageConfirmLogout", Culture); } }
        internal static string MessageConnectionError { get { return ResourceManager.GetString("MessageConnectionError", Culture); } }
        internal static string MessageFileOpenError { get { return ResourceManager.GetString("MessageFileOpenError", Culture); } }
        internal static string MessageInvalidCredentials { get { return ResourceManager.GetString("MessageInvalidCredentials", Culture); } }
        internal static string MessageInvalidDateSet { get { return ResourceManager.GetString("MessageInvalidDateSet", Culture); } }
        internal static string MessagePrintError { get { return ResourceManager.GetString("MessagePrintError", Culture); } }
        internal static string MessageTimeout { get { return ResourceManager.GetString("MessageTimeout", Culture); } }
        internal static string MessageUnauthorizedAccess { get { return ResourceManager.GetString("MessageUnauthorizedAccess", Culture); } }
        internal static string OptionNotSelected { get { return ResourceManager.GetString("OptionNotSelected", Culture); } }
    }
}
