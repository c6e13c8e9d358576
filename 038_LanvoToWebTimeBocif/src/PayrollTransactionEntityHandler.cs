/*
 * Maps stored payroll transactions to API resources and back, keeping each transaction's detail
 * lines as one XML string in the entity. GetQuery picks a load by id, by view period or for all
 * rows, and can leave out the Details column. PayrollTransactionEntityQuery then turns each loaded
 * entity into a resource, parsing that XML again. CreateEntity goes the other way: it serializes
 * the resource's details, saves the entity and records the new id in the filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class PayrollTransactionEntityHandler : ManagedEntityHandler<LanvoTo.Entities.PayrollTransaction, PayrollTransaction, IdentifierResourceFilter>
    {
        public PayrollTransactionEntityHandler()
        {
            // The base handler gets a by-id loader and an identifier selector; resources are
            // identified by their Id field.
            Loader = new EntityLoader
                         {
                             LoadById = id => QueryContext.Entities.PayrollTransaction.Load(o => o.Id == id).FirstOrNull()
                         };

            GetIdentifiers = resource => resource.Id;
        }

        public override EntityQuery GetQuery()
        {
            // exclude stays null unless the caller passes details=false, which omits the Details
            // column from the load; the string match is case-sensitive, so "False" keeps the
            // details.
            PRITANEX.Shared.Orm.Exclude<LanvoTo.Entities.PayrollTransaction.Operands> exclude = null;
            if (Filter.HasParameters)
            {
                if (Filter.Parameters.Any(o => o.Key == "details" && o.Value == "false"))
                {
                    exclude = x => x.Details;
                }
            }

            // An explicit Id takes precedence over the view period, and the period over loading
            // everything.
            if (Filter.Id.HasValue)
            {
                return new PayrollTransactionEntityQuery { Query = QueryContext.Entities.PayrollTransaction.Load(o => o.Id == Filter.Id.Value, exclude: exclude) };
            }

            if (QueryContext.ViewPeriod != null)
            {
                // Both bounds are exclusive, so a transaction created exactly at Start or at End
                // is not returned.
                return new PayrollTransactionEntityQuery { Query = QueryContext.Entities.PayrollTransaction.Load(o => o.PayrollCreated > QueryContext.ViewPeriod.Start && o.PayrollCreated < QueryContext.ViewPeriod.End, exclude: exclude) };
            }

            return new PayrollTransactionEntityQuery { Query = QueryContext.Entities.PayrollTransaction.Load(o => o.Id.IsNotNull(), exclude: exclude) };
        }

        protected override LanvoTo.Entities.PayrollTransaction CreateEntity(PayrollTransaction resource)
        {
            var entity = QueryContext.Entities.PayrollTransaction.New();
            
            // The check runs after New() but before any field is set or the entity is saved.
            if (resource.Details == null)
            {
                throw ValueMissingException.ForResource<PayrollTransaction>("Details");
            }

            entity.PayrollCreated = resource.PayrollCreated;
            entity.From = resource.From;
            entity.To = resource.To;
            entity.Details = SerializePayrollTransactionDetails(resource.Details);

            entity.Save();

            // The filter now holds the new id, so the notification and any later GetQuery on this
            // handler target the created record.
            Filter.Id.Set(entity.Id);
            Notify.ResourceCreated(this, Filter.Id.Value);
            return entity;
        }

        public static PayrollTransactionDetails[] DeserializePayrollTransactionDetails(string details)
        {
            PayrollTransactionDetails[] transactionDetails = null;
            // A null input returns null; malformed XML makes XmlSerializer throw
            // InvalidOperationException, which is swallowed, so bad data also yields null rather
            // than an error.
            if (details != null)
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(PayrollTransactionDetails[]));
                    transactionDetails = (PayrollTransactionDetails[])serializer.Deserialize(new StringReader(details));
                }
                catch (InvalidOperationException)
                {
                }
            }

            return transactionDetails;
        }

        public static string SerializePayrollTransactionDetails(PayrollTransactionDetails[] transactionDetails)
        {
            using (var writer = new StringWriter())
            {
                // Uses the same array type as the deserializer, so text written here reads back
                // through DeserializePayrollTransactionDetails.
                var serializer = new XmlSerializer(typeof(PayrollTransactionDetails[]));
                serializer.Serialize(writer, transactionDetails);
                return writer.GetStringBuilder().ToString();
            }
        }

        public class PayrollTransactionEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.PayrollTransaction> Query
            {
                get;
                set;
            }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.PayrollTransaction, PayrollTransaction>> GetResultsInternal()
            {
                // Results are produced lazily, so each entity's XML is parsed only when the
                // sequence is enumerated.
                foreach (var entity in Query)
                {
                    yield return new KeyValuePair<LanvoTo.Entities.PayrollTransaction, PayrollTransaction>(entity, new PayrollTransaction
                    {
                        Id = entity.Id.ToIdentifierArray(),
                        PayrollCreated = entity.PayrollCreated,
                        From = entity.From,
                        To = entity.To,
                        Details = entity.Details != null ? DeserializePayrollTransactionDetails(entity.Details) : null
                    });
                }
            }
        }
    }
}
