/*
 * Worklist context carrying the database provider; work items read it through Provider to reach
 * provider-specific SQL scripting.
 */
using System.IO.Ports;
using static DatabaseAdministrator.Metadata;
using WorkList;

namespace DatabaseAdministrator
{
public class
                    MyWorkListContext
             :
                    WorkListContext
{
    protected DbProviderSpecifics       m_provider;

    public DbProviderSpecifics          Provider { get { return m_provider; } }

    public                              MyWorkListContext(DbProviderSpecifics provider)
    {
        m_provider = provider;
    }

}
}
