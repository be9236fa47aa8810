namespace CALTETIX.Softphone.DataMeeting.Common
{
    using System.Windows.Forms;

    /// <summary>
    /// 表示されないフォーム
    /// </summary>
    public class InvisibleForm : Form
    {
        /// <summary>
        /// コンストラクタ(Run前でもBeginInvokeできるようハンドルを作る)
        /// </summary>
        public InvisibleForm()
        {
            CreateHandle();
        }

        /// <summary>
        /// フォームを常に非表示にする
        /// </summary>
        /// <param name="value">表示要求(無視する)</param>
        protected override void SetVisibleCore(bool value)
        {
            // Passing false whatever value is asked keeps the form hidden, even when
            // Application.Run shows it.
            base.SetVisibleCore(false);
        }
    }
}
