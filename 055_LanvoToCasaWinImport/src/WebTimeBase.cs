/*
 * Stores an external system name that derived classes pair with record ids to form identifiers.
 */
using System;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class WebTimeBase
    {
        String externalSystemName;

        public WebTimeBase(String externalSystemName)
        {
            this.externalSystemName = externalSystemName;
        }

        /// <summary>
        /// Builds a new one-element array on every call, pairing the stored system name with the
        /// given id.
        /// </summary>
        protected Identifier[] CreateExternalIdentifier(String id)
        {
            Identifier[] idList = new Identifier[1];
            idList[0] = new Identifier(externalSystemName, id);
            return idList;
        }
    }
}
