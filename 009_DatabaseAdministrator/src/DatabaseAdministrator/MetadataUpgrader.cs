/*
 * Decides whether a database described by one metadata version can be moved to another, and
 * performs the move. Evaluation first compares version information. For a newer version it either
 * marks ConvertAndUpgrade when a data converter type is named, or builds a worklist comparing the
 * two metadata sets and rates it by how many items are enabled. Status and worklist are cached on
 * the target Metadata, so later calls and UpgradeDatabase reuse them. UpgradeDatabase runs the
 * optional converter and the worklist inside a provider transaction, then records the new version
 * through SystemTableClient.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

using static DatabaseAdministrator.Metadata;
using WorkList;

namespace DatabaseAdministrator
{
public class
                    MetadataUpgrader
{

    /// <summary>
    /// Unknown means not yet evaluated; it is the value the private evaluator checks for before
    /// computing a status.
    /// </summary>
    public enum
                        Status
    {
                        Unknown
    ,                   NotRelevant
    ,                   Equal
    ,                   Upgrade
    ,                   ConvertAndUpgrade
    ,                   Impossible
    }

    /// <summary>
    /// Only Upgrade and ConvertAndUpgrade permit an upgrade; Unknown and any other value give
    /// false.
    /// </summary>
    public static bool UpgradePermitted(Status status)
    {
        bool                    result;

        switch  (status)
        {
        case Status.NotRelevant:
        case Status.Equal:
        case Status.Impossible:
            {
                result = false;
                break;
            }
        case Status.Upgrade:
        case Status.ConvertAndUpgrade:
            {
                result = true;
                break;
            }
        default:
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public static Status       GetUpgradeStatus
                                    (
                                    DbProviderSpecifics     provider,
                                    Metadata                metadataBefore,
                                    Metadata                metadataAfter,
                                    List<Metadata>          availableMetadata
                                    )
    {
        Status                  statusAfter = Status.Unknown;
        bool                    foundConverter = false;

        // Candidates are tried in list order, each evaluated against metadataBefore with its
        // status cached on it. The walk stops at the first candidate needing a converter,
        // returning its status, or at the candidate whose version equals metadataAfter's.
        // Otherwise the last candidate's status is returned, or Unknown for an empty list.
        foreach (Metadata md in availableMetadata)
        {
            statusAfter = GetUpgradeStatus(provider, metadataBefore, md, ref foundConverter);

            if  (foundConverter)
            {
                break;
            }

            // The comparison is skipped when the candidate has no VersionInfo but metadataAfter
            // has one, because CompareMetadata would then call CompareTo on the candidate's null
            // VersionInfo unless both are the same object.
            if  ((md.VersionInfo != null || metadataAfter.VersionInfo == null) && CompareMetadata(md, metadataAfter) == 0)
            {
                statusAfter = md.UpgradeStatus;
                break;
            }
        }

        return statusAfter;
    }

    public static Status       GetUpgradeStatus
                                    (
                                    DbProviderSpecifics provider,
                                    Metadata            metadataBefore,
                                    Metadata            metadataAfter
                                    )
    {
        // Public single-pair form, starting with no converter seen.
        bool                    foundConverter = false;
        Status                  statusAfter = GetUpgradeStatus(provider, metadataBefore, metadataAfter, ref foundConverter);

        return statusAfter;
    }

    private static Status       GetUpgradeStatus
                                    (
                                    DbProviderSpecifics     provider,
                                    Metadata                metadataBefore,
                                    Metadata                metadataAfter,
                                    ref bool                foundConverter
                                    )
    {
        WorkList.WorkList       workList;

        // Every branch leaves its result in metadataAfter.UpgradeStatus, and that field is
        // returned, so the status is cached on the object. Having no earlier metadata, or a target
        // without a version, gives NotRelevant.
        if  (metadataBefore == null)
        {
            metadataAfter.UpgradeStatus = Status.NotRelevant;
        }
        else if (metadataAfter.VersionInfoVersion == null)
        {
            metadataAfter.UpgradeStatus = Status.NotRelevant;
        }
        else
        {
            // A target older than the current metadata is NotRelevant and the same version is
            // Equal; only a newer target goes on to evaluation.
            int                     compareResult = CompareMetadata(metadataAfter, metadataBefore);

            if  (compareResult < 0)
            {
                metadataAfter.UpgradeStatus = Status.NotRelevant;
            }
            else if (compareResult == 0)
            {
                metadataAfter.UpgradeStatus = Status.Equal;
            }
            else if (!foundConverter)
            {
                // Once a converter has been found earlier in the candidate walk, newer targets
                // keep the status they had. Unknown is computed once, with its worklist stored on
                // the target for UpgradeDatabase; ConvertAndUpgrade just raises the flag; any
                // other cached status is kept.
                switch (metadataAfter.UpgradeStatus)
                {
                case Status.Unknown:
                    {
                        metadataAfter.UpgradeStatus = GetUpgradeStatus(provider, metadataBefore, metadataAfter, out workList);
                        metadataAfter.MyWorkList = workList;
                        foundConverter = metadataAfter.UpgradeStatus == Status.ConvertAndUpgrade;

                        break;
                    }
                case Status.ConvertAndUpgrade:
                    {
                        foundConverter = true;

                        break;
                    }
                default:
                    {
                        break;
                    }
                }

            }
        }

        return  metadataAfter.UpgradeStatus;
    }

    private static Status       GetUpgradeStatus
                                    (
                                    DbProviderSpecifics     provider,
                                    Metadata                metadataBefore,
                                    Metadata                metadataAfter,
                                    out WorkList.WorkList         workList
                                    )
    {
        workList = null;

        Status                  result;

        // A named converter type goes straight to ConvertAndUpgrade without building a worklist,
        // so workList stays null.
        if  (metadataAfter.DataConverterTypeNameShort == null)
        {
            MyWorkListContext   context = new MyWorkListContext(provider);

            workList = new WorkList.WorkList(context);

            // Compares target against current metadata: 0 items is Equal, all items enabled is
            // Upgrade, and any disabled item makes it Impossible, e.g. 5 items with 4 enabled.
            workList.CompareDataObjects(metadataAfter, metadataBefore);

            if  (workList.NumWorkListItems == 0)
            {
                result = Status.Equal;
            }
            else if (workList.NumWorkListItems > 0)
            {
                if  (workList.NumWorkListItems == workList.NumWorkListItemsEnabled)
                {
                    result = Status.Upgrade;
                }
                else
                {
                    result = Status.Impossible;
                }
            }
            else
            {
                throw new System.ApplicationException("Won't happen");
            }
        }
        else
        {
            result = Status.ConvertAndUpgrade;
        }

        return result;
    }

    private static int           CompareMetadata
                                    (
                                    Metadata        metadataThis,
                                    Metadata        metadataOther
                                    )
    {
        int                     result;

        // The same instance compares equal without reading versions, and a missing version on the
        // other side makes this one count as newer (+1). Otherwise this VersionInfo must be
        // non-null.
        if  (metadataThis == metadataOther)
        {
            result = 0;
        }
        else if (metadataOther.VersionInfo == null)
        {
            result = +1;
        }
        else
        {
            result = metadataThis.VersionInfo.CompareTo(metadataOther.VersionInfo);
        }

        return result;
    }

    public static bool              UpgradeDatabase
                                    (
                                    DbProviderSpecifics provider,
                                    Metadata            metadataBefore,
                                    Metadata            metadataAfter
                                    )
    {
        return UpgradeDatabase(provider, metadataBefore, metadataAfter, null);
    }

    public static bool              UpgradeDatabase
                                    (
                                    DbProviderSpecifics provider,
                                    Metadata            metadataBefore,
                                    Metadata            metadataAfter,
                                    Assembly            assemblyTemp
                                    )
    {
        bool                    result = false;
        StringBuilder           sb = new StringBuilder();

        VersionInfo             versionInfo = metadataAfter.VersionInfo;

        // The status is computed here only if no earlier call has cached one.
        if  (metadataAfter.UpgradeStatus == MetadataUpgrader.Status.Unknown)
        {
            metadataAfter.UpgradeStatus = MetadataUpgrader.GetUpgradeStatus(provider, metadataBefore, metadataAfter);
        }

        if  (MetadataUpgrader.UpgradePermitted(metadataAfter.UpgradeStatus))
        {
            bool                autoTransactions = true;

            if  (!autoTransactions)
            {
                VersionInfo.Upgrading(provider);

                UpgradeDatabaseManualAndAutomatic(provider, metadataBefore, metadataAfter, ref sb);
            }
            else
            {
                // Converter and worklist run inside one provider transaction. Any exception rolls
                // it back and is rethrown, so the version record below is not written.
                provider.TransactionBegin();

                try
                {
                    UpgradeDatabaseManualAndAutomatic(provider, metadataBefore, metadataAfter, ref sb);

                    provider.TransactionCommit();
                }
                catch (Exception)
                {
                    provider.TransactionRollback();

                    throw;
                }

            }

            // The new version info is written after the commit, outside the transaction.
            SystemTableClient.Update(provider, versionInfo);

            // False means the status did not permit an upgrade and no upgrade work was run.
            result = true;
        }

        return result;
    }

    private static bool              UpgradeDatabaseManualAndAutomatic
                                        (
                                        DbProviderSpecifics         provider,
                                        Metadata                    metadataBefore,
                                        Metadata                    metadataAfter,
                                        ref StringBuilder           sb
                                        )
    {
        VersionInfo             versionInfo = metadataAfter.VersionInfo;

        bool                    conversionPerformed = false;
        // A converter attached to the version info runs first, and its output text is collected.
        DataConverter           converter = versionInfo.OptionalDataConverter;

        if  (converter != null)
        {
            sb.Append(converter.ConvertDatabase(provider));
            conversionPerformed = true;
        }

        WorkList.WorkList             workList = metadataAfter.MyWorkList;

        // The worklist cached during status evaluation is reused unless a conversion just ran or
        // none was cached, as with ConvertAndUpgrade targets; in those cases a fresh comparison of
        // target against current metadata is built.
        if  (conversionPerformed || workList == null)
        {
            MyWorkListContext   context = new MyWorkListContext(provider);

            workList = new WorkList.WorkList(context);

            workList.CompareDataObjects(metadataAfter, metadataBefore);
        }

        // Work runs only when the worklist reports something to run; the method returns true
        // whenever it does not throw.
        if  (workList.ToBeRun)
        {
            object          result = workList.PerformWorkActually();

            sb.Append(result.ToString());
        }

        return true;
    }

}
}
