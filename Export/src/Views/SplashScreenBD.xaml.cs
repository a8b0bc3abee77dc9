using DevExpress.Xpf.Core;

namespace Export.Views
{
    /// <summary>
    /// The splash shown at start-up when the brand flag (App.IsSKOVassembly) is not set.
    /// </summary>
    public partial class SplashScreenBD : ISplashScreen
    {
        public SplashScreenBD()
        {
            this.InitializeComponent();
        }

        public void Progress(double value)
        {
            this.progressBar.Value = value;
        }

        public void CloseSplashScreen()
        {
            Close();
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }
    }
}
