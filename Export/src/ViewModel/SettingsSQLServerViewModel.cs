/*
 * Edits the SQL Server connection settings held in App.SQLServerSettings: server, username and
 * password. The constructor syncs them and copies them into local fields, and bindings edit only
 * those copies. SaveAndClose writes the copies back, saves them and raises RequestClose, while
 * Cancel closes without writing. TestConnection builds a separate SQLServer object from the
 * current values and runs its test on a worker thread behind a wait indicator.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Export.Infrastructure;
using Export.Model;

namespace Export.ViewModel
{
   public class SettingsSQLServerViewModel : ViewModelBase
   {
      private string server;     
      private string username;
      private string password;
      private bool showWaitIndicator;
      private string waitingText;

      RelayCommand okcommand; // Command to Close
      RelayCommand cancelcommand; // Command to Close
      RelayCommand testcommand; // Command to Test the Connection

      public SettingsSQLServerViewModel()
      {
         // Sync is called before the values are copied, so the fields start from the settings as
         // they stand after it.
         App.SQLServerSettings.Sync();

         server = App.SQLServerSettings.Server;         
         username = App.SQLServerSettings.Username;
         password = App.SQLServerSettings.Password;
      }

      public event EventHandler RequestClose;

      public string IconName
      {
         get
         {
            return "../Images/Icons/sqlserver-16x16.png";
         }
      }

      /// <summary>
      /// Each setter raises PropertyChanged on every assignment, even when the value is unchanged.
      /// </summary>
      public string Server
      {
        get { return this.server; }
        set
        {
          this.server = value;
          this.OnPropertyChanged("Server");
        }
      }

      public string Username
      {
         get { return this.username; }
         set
         {
            this.username = value;
            this.OnPropertyChanged("Username");
         }
      }

      public string Password
      {
         get { return this.password; }
         set
         {
            this.password = value;
            this.OnPropertyChanged("Password");
         }
      }

      public bool ShowWaitIndicator
      {
         get
         {
            return showWaitIndicator;
         }
         set
         {
            if (value != showWaitIndicator)
            {
               showWaitIndicator = value;
               OnPropertyChanged("ShowWaitIndicator");
            }
         }
      }

      /// <summary>
      /// Gets or sets the waiting text.
      /// </summary>
      public string WaitingText
      {
         get { return waitingText; }
         set
         {
            if (value != waitingText)
            {
               waitingText = value;
               OnPropertyChanged("WaitingText");
            }
         }
      }


      public RelayCommand OKCommand
      {
         get
         {
            if (okcommand == null)
            {
               okcommand = new RelayCommand(() => SaveAndClose());
            }

            return okcommand;
         }
      }

      public RelayCommand CancelCommand
      {
         get
         {
            if (cancelcommand == null)
            {
               cancelcommand = new RelayCommand(() => CancelAndClose());
            }

            return cancelcommand;
         }
      }

      public RelayCommand TestCommand
      {
        get
        {
          if (testcommand == null)
          {
            testcommand = new RelayCommand(() => TestConnection());
          }

          return testcommand;
        }
      }

      /// <summary>
      /// No field is checked here; values are stored as entered and SaveData runs before the close
      /// request.
      /// </summary>
      public void SaveAndClose()
      {
         App.SQLServerSettings.Server = Server;
         App.SQLServerSettings.Username = Username;
         App.SQLServerSettings.Password = Password;
         App.SQLServerSettings.SaveData();
         NotifyRequestClose();
      }

      public void CancelAndClose()
      {
         NotifyRequestClose();         
      }

      /// <summary>
      /// Declared async void to serve as a command handler; awaiting Task.Run keeps the UI thread
      /// responsive while the indicator is visible.
      /// </summary>
      public async void TestConnection()
      {
         try
         {
            WaitingText = Export.Properties.Strings.SQLServer_TestingConnection;
            ShowWaitIndicator = true;

            SQLServer sqlServerDB = new SQLServer()
            {
               Server = this.Server,
               Username = this.Username,
               Password = this.Password
            };

            string error = null;
            // The captured error variable is filled by TestConnection on the worker thread and
            // read after the await for either message box.
            if (await Task.Run(() => sqlServerDB.TestConnection(out error)))
               MessageBox.Show(error, "SQL Server Connection", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
               MessageBox.Show(error, "Error in Connection to SQL Server DB", MessageBoxButton.OK, MessageBoxImage.Stop);
         }
         finally
         {
            // Clears the indicator on success, failure and exception alike.
            ShowWaitIndicator = false;
         }
      }

      private void NotifyRequestClose()
      {
         if (RequestClose != null)
            RequestClose(this, EventArgs.Empty);
      }
   }
}
