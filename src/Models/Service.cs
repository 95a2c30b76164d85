/*
 * ServiceResponse holds a result string and a list of Service entries, and each entry has a
 * package id, a domain status, a username and a password.
 */
using System.Collections.Generic;

namespace ValraTo.Models
{
    #region Connected Service
    public class Service
    {
        public int PackageId { get; set; }
        public string DomainStatus { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    internal class ServiceResponse
    {
        public string Result { get; set; }
        public List<Service> Data { get; set; }
    }
    #endregion
}
