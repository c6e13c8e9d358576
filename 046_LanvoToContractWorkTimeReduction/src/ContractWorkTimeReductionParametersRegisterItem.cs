/*
 * Serves the parameter row for a work-time-reduction contract as a register item.
 * GetItems(predicate) answers only when the predicate's Parameter-UriConfig equals the contract
 * component URI. In that case it returns a single item that echoes the predicate's contract key,
 * URI and config. The count and batch overloads are built on that method and give one result per
 * predicate, in order.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Entities;

namespace LanvoTo.Contract.WorkTimeReduction
{
    public class ContractWorkTimeReductionParametersRegisterItem : RegisterItemBase
    {
        public static string URI
            = @"LanvoTo.zalnebex.se/ContractWorkTimeReductionParametersRegisterItem";


        public ContractWorkTimeReductionParametersRegisterItem() :
            base(URI)
        {
        }

        public override void start()
        {
            base.start();
        }

        /// <summary>
        /// Counts the items of the parameterless GetItems, which this class does not define.
        /// </summary>
        public override int GetItemsCount()
        {
            return this.GetItems().Count;
        }

        public override List<Item> GetItems(PredicateItem predicate)
        {
            
            // The contract key is read under the RalnerelInstance foreign-key name but written
            // back under the Contract primary-key name. The two Parameter strings are copied into
            // the item unchanged.
            TSIdent contractKey=predicate.ValueList[RalnerelInstance.CName_fk_contract] as TSIdent;
            TSString config_uri = predicate.ValueList["Parameter-UriConfig"] as TSString;
            TSString sconfig = predicate.ValueList["Parameter-Config"] as TSString;

            List<Item> itemList=new List<Item>();

            // Any other config URI yields an empty list, so the count for that predicate is 0.
            if (!config_uri.CurrentVal.Equals(
                LanvoTo.Contract.WorkTimeReduction.ContractWorkTimeReduction.URIComponentControl))
            {
                return itemList;
            }

            Item item1=new Item(new TSString("Parametrar Work Time Reduction"));
            // The primary key is the fixed value 17 rather than derived from the contract, so
            // every returned item carries the same key.
            item1.ValueList.Add("PrimaryKey", new TSIdent(17));
            item1.ValueList.Add(
                Entities.Contract.CName_pk_contract,
                contractKey);
            item1.ValueList.Add(
                "Parameter-UriConfig",
                config_uri);
            item1.ValueList.Add(
                "Config",
                new TSString("Peldafen Work Time Reduction"));
            item1.ValueList.Add(
                "Parameter-Config",
                sconfig);
            itemList.Add(item1);

            return itemList;
        }

        public override int GetItemsCount(PredicateItem predicate)
        {
            return this.GetItems(predicate).Count;
        }

        /// <summary>
        /// Result lists follow the order of predicateList, and an empty predicate list gives an
        /// empty outer list.
        /// </summary>
        public override List<List<Item>> GetItems(List<PredicateItem> predicateList)
        {
            List<List<Item>> listOfItemLists = new List<List<Item>>();
            foreach (PredicateItem predicate in predicateList)
            {
                listOfItemLists.Add(this.GetItems(predicate));
            }
            return listOfItemLists;
        }

        public override List<int> GetItemsCount(List<PredicateItem> predicateList)
        {
            List<int> intList = new List<int>();
            foreach (PredicateItem predicate in predicateList)
            {
                intList.Add(this.GetItemsCount(predicate));
            }
            return intList;
        }

    }
}
