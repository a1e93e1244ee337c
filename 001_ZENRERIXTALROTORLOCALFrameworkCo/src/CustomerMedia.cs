/*
 * CustomerMedia holds one media file's name, path and expiry text; the constructor leaves
 * MediaCode, DrmKey, Drm_license_server and BroadURL null, to be set afterwards. CustomerMedias is
 * an ObservableCollection of these entries that adds five of them to itself when it is
 * constructed, so a new instance starts out filled and raises change notifications for any later
 * additions or removals.
 */
using System;
using System.Collections.ObjectModel;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility
{
    public class CustomerMedia
    {
        public String FileName { get; set; }
        public String FilePath { get; set; }
        public String MediaCode { get; set; }
        public String DrmKey { get; set; }
        public String ExpiresDate { get; set; }
        public String Drm_license_server { get; set; }
        public String BroadURL { get; set; }

        /// <summary>
        /// The expiry is stored as given text; no date parsing happens, so any format is accepted.
        /// </summary>
        public CustomerMedia(String filename, String filepath, String expires)
        {
            this.FileName = filename;
            this.FilePath = filepath;
            this.ExpiresDate = expires;
            
        }
    }

    public class CustomerMedias : ObservableCollection<CustomerMedia>
    {
        /// <summary>
        /// The five entries are identical in every field, and the collection does not reject
        /// duplicates, so a count of five does not mean five distinct files.
        /// </summary>
        public CustomerMedias()
            : base()
        {
            this.Add(new CustomerMedia("[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid", "F:\\영화\\[킬빌 더 홀 블러디]\\[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid.avi",
              "2015-04-16 17:11:06"));

            this.Add(new CustomerMedia("[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid", "F:\\영화\\[킬빌 더 홀 블러디]\\[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid.avi",
              "2015-04-16 17:11:06"));

            this.Add(new CustomerMedia("[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid", "F:\\영화\\[킬빌 더 홀 블러디]\\[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid.avi",
              "2015-04-16 17:11:06"));

            this.Add(new CustomerMedia("[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid", "F:\\영화\\[킬빌 더 홀 블러디]\\[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid.avi",
              "2015-04-16 17:11:06"));

            this.Add(new CustomerMedia("[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid", "F:\\영화\\[킬빌 더 홀 블러디]\\[감독무삭제판.uploader-kill.bill.the.whole.bloody.affair].2012.DVDrip.xvid.avi",
              "2015-04-16 17:11:06"));

        }
    }
}
