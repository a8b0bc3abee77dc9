using System.Windows.Controls;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for ConfigWizardView.xaml
    /// </summary>
    public partial class ConfigWizardView : UserControl
    {
        public ConfigWizardView()
        {
            InitializeComponent();
        }
    }
}
