/*
 * Splash window driven through the ISplashScreen calls, with a progress bar that can show a value
 * or run indeterminate. Closing plays the "board" storyboard from the window's resources, and the
 * window closes only when that animation completes.
 */
using System;
using DevExpress.Xpf.Core;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : ISplashScreen
    {
        private System.Windows.Media.Animation.Storyboard board => (System.Windows.Media.Animation.Storyboard)Resources["board"];

        public SplashScreen()
        {
            this.InitializeComponent();
            board.Completed += new EventHandler(OnAnimationCompleted);
        }

        //Progress bar progress % value
        public void Progress(double value)
        {
            this.progressBar.Value = value;
        }

        /// <summary>
        /// Returns at once; the window stays open until OnAnimationCompleted runs.
        /// </summary>
        public void CloseSplashScreen()
        {
            board.Begin(this);
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // The handler removes itself before closing, so the storyboard no longer points back
            // to this window.
            board.Completed -= new EventHandler(OnAnimationCompleted);
            Close();
        }
    }
}
