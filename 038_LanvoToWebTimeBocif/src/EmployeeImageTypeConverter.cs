/*
 * Returns an employee image resource as its raw bytes, registered with "img" and the "image/jpeg"
 * content type.
 */
namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeImageTypeConverter : ResourceTypeConverter<EmployeeImage>
    {
        public EmployeeImageTypeConverter()
            : base("img", "image/jpeg")
        { }

        protected override byte[] Convert(EmployeeImage resource)
        {
            return resource.Image;
        }
    }
}
