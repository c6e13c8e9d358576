using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// Adds nothing to BocifModel; all behaviour comes from the base class.
    /// </summary>
    public class BocifWebServiceModel : BocifModel
    {
        #region Constructors (1) 

        internal BocifWebServiceModel(BocifModelSettings settings)
            : base(settings)
        {
        }

        #endregion Constructors 
    }
}
