/*
 * Edits the MySQL connection settings held in App.MySQLSettings. The constructor syncs them and
 * copies them into local fields, the bound properties change only those copies, and SaveAndClose
 * writes them back and saves them before raising RequestClose. Cancel raises RequestClose without
 * writing anything, so edits are dropped. TestConnection builds a separate MySQLDB from the
 * current field values and runs its test on a worker thread while the wait indicator is shown, so
 * an unsaved edit can be tried first.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Export.Infrastructure;
using Export.Model;

namespace Export.ViewModel
{
   public class SettingsMySQLViewModel : ViewModelBase
   {
      private string hostname;
      private string port;
      private string username;
      private string password;
      private bool showWaitIndicator;
      private string waitingText;

      RelayCommand okcommand; // Command to Close
      RelayCommand cancelcommand; // Command to Close
      RelayCommand testcommand; // Command to Test the Connection

      public SettingsMySQLViewModel()
      {
         // Sync is called before the values are copied, so the fields reflect the settings as they
         // stand after it.
         App.MySQLSettings.Sync();

         hostname = App.MySQLSettings.Hostname;
         // The port is kept as text so the box can hold any input; it is parsed only when saving
         // or testing.
         port = App.MySQLSettings.Port.ToString();
         username = App.MySQLSettings.Username;
         password = App.MySQLSettings.Password;
      }

      public event EventHandler RequestClose;

      public string IconName
      {
         get
         {
            return "../Images/Icons/mySQL-16x16.png";
         }
      }

      /// <summary>
      /// These setters store the value without raising PropertyChanged, so changes flow from the
      /// view into the fields and not back.
      /// </summary>
      public string Hostname
      {
         get { return this.hostname; }
         set
         {
            this.hostname = value;            
         }
      }

      public string Port
      {
         get { return this.port; }
         set
         {
            this.port = value;
         }
      }

      public string Username
      {
         get { return this.username; }
         set
         {
            this.username = value;            
         }
      }

      public string Password
      {
         get { return this.password; }
         set
         {
            this.password = value;           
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

      public void SaveAndClose()
      {
          App.MySQLSettings.Hostname = Hostname;
          int num;
          // A port such as "abc" fails TryParse, shows the message and returns before SaveData and
          // before the close request, so the dialog stays open.
          if (!int.TryParse(Port, out num))
          {
             MessageBox.Show("The port must be a number.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
             return;
          }
          App.MySQLSettings.Port = num;
          App.MySQLSettings.Username = Username;
          App.MySQLSettings.Password = Password;
          // Saving happens only after every field has been copied back, and the close request
          // follows it.
          App.MySQLSettings.SaveData();
          this.NotifyRequestClose();
      }

      public void CancelAndClose()
      {
         NotifyRequestClose();         
      }

      /// <summary>
      /// Declared async void to serve as a command handler; awaiting Task.Run keeps the UI thread
      /// free, so the wait indicator can render during the test.
      /// </summary>
      public async void TestConnection()
      {
         try
         {
            WaitingText = Properties.Strings.MySQL_DB_TestingConnection;
            ShowWaitIndicator = true;
            int num = 0;
            // If the port is not a number, TryParse sets num to 0, so the test is attempted with
            // port 0 instead of stopping.
            int.TryParse(this.Port, out num);
            MySQLDB mySqlDB = new MySQLDB()
            {
               Hostname = this.Hostname,
               Port = num,
               Username = this.Username,
               Password = this.Password
            };
            string error = null;
            // The lambda writes into the captured error variable on the worker thread; it is read
            // only after the await, so the message box shows what TestConnection produced.
            if (await Task.Run(() => mySqlDB.TestConnection(out error)))
            {
               ShowWaitIndicator = false;
               MessageBox.Show(error, "MySQL Connection", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
               ShowWaitIndicator = false;
               MessageBox.Show(error, "Error in Connection to MySQL DB", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
         }
         finally
         {
            // The finally block hides the indicator even when the test throws.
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
