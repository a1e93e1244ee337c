using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Media;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// 키보드 사용 안내 팝업 UI입니다.
    /// </summary>
    public partial class KeyBoardUseGuide : UserControl
    {
        #region Constructor
        /// <summary>
        /// 키보드 사용 안내 팝업 생성자 입니다.
        /// </summary>
        public KeyBoardUseGuide()
        {            
            InitializeComponent();
            
            // Marking right-clicks handled keeps them from bubbling to the host, so the
            // Silverlight context menu never opens over the popup.
            this.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler((s, e) => { e.Handled = true; });
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// 키보드 사용 상세 안내 창 닫기 버튼을 눌렀을 때 호출됩니다.
        /// </summary>
        /// <param name="sender">이벤트를 발생시킨 컨트롤</param>
        /// <param name="e">이벤트 인자</param>
        private void x_copy_2_Click(object sender, RoutedEventArgs e)
        {
            // Closing reports Cancel, since the guide only shows information and has no result to
            // confirm; callers waiting on the dialog should treat it as dismissed.
            ModalDialogController.Close(this, new ModalDialogEventArgs(ModalDialogEventArgs.Result.Cancel));
        }
        #endregion
    }
}
