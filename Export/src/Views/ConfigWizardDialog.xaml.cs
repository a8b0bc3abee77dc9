/*
 * Hosts the configuration wizard. The constructor builds a ConfigWizardViewModel from the given
 * configuration and edit type, makes it the DataContext, and listens to its RequestClose and
 * RequestUpdateLeftNav events. Closing, whether the view model asks for it or the closing handler
 * runs, turns the view model's nullable Result into DialogResult, and null becomes false.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Export.Services;
using Export.ViewModel;
using ExportService.Contract;
using System;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for ConfigWizardDialog.xaml
    /// </summary>
    public partial class ConfigWizardDialog : DXWindow
    {
        
        public ConfigWizardDialog(Configuration config, WizardEditType wet)
        {
            InitializeComponent();
            // A null config is replaced with a new one, so the view model always gets an object to
            // edit.
            if (config == null)
            {
                config = new ExportService.Contract.Configuration();
            }

            ConfigWizardViewModelObject = new ConfigWizardViewModel(config, wet);
            ConfigWizardViewModelObject.RequestClose += OnViewModelRequestClose;
            ConfigWizardViewModelObject.RequestUpdateLeftNav += OnRefreshLeftNav;

            DataContext = ConfigWizardViewModelObject;
        }

        public ConfigWizardViewModel ConfigWizardViewModelObject
        {
            get => configWizardViewModelObject;
            set => configWizardViewModelObject = value;
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog. A null Result is passed on
        /// as false, so the caller never reads null.
        /// </summary>
        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            if (!ConfigWizardViewModelObject.Result.HasValue)
            {
                DialogResult = false;
                return;
            }
            DialogResult = ConfigWizardViewModelObject.Result;
        }

        /// <summary>
        /// Refreshes the left navigation list's items. This happens only when the window's Content
        /// is a ConfigWizardView.
        /// </summary>
        private void OnRefreshLeftNav(object sender, EventArgs e)
        {
            (Content as ConfigWizardView)?.ItemLeftNav.Items.Refresh();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // BeforeClose runs before Result is read, so any change it makes to Result decides the
            // returned DialogResult.
            ConfigWizardViewModelObject.BeforeClose();
            if (!ConfigWizardViewModelObject.Result.HasValue)
            {
                DialogResult = false;
                return;
            }
            DialogResult = ConfigWizardViewModelObject.Result;

        }

        #region Local Data

        private ConfigWizardViewModel configWizardViewModelObject;

    #endregion

    }
}
