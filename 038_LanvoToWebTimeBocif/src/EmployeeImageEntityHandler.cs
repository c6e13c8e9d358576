/*
 * Loads, creates, updates and lists the stored image of an employee, checking rights before each
 * change. Creation and update use the employee in ResourceContext when one is present, otherwise a
 * global right, and then notify that the employee's sub-resource changed. Listing takes its
 * employee filter from a preceding Employee view step or from the handler's own filter and applies
 * it to each image's linked employee; the nested query class turns matches into resources and
 * drops images the caller may not see.
 */
using System;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeImageEntityHandler : ManagedEntityHandler<Entities.EmployeeImage, Bocif.EmployeeImage, EmployeeIdentifierResourceFilter>
    {
        public EmployeeImageEntityHandler()
        {
            // With no employee in context nothing is loaded; otherwise the first image linked to
            // that employee, or null if there is none.
            Loader = new EntityLoader { LoadByOther = r => ResourceContext.EmployeeId == null ? null : QueryContext.Entities.EmployeeImage.Load(o => o.EmployeeOIDOrNullByImage.Id == ResourceContext.EmployeeId.Value).FirstOrNull() };
        }

        protected override Entities.EmployeeImage CreateEntity(Bocif.EmployeeImage resource)
        {
            // An employee in context needs the image right for that employee; without one the
            // global image right is required.
            if (ResourceContext.EmployeeId != null)
                Authorization.AssertEmployeeRight(ResourceContext.EmployeeId.Value, RightsAttribute.EmployeeImage);
            else Authorization.AssertGlobalRight(RightsAttribute.EmployeeImage);

            var e = QueryContext.Entities.EmployeeImage.New();
            e.Image = resource.Image;
            e.Save();

            // Only an image tied to an employee in context triggers the update notice for that
            // employee.
            if (ResourceContext.EmployeeId != null)
                Notify.SubResourceUpdated(Resource.Employee, ResourceContext.EmployeeId.Value, this);
            return e;
        }

        protected override void UpdateEntity(Bocif.EmployeeImage resource, Entities.EmployeeImage entity)
        {
            if (ResourceContext.EmployeeId != null)
                Authorization.AssertEmployeeRight(ResourceContext.EmployeeId.Value, RightsAttribute.EmployeeImage);
            else Authorization.AssertGlobalRight(RightsAttribute.EmployeeImage);

            // A null image in the request deletes the stored entity instead of saving an empty
            // image.
            if (resource.Image == null)
                entity.Delete();
            else
            {
                entity.Image = resource.Image;
                entity.Save();
            }

            if (ResourceContext.EmployeeId != null)
                Notify.SubResourceUpdated(Resource.Employee, ResourceContext.EmployeeId.Value, this);
        }

        public override EntityQuery GetQuery()
        {
            var include = new Include<Entities.EmployeeImage.Operands>(o => o.EmployeeOIDOrNullByImage);

            var x = new EmployeeImageEntityQuery();

            // Get the filter
            Bocif.EmployeeIdentifierResourceFilter filter;
            // A filter on a preceding Employee step takes precedence over one given to this
            // handler; with neither, listing is not supported.
            if (QueryContext.ViewFilter.PreviousIs<EmployeeOID, Bocif.Employee, Bocif.EmployeeIdentifierResourceFilter>(Resource.Employee))
                filter = QueryContext.ViewFilter.GetFilter<EmployeeOID, Bocif.Employee, Bocif.EmployeeIdentifierResourceFilter>(Resource.Employee);
            else if (Filter.HasValue)
                filter = Filter;
            else throw new NotSupportedException();

            // The employee filter is evaluated against the employee operands reached through each
            // image.
            x.Query = QueryContext.Entities.EmployeeImage.Load(o => filter.Apply(o.EmployeeOIDOrNullByImage), include);
            return x;
        }

        public class EmployeeImageEntityQuery : EntityQuery
        {
            public System.Collections.Generic.IEnumerable<Entities.EmployeeImage> Query { get; set; }

            protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Entities.EmployeeImage, Bocif.EmployeeImage>> GetResultsInternal()
            {
                // Images with no linked employee, or whose employee the caller lacks the
                // SeeEmployee right for, are skipped; the rest are paired with a resource carrying
                // only the image bytes.
                return Query.Select(i => new { EmployeeImage = i, Employee = i.EmployeeOIDByImage.FirstOrNull() }).
                    Where(i => i.Employee != null && Authorization.TryAssertEmployeeRight(i.Employee.Id.Value, RightsAttribute.SeeEmployee)).
                    Select(i => QueryResult(i.EmployeeImage, new Bocif.EmployeeImage { Image = i.EmployeeImage.Image }));
            }
        }
    }
}
