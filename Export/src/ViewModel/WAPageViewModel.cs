/*
 * Lets the user enter, or pick from a list, a web access URL, username and password, checks the
 * connection live, and stores the entry in the repository. Validation goes through IDataErrorInfo:
 * when a binding asks about WAUrl, Password or Username, the indexer waits on an async connection
 * test, which updates the status text, the spinner and the connection flag. A successful login
 * fills the access name and writes the server's version into the version object given at
 * construction, and IsValid returns that flag. On moving to the next page, the entry is added to
 * or updated in the repository, and its URL and username are copied into the configuration. The
 * known-systems list supports loading an entry by double click and deleting one, which is refused
 * while a configuration uses it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Export.DataAccess;
using Export.Infrastructure;
using Export.Model;
using Export.Properties;
using ExportService.Contract;
using ObbeTix.Tools;
using ObbeTix.Tools2;
using DevExpress.Xpf.Editors;
using System.Net;
using DevExpress.Xpf.Grid;

namespace Export.ViewModel
{
    public class WAPageViewModel : ConfigWizardPageViewModelBase, IDataErrorInfo
    {
        #region Fields

        private ObservableCollection<WAccess> webAccessSystems = new ObservableCollection<WAccess>();
        private WAccessRepository waccessRepository = App.WaccessRepository;
        private ConfigurationRepository configRepository = App.ConfigRepository;
        /// <summary>
        /// Working copy the bound properties read and write; stored entries are copied into it
        /// rather than edited directly.
        /// </summary>
        private WAccess waccess = new WAccess();
        /// <summary>
        /// Stored entry the working copy came from; null means the entry is new, which is how
        /// AddClick chooses between add and update.
        /// </summary>
        private WAccess originalWaccess;
        /// <summary>
        /// Set by ValidateURL; returned both by Error and by the indexer for WAUrl.
        /// </summary>
        private string errorMessage = null;
        private Visibility anspinner;
        private string statusconnection;
        /// <summary>
        /// Becomes true only after QueryInfoAsync succeeds, and any change to the URL, username or
        /// password resets it to false.
        /// </summary>
        private bool waConnectionIsLive;
        private ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion;

        private RelayCommand<object> selectdoubleclickcommand;
        private RelayCommand<object> delcommand;
        private RelayCommand<object> pwdlostfocuscommand;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Refreshes the repository, loads the entry matching the given URL and username into the
        /// working copy, then fills the list of known systems.
        /// </summary>
        public WAPageViewModel(string url, string username, ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion)
        {
            this.supportedWebAccessVersion = supportedWebAccessVersion;

            // Runs before the lookup and the list fill below, so both read the refreshed
            // repository.
            waccessRepository.SyncAndRefresh();
            ANSpinner = Visibility.Hidden;
            if (!String.IsNullOrWhiteSpace(url))
            {
                // A blank URL skips the lookup and leaves a new, empty working copy.
                originalWaccess = waccessRepository.GetWAccessByUrlUsername(url, username);
                if (originalWaccess != null)
                    originalWaccess.CopyTo(waccess);
            }
            if (waccess == null)
            {
                StatusConnection = Strings.WAPageViewModel_Offline;
                return;
            }

            PopulateKnownWASystems();
        }
        #endregion Constructor

        #region Properties

        public WAccess Waccess
        {
            get { return waccess; }
        }

        public string StatusConnection
        {
            set
            {
                statusconnection = value;
                OnPropertyChanged("StatusConnection");
                // The status icon is derived from this text, so it is notified as well.
                OnPropertyChanged("WebAccessStatusImg");
            }
            get { return statusconnection; }
        }

        public string WebAccessStatusImg
        {
            get
            {
                // Maps status text to an icon: online, one of three offline-type texts, and
                // anything else to the searching icon. For example, the combined "Offline
                // 500-message" text from CheckWAValidity matches none of the offline texts exactly
                // and shows the searching icon.
                if (StatusConnection == Strings.WAPageViewModel_Online)
                    return "../Images/Icons/WebAccess_Online-24x24.png";
                if (StatusConnection == Strings.WAPageViewModel_Offline || StatusConnection == Strings.WAPageViewModel_WrongUsernamePassword || StatusConnection == Strings.Config_Error_MissingWebExplorer)
                    return "../Images/Icons/WebAccess_Offline-24x24.png";
                return "../Images/Icons/WebAccess_Searching-24x24.png";
            }
        }

        public Visibility ANSpinner
        {
            set
            {
                anspinner = value;
                OnPropertyChanged("ANSpinner");
            }
            get { return anspinner; }
        }

        public ObservableCollection<WAccess> WebAccessSystems
        {
            get { return webAccessSystems; }
        }

        public string AccessName
        {
            set
            {
                // The notification is raised only on a real change.
                if (value != waccess.AccessName)
                {
                    waccess.AccessName = value;
                    OnPropertyChanged("AccessName");
                }
            }
            get { return waccess.AccessName; }
        }

        public string Password
        {
            set
            {
                if (value != waccess.Password)
                {
                    // A new password invalidates the last check and clears the access name, so the
                    // name has to come back from the next successful check.
                    waConnectionIsLive = false;
                    waccess.Password = value;
                    AccessName = String.Empty;
                    OnPropertyChanged("AccessName");
                    OnPropertyChanged("Password");
                }
            }
            get { return waccess.Password; }
        }

        public string Username
        {
            set
            {
                if (value != waccess.Username)
                {
                    // The same reset as for the password: the flag and the access name are
                    // cleared.
                    waConnectionIsLive = false;
                    waccess.Username = value;
                    AccessName = String.Empty;
                    OnPropertyChanged("AccessName");
                    OnPropertyChanged("Username");
                }
            }
            get { return waccess.Username; }
        }

        public string WAUrl
        {
            set
            {
                if (value.Contains("://") == false) { value = "http://" + value; }
                if (value != waccess.WAUrl)
                {
                    waConnectionIsLive = false;
                    waccess.WAUrl = value;
                    OnPropertyChanged("WAUrl");
                }
            }
            get { return waccess.WAUrl; }
        }

        public override string DisplayName { get { return Strings.WAPageViewModel_DisplayName; } }

        /// <summary>
        /// The label text depends on which assembly variant is running.
        /// </summary>
        public override string DisplayLabel { get { return (App.IsSKOVassembly ? Strings.WAPageViewModel_DisplayLabel : Strings.WAPageViewModel_DisplayLabelBD); } }

        #endregion Properties

        #region Commands 

        public RelayCommand<object> SelectDoubleClickCommand
        {
            get
            {
                // Each command is created on first access and then reused.
                if (selectdoubleclickcommand == null)
                {
                    selectdoubleclickcommand = new RelayCommand<object>(
                        p => SelectDoubleClick(p)
                        );
                }
                return selectdoubleclickcommand;
            }
        }

        public RelayCommand<object> DelCommand
        {
            get
            {
                if (delcommand == null)
                {
                    delcommand = new RelayCommand<object>(
                    p => DelClick(p));
                }
                return delcommand;
            }
        }

        public RelayCommand<object> PwdLostFocusCommand
        {
            get
            {
                if (pwdlostfocuscommand == null)
                {
                    pwdlostfocuscommand = new RelayCommand<object>(
                    p => PwdLostFocus(p));
                }
                return pwdlostfocuscommand;
            }
        }

        #endregion Commands

        #region Methods

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            get { return errorMessage; }
        }

        /// <summary>
        /// Each time the binding asks about WAUrl, Password or Username, a network test runs on a
        /// pool thread and the caller blocks on Wait until it ends. The Password query returns no
        /// message and only updates the status, and the Username query returns the format check
        /// while the connection test still runs.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string result = null;

                if (propertyName == "WAUrl")
                {
                    // Task.Run keeps the await continuations off the calling thread, so Wait does
                    // not wait on a continuation that needs that same thread.
                    Task.Run(async () => await ValidateURL()).Wait();
                    result = errorMessage;
                }
                if (propertyName == "Password")
                {
                    Task.Run(async () => await CheckWAValidity()).Wait();
                }
                if (propertyName == "Username")
                {
                    result = waccess.ValidateUsername();
                    Task.Run(async () => await CheckWAValidity()).Wait();
                }
                if (propertyName == "AccessName")
                {
                    result = waccess.ValidateAccessName();
                }

                // Makes commands re-check whether they can run, so the wizard's navigation follows
                // the updated connection flag.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();

                return result;
            }
        }

        #endregion

        public void OnRequestClose()
        {
        }

        /// <summary>
        /// Next is allowed only after the current URL, username and password have passed a live
        /// login.
        /// </summary>
        internal override bool IsValid()
        {
            return waConnectionIsLive;
        }

        internal override void PriorMoveToNextPage(object cfg)
        {
            if (cfg is Configuration config)
            {
                // Saves first, so the entry the configuration refers to by URL and username exists
                // in the repository.
                AddClick();

                config.WAUrl = WAUrl;
                config.Username = Username;
            }
        }

        #endregion Methods

        #region Private

        private void PopulateKnownWASystems()
        {
            // Refills the same collection in place, so views bound to WebAccessSystems keep their
            // reference.
            webAccessSystems.Clear();
            foreach (WAccess item in waccessRepository.WASystems)
                webAccessSystems.Add(item);
        }

        /// <summary>
        /// Checks only that the URL answers, without credentials. Connect and name-resolution
        /// failures set the invalid-URL message, a timeout or an HTTP 404 or 405 sets an empty
        /// string instead, and any other failure leaves the message null; in every failing case the
        /// status shows offline.
        /// </summary>
        private async Task ValidateURL()
        {
            try
            {
                errorMessage = null;
                // The spinner is shown before the blank-URL exit, and finally hides it again.
                ANSpinner = Visibility.Visible;
                if (String.IsNullOrWhiteSpace(WAUrl))
                    return;

                StatusConnection = Strings.WAPageViewModel_Searching;

                using (WAClient waClient = new WAClient())
                {
                    waClient.SetBaseAddress(WAUrl);

                    // The true argument is passed straight to TestConnectionAsync.
                    if (await waClient.TestConnectionAsync(true) == false)
                    {
                        StatusConnection = Strings.WAPageViewModel_Offline;
                        if (waClient.LastExceptionCode == WebExceptionStatus.ConnectFailure ||
                            waClient.LastExceptionCode == WebExceptionStatus.NameResolutionFailure)
                            errorMessage = Strings.Config_Error_InvalidWAUrl;
                        else if (waClient.LastExceptionCode == WebExceptionStatus.Timeout)
                        {
                            errorMessage = string.Empty;
                        }
                        else if (waClient.LastExceptionCode == WebExceptionStatus.ProtocolError &&
                            (waClient.LastStatusCode == System.Net.HttpStatusCode.NotFound ||
                            waClient.LastStatusCode == System.Net.HttpStatusCode.MethodNotAllowed))
                        {
                            errorMessage = string.Empty;
                        }
                        return;
                    }
                    else
                    {
                        StatusConnection = Strings.WAPageViewModel_Online;
                    }
                }
            }
            catch (Exception)
            {
                StatusConnection = Strings.WAPageViewModel_Offline;
                // Any exception, including one from SetBaseAddress on a malformed URL, is treated
                // as an invalid URL.
                errorMessage = Strings.Config_Error_InvalidWAUrl;
            }
            finally
            {
                ANSpinner = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Logs in with the current URL, username and password and sets waConnectionIsLive from the
        /// result. A blank URL clears both the flag and the status text without contacting
        /// anything.
        /// </summary>
        private async Task CheckWAValidity()
        {
            try
            {
                ANSpinner = Visibility.Visible;

                if (String.IsNullOrWhiteSpace(WAUrl))
                {
                    waConnectionIsLive = false;
                    StatusConnection = String.Empty;
                    return;
                }

                StatusConnection = Strings.WAPageViewModel_Searching;

                using (WAClient waClient = new WAClient())
                {
                    waClient.SetBaseAddress(WAUrl);
                    // The password is converted to a SecureString; a null password is passed on as
                    // null.
                    waClient.SetAuth(Username, (Password == null ? null : Password.ToSecureString()));

                    if (await waClient.QueryInfoAsync())
                    {
                        StatusConnection = Strings.WAPageViewModel_Online;

                        // On success the access name comes from the server's farm name.
                        AccessName = waClient.FarmName;

                        // The detected version is written into the object given at construction,
                        // so every holder of that object sees it.
                        supportedWebAccessVersion.WebAccessVersion = waClient.WAVersion;

                        waConnectionIsLive = true;
                    }
                    else
                    {
                        waConnectionIsLive = false;
                        // A 401 gets the wrong-credentials text, and any other failure shows
                        // "Offline", the status code and the server message, such as "Offline
                        // 500-message".
                        if (waClient.LastStatusCode == HttpStatusCode.Unauthorized)
                            StatusConnection = Strings.WAPageViewModel_WrongUsernamePassword;
                        else
                            StatusConnection = Strings.WAPageViewModel_Offline + " " + waClient.LastStatusCode + "-" + waClient.LastServerMessage;
                    }
                }
            }
            catch (Exception)
            {
                waConnectionIsLive = false;
                StatusConnection = Strings.WAPageViewModel_Offline;
            }
            finally
            {
                ANSpinner = Visibility.Hidden;
                // Re-checked after every attempt, because the flag that IsValid returns may have
                // changed.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Saves the working copy. A new entry reuses the ID of a stored entry with the same URL
        /// and username, or is added if there is none. A loaded entry with the same URL is updated,
        /// while a changed URL clears the ID and adds a new entry, leaving the old one stored.
        /// Afterwards originalWaccess points at the stored entry, so a second save updates instead
        /// of adding again.
        /// </summary>
        private void AddClick()
        {
            if (originalWaccess == null)
            {
                WAccess sameWAObj = waccessRepository.GetWAccessByUrlUsername(WAUrl, Username);
                if (sameWAObj == null)
                {
                    waccessRepository.AddWAccess(waccess);
                    originalWaccess = waccessRepository.GetWAccessByUrlUsername(WAUrl, Username);
                }
                else
                {
                    waccess.ID = sameWAObj.ID;
                    waccessRepository.UpdateWAccess(waccess);
                    originalWaccess = waccessRepository.GetWAccessByUrlUsername(WAUrl, Username);
                }
            }
            else if (originalWaccess.WAUrl == waccess.WAUrl)
            {
                // same url as before - just update the data of this url
                waccessRepository.UpdateWAccess(waccess);
            }
            else
            {
                // url is changed - start a new url
                waccess.ID = String.Empty;
                waccessRepository.AddWAccess(waccess);
                originalWaccess = waccessRepository.GetWAccessByUrlUsername(WAUrl, Username);
            }

            PopulateKnownWASystems();
        }

        /// <summary>
        /// Loads an entry from the list into the working copy and immediately checks the
        /// connection; entries that are not WAccess or have a blank URL are ignored.
        /// </summary>
        private async void SelectDoubleClick(object obj)
        {
            if (!(obj is WAccess selected) || string.IsNullOrWhiteSpace(selected.WAUrl))
                return;

            // The list item itself becomes the original, so the next save updates it as long as
            // the URL is unchanged.
            originalWaccess = selected;
            originalWaccess.CopyTo(waccess);

            // The notifications are raised by hand because the data was copied past the property
            // setters.
            OnPropertyChanged("WAUrl");
            OnPropertyChanged("Username");
            OnPropertyChanged("Password");
            OnPropertyChanged("AccessName");

            await CheckWAValidity();
        }

        /// <summary>
        /// Deletion is refused while a configuration uses the same URL and username, and otherwise
        /// needs a Yes from the user. The list is refreshed only when the repository reports the
        /// entry as removed.
        /// </summary>
        private void DelClick(object obj)
        {
            WAccess waToDelete = obj as WAccess;
            if (configRepository.IsWAUrlUsernameUsed(waToDelete.WAUrl, waToDelete.Username))
            {
                MessageBox.Show(string.Format(Strings.WAPageViewModel_DelWA_WAInUse, waToDelete.AccessName),
                                Strings.WAPageViewModel_DelWA_MessageTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            if (System.Windows.MessageBox.Show(string.Format(Strings.WAPageViewModel_DelWA_Delete, waToDelete.AccessName),
                                        Strings.WAPageViewModel_DelWA_MessageTitle,
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            if (waccessRepository.RemoveWAUrl(waToDelete))
                PopulateKnownWASystems();
        }

        /// <summary>
        /// On focus loss, pushes the password editor's text into its binding source, which runs the
        /// Password setter and its validation.
        /// </summary>
        private void PwdLostFocus(object obj)
        {
            if (!(obj is PasswordBoxEdit pwd))
                return;

            FrameworkElement element = pwd;
            var bindingExpression = element.GetBindingExpression(TextEditBase.TextProperty);
            bindingExpression?.UpdateSource();
        }

        #endregion
    }
}
