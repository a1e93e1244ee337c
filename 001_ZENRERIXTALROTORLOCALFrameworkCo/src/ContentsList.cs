/*
 * Holds one content entry with no logic: some flags are strings (adult_yn) and others booleans
 * (drm_yn, IsAdultYn).
 */
using System;
using System.Json;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    public class ContentsList
    {
        public String vod_code { get; set; }
        public String adult_yn { get; set; }
        public String name { get; set; }
        public String frequency { get; set; }
        public String REMAINDAY { get; set; }
        public String name_ko { get; set; }
        public String image { get; set; }
        public Boolean drm_yn { get; set; }
        public String contentType { get; set; }
        public String subject { get; set; }

        /// <summary>
        /// Separate from adult_yn; nothing here sets one from the other.
        /// </summary>
        public Boolean IsAdultYn { get; set; }

        public Boolean More { get; set; }

        public Boolean unMore { get; set; }
        public Int32 Height { get; set; }
    }
}
