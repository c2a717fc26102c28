/*
 * Serializable pair of an organisation number and its OrganisationType, without validation.
 */
using Symelor.Garlenor.DTO.Enumerations;
using System;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class OrganisationLevel
    {
        #region Propertes

        public Int32 Number { get; set; }
        public OrganisationType OrganisationType { get; set; }
        #endregion

    }
}
