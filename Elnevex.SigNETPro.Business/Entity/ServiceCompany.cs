using System;

namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    ///     Service company object, sub class of Entity; its record is the ServiceCompany table.
    /// </summary>
    public class ServiceCompany : Entity
    {
        public ServiceCompany()
        {
            Type = entityType.SERVICECOMPANY;
        }

        public int ServiceCompanyUid { get; set; }
        public int CompanyID { get; set; }
        public int EntityUid { get; set; }
        public string CompanyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Town { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string CompanyLogo { get; set; }

        /// <summary>
        /// The subtype key of a service company is ServiceCompanyUid.
        /// </summary>
        public override void SetSuperUid(int val)
        {
            ServiceCompanyUid = val;
        }

        public override int GetSuperUid()
        {
            return ServiceCompanyUid;
        }
    }
}
