using System;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    /// <summary>
    /// A purchased package in the player's package box. CEXPDATE is the expiry as yyyyMMdd, or
    /// empty, and PACKAGEATTR is the code its titles are requested by.
    /// </summary>
    public class PackageListItem
    {
        public String CEXPDATE { get; set; }
        public String PACKAGEATTR { get; set; }
        public String PRODNAME { get; set; }
    }
}
