/*
 * Holds one folder path as a plain, freely settable property, with no validation.
 */
namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    class RootFolder
    {


        

        /** 폴더의 경로 */
        public string FolderPath
        {
            get;
            set;
        }

        
    }
}
