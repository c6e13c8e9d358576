/*
 * Builds WebTime.Bocif organizational units in three levels: company (Ftg), agreement (Avtal) and
 * area (the unit's Name). AddOrganizationalUnit merges one unit into a shared top-level list,
 * reusing nodes found by name through GetOu and linking parents to children through SubUnits
 * arrays. CreateSubTree instead builds a new, standalone chain from the area upward through
 * ParentUnit links, ending in a fixed "Organisation" root. Both set the same flag values and a
 * creation event at DateTime.MinValue on every node they create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class OrganizationalUnitHelper
    {
        /// <summary>
        /// Find-or-create: it looks only at the Name, and only in the given list. The identifier,
        /// subsidiary and history are used only when a new unit is made, and the new unit is
        /// appended to the caller's list.
        /// </summary>
        public static WebTime.Bocif.OrganizationalUnit GetOu(string externalSystem, string externalId, C7PersBehor persBehor, WebTime.Bocif.Subsidiary refSubsidiary, List<WebTime.Bocif.OrganizationalUnit> list, Unit unit, string name)
        {
            WebTime.Bocif.OrganizationalUnit refOu = null;

            // The loop does not stop at the first match, so if several units share the name, the
            // last one wins. The name match is case-sensitive.
            foreach (var item in list)
            {
                if (item.Name.Equals(name))
                {
                    refOu = item;
                }
            }

            if (refOu == null)
            {
                refOu = new WebTime.Bocif.OrganizationalUnit()
                {
                    Id = new[] { new WebTime.Bocif.Identifier(externalSystem, externalId) },
                    Name = name,
                    IsAttestUnit = false,
                    IsAttestUnitSpecified = true,
                    IsSelfAttestUnit = false,
                    IsSelfAttestUnitSpecified = true,
                    IsPayrollUnit = false,
                    IsPayrollUnitSpecified = true,
                    Subsidiary = persBehor.CreateSubsidiary(unit.Key.Ftg, refSubsidiary),

                    History = new WebTime.Bocif.OrganizationalUnitHistory
                    {
                        Items = new WebTime.Bocif.HistoricEvent[] { (new WebTime.Bocif.HistoricCreateEvent() { Time = DateTime.MinValue }) },
                        ItemsElementName = new[] { WebTime.Bocif.OrganizationalUnitHistoryType.Create },
                    },
                };

                list.Add(refOu);
            }

            return refOu;
        }

        /// <summary>
        /// Places the unit under the tree in rootList, creating any missing company, agreement and
        /// area nodes. For key &lt;F1, A1, Z9&gt; with the default name, the nodes are "F1"
        /// (CasaWinFtg/F1), then its subunit "A1" (CasaWinAvtal/F1-A1), then "F1-A1-Z9"
        /// (CasaWinAttomr/F1-A1-Z9).
        /// </summary>
        public static void AddOrganizationalUnit(C7PersBehor persBehor, WebTime.Bocif.Subsidiary refSubsidiary, List<WebTime.Bocif.OrganizationalUnit> rootList, Unit unit,
                                                    List<WebTime.Bocif.ResourceMembership> resources,
                                                    List<WebTime.Bocif.AdministrationMembership> ouAdminCollection,
                                                    List<WebTime.Bocif.Permission> permissions)
        {
            string externalSystem = "CasaWinFtg";
            string externalId = unit.Key.Ftg;
            WebTime.Bocif.OrganizationalUnit refOu = GetOu(externalSystem, externalId, persBehor, refSubsidiary, rootList, unit, unit.Key.Ftg);

            // SubUnits is an array, so it is copied into a list. GetOu can then append to the
            // list, and the array is rebuilt from it afterward.
            List<WebTime.Bocif.OrganizationalUnit> subList = new List<WebTime.Bocif.OrganizationalUnit>();

            if (refOu.SubUnits != null)
            {
                subList.AddRange(refOu.SubUnits);
            }

            externalSystem = "CasaWinAvtal";
            // The agreement id is prefixed with the company, so identical agreement names under
            // different companies get distinct identifiers.
            externalId = unit.Key.Ftg + "-" + unit.Key.Avtal;
            WebTime.Bocif.OrganizationalUnit agreementOu = GetOu(externalSystem, externalId, persBehor, refSubsidiary, subList, unit, unit.Key.Avtal);
            // This write-back must follow GetOu. Without it, a newly created agreement would exist
            // only in the temporary list and would be lost.
            refOu.SubUnits = subList.ToArray();



            // A fresh list is needed here. Reusing the company's list would put the area nodes
            // into the wrong parent.
            subList = new List<WebTime.Bocif.OrganizationalUnit>();
            if (agreementOu.SubUnits != null)
            {
                subList.AddRange(agreementOu.SubUnits);
            }

            externalSystem = "CasaWinAttomr";
            externalId = unit.Name;
            WebTime.Bocif.OrganizationalUnit areaOu = GetOu(externalSystem, externalId, persBehor, refSubsidiary, subList, unit, unit.Name);
            agreementOu.SubUnits = subList.ToArray();

            // These arrays replace, rather than extend, whatever the area already held, so a
            // second call for the same unit overwrites the earlier resources, administration and
            // permissions. ToArray takes a snapshot, so later changes to the lists are not seen.
            areaOu.Resources = resources.ToArray();
            areaOu.Administration = ouAdminCollection.ToArray();
            areaOu.Permissions = permissions.ToArray();
        }

        /// <summary>
        /// Builds four new nodes for one unit and returns the bottom one: area, then agreement,
        /// then company, then root. Only ParentUnit links are set; SubUnits is left unset. Nothing
        /// is shared between calls, so two units under the same company get separate company nodes.
        /// </summary>
        public static WebTime.Bocif.OrganizationalUnitOrRoot CreateSubTree(Unit unit, C7PersBehor persBehor, WebTime.Bocif.Subsidiary refSubsidiary)
        {
            WebTime.Bocif.OrganizationalUnitOrRoot ruot;

            // Keeps the area wrapper so that each later level can be hooked in by walking up from
            // it and so that it can be returned. The variable ruot is reused for each new node.
            WebTime.Bocif.OrganizationalUnitOrRoot ruotAttomr;

            ruot = new WebTime.Bocif.OrganizationalUnitOrRoot
            {
                Item = new WebTime.Bocif.OrganizationalUnit()
                {
                    Id = new[] { new WebTime.Bocif.Identifier() { Source = "CasaWinAttomr", Value = unit.Name } },
                    Name = unit.Name,
                    IsAttestUnit = false,
                    IsAttestUnitSpecified = true,
                    IsSelfAttestUnit = false,
                    IsSelfAttestUnitSpecified = true,
                    IsPayrollUnit = false,
                    IsPayrollUnitSpecified = true,
                    Subsidiary = persBehor.CreateSubsidiary(unit.Key.Ftg, refSubsidiary),
                    ParentUnit = null,

                    History = new WebTime.Bocif.OrganizationalUnitHistory
                    {
                        Items = new WebTime.Bocif.HistoricEvent[] { (new WebTime.Bocif.HistoricCreateEvent() { Time = DateTime.MinValue }) },
                        ItemsElementName = new[] { WebTime.Bocif.OrganizationalUnitHistoryType.Create },
                    },
                }
            };

            // Each level is linked only after the one above it is created, by following ParentUnit
            // from the area to the current top. That is why the cast chains grow by one step at
            // each level.
            ruotAttomr = ruot;

            // The agreement identifier uses the same "Ftg-Avtal" form as AddOrganizationalUnit, so
            // both paths give an agreement the same id.
            ruot = new WebTime.Bocif.OrganizationalUnitOrRoot
            {
                Item = new WebTime.Bocif.OrganizationalUnit()
                {
                    Id = new[] { new WebTime.Bocif.Identifier() { Source = "CasaWinAvtal", Value = unit.Key.Ftg + "-" + unit.Key.Avtal } },
                    Name = unit.Key.Avtal,
                    IsAttestUnit = false,
                    IsAttestUnitSpecified = true,
                    IsSelfAttestUnit = false,
                    IsSelfAttestUnitSpecified = true,
                    IsPayrollUnit = false,
                    IsPayrollUnitSpecified = true,
                    Subsidiary = persBehor.CreateSubsidiary(unit.Key.Ftg, refSubsidiary),
                    ParentUnit = null,
                    History = new WebTime.Bocif.OrganizationalUnitHistory
                    {
                        Items = new WebTime.Bocif.HistoricEvent[] { (new WebTime.Bocif.HistoricCreateEvent() { Time = DateTime.MinValue }) },
                        ItemsElementName = new[] { WebTime.Bocif.OrganizationalUnitHistoryType.Create },
                    },

                }
            };

            ((WebTime.Bocif.OrganizationalUnit)ruotAttomr.Item).ParentUnit = ruot;
            // Add Ftg as parent of Avtal
            ruot = new WebTime.Bocif.OrganizationalUnitOrRoot
            {
                Item = new WebTime.Bocif.OrganizationalUnit()
                {
                    Id = new[] { new WebTime.Bocif.Identifier() { Source = "CasaWinFtg", Value = unit.Key.Ftg } },
                    Name = unit.Key.Ftg,
                    IsAttestUnit = false,
                    IsAttestUnitSpecified = true,
                    IsSelfAttestUnit = false,
                    IsSelfAttestUnitSpecified = true,
                    IsPayrollUnit = false,
                    IsPayrollUnitSpecified = true,
                    Subsidiary = persBehor.CreateSubsidiary(unit.Key.Ftg, refSubsidiary),
                    ParentUnit = null,
                    History = new WebTime.Bocif.OrganizationalUnitHistory
                    {
                        Items = new WebTime.Bocif.HistoricEvent[] { (new WebTime.Bocif.HistoricCreateEvent() { Time = DateTime.MinValue }) },
                        ItemsElementName = new[] { WebTime.Bocif.OrganizationalUnitHistoryType.Create },
                    },
                }
            };

            ((WebTime.Bocif.OrganizationalUnit)((WebTime.Bocif.OrganizationalUnit)ruotAttomr.Item).ParentUnit.Item).ParentUnit = ruot;

            // Add root

            ruot = new WebTime.Bocif.OrganizationalUnitOrRoot
            {
                Item = new WebTime.Bocif.OrganizationalUnit()
                {
                    Id = new[] { new WebTime.Bocif.Identifier() { Source = "CasaWin", Value = "Organisations Root" } },
                    Name = "Organisation",
                    IsAttestUnit = false,
                    IsAttestUnitSpecified = true,
                    IsSelfAttestUnit = false,
                    IsSelfAttestUnitSpecified = true,
                    IsPayrollUnit = false,
                    IsPayrollUnitSpecified = true,
                    Subsidiary = persBehor.CreateSubsidiary(unit.Key.Ftg, refSubsidiary),
                    ParentUnit = new WebTime.Bocif.OrganizationalUnitOrRoot(),
                    History = new WebTime.Bocif.OrganizationalUnitHistory
                    {
                        Items = new WebTime.Bocif.HistoricEvent[] { (new WebTime.Bocif.HistoricCreateEvent() { Time = DateTime.MinValue }) },
                        ItemsElementName = new[] { WebTime.Bocif.OrganizationalUnitHistoryType.Create },
                    },
                }
            };

            ((WebTime.Bocif.OrganizationalUnit)((WebTime.Bocif.OrganizationalUnit)((WebTime.Bocif.OrganizationalUnit)ruotAttomr.Item).ParentUnit.Item).ParentUnit.Item).ParentUnit = ruot;

            // The area node is returned; the rest of the chain is reached through ParentUnit. The
            // topmost ParentUnit is an empty OrganizationalUnitOrRoot rather than null.
            return ruotAttomr;
        }
    }
}
