/*
 * Holds a list of DataConversion steps and runs them against one provider. The parameterless-pass
 * ConvertDatabase runs each WorkPass except Undefined, and every conversion finishes a pass before
 * the next pass begins. Description joins the optional summary with each conversion's type name
 * and description, and ToString returns that text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DatabaseAdministrator {

/// <summary>
/// We can make data changes several ways:
/// one is by iterating once through a list of steps.
/// Another is by doing something in a second pass.
/// </summary>
[Serializable]
public class DataConverter
{
    #region -- Public members --
    // If a Summary is user-defined, we'll use the user's summary instead of
    // constructing one from the other data.
    public virtual String Summary
    {
        get { return m_summary; }
    }

    public String Description {
        get {
            StringBuilder sbDescription = new StringBuilder();

            // With a null Summary the text starts directly with the conversion lines.
            if (Summary != null) {
                sbDescription.Append (Summary);
                sbDescription.Append (Environment.NewLine);
            }
            if (m_listConversions != null)
            {
                foreach (IDataConversion conversion in m_listConversions)
                {
                    if (conversion != null)
                    {
                        // A conversion of type MyStep with description "fix ids" adds the line
                        // "MyStep - fix ids".
                        sbDescription.Append (conversion.GetType().Name);
                        sbDescription.Append (" - ");
                        sbDescription.Append (conversion.Description);
                        sbDescription.Append (Environment.NewLine);
                    }
                }
            }

            return sbDescription.ToString();
        }
    }

    public List<DataConversion> Conversions
    {
        get { return m_listConversions; }
    }
    #endregion

    #region -- Private members --
    private String m_summary;
    protected List<DataConversion> m_listConversions;
    #endregion

    #region -- Ctors --
    public DataConverter()
    {
    }

    public DataConverter(List<DataConversion> listConversions, String summary)
        : this()
    {
         // The list is stored by reference, so later edits through Conversions change what
         // ConvertDatabase runs.
         m_listConversions = listConversions;
         m_summary = summary;
    }
    #endregion

    public StringBuilder ConvertDatabase(DbProviderSpecifics provider)
    {
        StringBuilder sbMessages = new StringBuilder();

        // Enum.GetValues yields values sorted by their underlying number, which sets the pass
        // order.
        foreach (WorkList.WorkPass workPass in Enum.GetValues(typeof(WorkList.WorkPass)))
        {
            if (workPass == WorkList.WorkPass.Undefined) continue;
            ConvertDatabase(provider, workPass);
        }

        return sbMessages;
    }

    public StringBuilder ConvertDatabase(DbProviderSpecifics provider, WorkList.WorkPass workPass)
    {
        StringBuilder sbMessages = new StringBuilder();

        // A null list runs nothing, but a null entry inside it would throw, unlike in Description,
        // which skips nulls.
        if (m_listConversions != null)
        {
            foreach (IDataConversion conversion in m_listConversions)
            {
                // The bool from Convert is not checked, so a false result does not stop later
                // conversions or passes.
                conversion.Convert(provider, workPass);
            }
        }

        return sbMessages;
    }

    public override string ToString()
    {
        return Description;
    }
} // end class DataConverter
} // end namespace DatabaseAdministrator
