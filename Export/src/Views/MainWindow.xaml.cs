/*
 * Keeps the application alive in the system tray. Closing the window only hides it, unless
 * shutdown was started through the tray Exit item, which sets the static flag before calling
 * Application.Shutdown. A NotifyIcon built in the constructor carries a Show, Hide, run-at-startup
 * and Exit menu, and shows balloons for notifications and errors raised by MainWindowViewModel. On
 * application exit the view model is disposed and then the icon. Grid handlers remember the
 * focused row before a layout refresh and focus it again when the items source changes.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Export.Properties;
using Export.Services;
using Export.ViewModel;
using DXWindow = DevExpress.Xpf.Core.DXWindow;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MenuItem = System.Windows.Forms.MenuItem;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Microsoft.Win32;
namespace Export.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DevExpress.Xpf.Core.DXWindow, IMainWindow
    {
        /// <summary>
        /// The flag is static so IsShuttingDown can reach it. While it is false, MainWindowClosing
        /// cancels every close and hides the window instead.
        /// </summary>
        private static bool shutdownInitiated;
        /// <summary>
        /// Created during construction. The handlers below use it without a null check, except
        /// OnExit's final disposal.
        /// </summary>
        private NotifyIcon notificationIcon;
        /// <summary>
        /// Holds the last non-negative focused row handle and starts at 0.
        /// </summary>
        private int currentRowHandle;

        public MainWindow()
        {
            #region Build the Window, its DataContext , connect GridControl with GridView and set Events for Handling Notifications, geometry and size

            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // OnExit is hooked only when an Application object exists. Without one, the exit
            // balloon and icon disposal never run.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Exit += OnExit;
            }

            Closing += MainWindowClosing;

            // Create Trayicon
            CreateNotificationBalloonService();

            // The view model receives this window as its IMainWindow. Its error messages and its
            // notifications both go to the same balloon handler.
            MainWindowViewModel viewModel = new MainWindowViewModel(this);
            DataContext = viewModel;
            viewModel.OnServiceErrorMsg += OnNotificationFromService;
            viewModel.OnServiceNotification += OnNotificationFromService;

            // Remembering which row was selected and when changed selecting another
            grid1.ItemsSourceChanged += Grid1_ItemsSourceChanged;
            gridview1.BeforeLayoutRefresh += Gridview1_BeforeLayoutRefresh;
        }

        #endregion
        #region Local properties

        /// <summary>
        /// Gives other code static access to shutdownInitiated. Setting it to true lets the next
        /// close go through instead of hiding the window.
        /// </summary>
        public static bool IsShuttingDown
        {
            get { return shutdownInitiated; }
            set { shutdownInitiated = value; }
        }

        /// <summary>
        /// The icon and both balloon titles below choose between two resource variants based on
        /// App.IsSKOVassembly.
        /// </summary>
        public Icon TrayIcon => App.IsSKOVassembly ? Strings.Program_Program : Strings.Program_ProgramBD;

        /// <summary>
        /// This entry assembly name is the title for service notification balloons.
        /// </summary>
        public string DisplayName => System.Reflection.Assembly.GetEntryAssembly().GetName().Name;

        public string DisplayNameClosing => App.IsSKOVassembly ? Strings.MainWindowViewModel_Closing : Strings.MainWindowViewModel_ClosingBD;

        public string DisplayNameExiting => App.IsSKOVassembly ? Strings.MainWindowViewModel_Exiting : Strings.MainWindowViewModel_ExitingBD;


        #endregion

        #region Handling of Gridview stuff, when data changes externally, stay on the same focus row

        /// <summary>
        /// Remembering which row was showed before updating gridview
        /// </summary>

        protected void Gridview1_BeforeLayoutRefresh(object sender, DevExpress.Xpf.Core.CancelRoutedEventArgs e)
        {
            // Negative handles are skipped, so a refresh while no data row is focused keeps the
            // previous saved value.
            if (gridview1.FocusedRowHandle >= 0) currentRowHandle = gridview1.FocusedRowHandle;
        }

        // Focussing the last selected row when externally updating
        protected void Grid1_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Focus is restored only when it has moved and the saved handle is below
            // VisibleRowCount. For example, a saved 5 with 4 visible rows leaves focus alone.
            // BeginSelection and EndSelection group the unselect and select into one batch.
            if (gridview1.FocusedRowHandle != currentRowHandle && currentRowHandle < grid1.VisibleRowCount)
            {
                gridview1.DataControl.BeginSelection();
                gridview1.DataControl.UnselectAll();
                gridview1.DataControl.SelectItem(currentRowHandle);
                gridview1.FocusedRowHandle = currentRowHandle;
                gridview1.DataControl.EndSelection();
            }
        }



        #endregion

        #region Notification balloon service and tray menu

        private void CreateNotificationBalloonService()
        {
            notificationIcon = new NotifyIcon {Icon = TrayIcon };
            notificationIcon.MouseClick += MyNotifyIcon_MouseClick;
            notificationIcon.MouseDoubleClick += MyNotifyIcon_MouseDoubleClick;

            notificationIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem menuItemTrayShow = new System.Windows.Forms.MenuItem(Strings.TrayMenu_Show, (s, e) =>
            {
                Show();
            });
            System.Windows.Forms.MenuItem menuItemTrayHide = new System.Windows.Forms.MenuItem(Strings.TrayMenu_Hide, (s, e) =>
            {
                Hide();
            });
            // A "-" caption makes a separator line in a WinForms menu.
            System.Windows.Forms.MenuItem menuTraySplit = new System.Windows.Forms.MenuItem("-");
            System.Windows.Forms.MenuItem menuItemTrayStartup = new System.Windows.Forms.MenuItem(Strings.TrayMenu_OnStartup);
            // The check mark is read from the registry before the menu is first shown.
            Traystartupchecktick(menuItemTrayStartup);
            menuItemTrayStartup.Click += new EventHandler(Traystartup_Click);
            System.Windows.Forms.MenuItem menuStartupSplit = new System.Windows.Forms.MenuItem("-");
            System.Windows.Forms.MenuItem menuItemTrayExit = new System.Windows.Forms.MenuItem(Strings.TrayMenu_Exit, (s, e) =>
            {
                // The flag is set before Shutdown, so MainWindowClosing lets the close proceed
                // instead of hiding the window.
                shutdownInitiated = true;
                System.Windows.Application.Current.Shutdown();
            });
            notificationIcon.ContextMenu.MenuItems.Add(menuItemTrayShow);
            notificationIcon.ContextMenu.MenuItems.Add(menuItemTrayHide);
            notificationIcon.ContextMenu.MenuItems.Add(menuTraySplit);
            notificationIcon.ContextMenu.MenuItems.Add(menuItemTrayStartup);
            notificationIcon.ContextMenu.MenuItems.Add(menuStartupSplit);
            notificationIcon.ContextMenu.MenuItems.Add(menuItemTrayExit);
        }
        /// <summary>
        /// Handles both service errors and notifications. The message becomes the balloon text
        /// under the assembly name, with a 500 ms timeout.
        /// </summary>
        private void OnNotificationFromService(ServiceNotificationEventArgs arg)
        {
            notificationIcon.BalloonTipTitle = DisplayName;
            notificationIcon.BalloonTipText = arg.Message;
            notificationIcon.ShowBalloonTip(500);
            notificationIcon.Visible = true;
        }

        /// <summary>
        /// Checks the menu item when a value exists under the current user's Run key.
        /// App.IsSKOVassembly decides which of two value names is looked up.
        /// </summary>
        private void Traystartupchecktick(System.Windows.Forms.MenuItem traymenu)
        {
            RegistryKey startupkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (App.IsSKOVassembly)
            {
                if (startupkey.GetValue("ObbeTix Export") == null) traymenu.Checked = false;
                else traymenu.Checked = true;
            }
            else
            {
                if (startupkey.GetValue("MelroLio Export") == null) traymenu.Checked = false;
                else traymenu.Checked = true;
            }
            startupkey.Close();

        }

        /// <summary>
        /// Toggles start-up with the user's session. The Run value is added when absent and deleted
        /// when present, then the registry is read again to update the check mark.
        /// </summary>
        private void Traystartup_Click(object sender, EventArgs e)
        {
            MenuItem traystartup = (MenuItem)sender;
            RegistryKey startupkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            // The executable path is quoted so a path with spaces stays one argument. It is
            // followed by the hide argument.
            string value = "\"" + Assembly.GetEntryAssembly().Location + "\" hide";
            if (App.IsSKOVassembly)
            {
                if (startupkey.GetValue("ObbeTix Export") == null) startupkey.SetValue("ObbeTix Export", value);
                else startupkey.DeleteValue("ObbeTix Export", false);
            }
            else
            {
                if (startupkey.GetValue("MelroLio Export") == null) startupkey.SetValue("MelroLio Export", value);
                else startupkey.DeleteValue("MelroLio Export", false);
            }
            startupkey.Close();
            Traystartupchecktick(traystartup);
        }
        /// <summary>
        /// The view model is disposed first. Then the exiting balloon shows while this thread
        /// sleeps 700 ms, and only after that is the icon hidden and disposed. Exceptions thrown
        /// during disposal are swallowed.
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {
            (DataContext as IDisposable)?.Dispose();
            notificationIcon.Visible = true;
            notificationIcon.BalloonTipTitle = DisplayNameExiting;
            notificationIcon.BalloonTipText = " ";
            notificationIcon.ShowBalloonTip(700);
            notificationIcon.Visible = true;
            Thread.Sleep(700);
            try
            {
                if (notificationIcon != null)
                {
                    notificationIcon.Visible = false;
                    notificationIcon.Icon = null;
                    notificationIcon.Dispose();
                }
            }
            catch (Exception)
            {
                // Suppress wrong warnings of dispose
            }
        }

        /// <summary>
        /// Restores the hidden window, brings it forward and puts it back in the taskbar, undoing
        /// what MainWindowClosing did. A single click does the same.
        /// </summary>
        private void MyNotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Show();
            Activate();
            ShowInTaskbar = true;
        }

        private void MyNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            Show();
            Activate();
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Unless shutdown has started, the close is cancelled: the window leaves the taskbar, a
        /// balloon is shown and the window hides, so the app keeps running in the tray.
        /// </summary>
        private void MainWindowClosing(object sender, CancelEventArgs e)
        {
            if (shutdownInitiated == false)
            {
                ShowInTaskbar = false;
                notificationIcon.BalloonTipTitle = DisplayNameClosing;
                notificationIcon.BalloonTipText = Strings.MainWindow_Balloon_Click;
                notificationIcon.ShowBalloonTip(700);
                notificationIcon.Visible = true;
                Hide();
                e.Cancel = true;
            }
        }

        #endregion

        #region Eventhandlers inside the Window

        /// <summary>
        /// EnableCheckClick receives the selected item. When it returns true, focus moves to the
        /// first selected row; otherwise only the focused row is refreshed.
        /// </summary>
        private void OnEnableClick(object sender, RoutedEventArgs e)
        {
            if ((DataContext as MainWindowViewModel).EnableCheckClick(gridview1.DataControl.SelectedItem))
            {
                int[] handles = gridview1.DataControl.GetSelectedRowHandles();
                if (handles.Length > 0) gridview1.FocusedRowHandle = handles[0];
            }
            else
            {
                grid1.RefreshRow(gridview1.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Shows the tray icon and closes the splash screen. With App.IsOnStartupHide set, Close
        /// goes through MainWindowClosing, which hides the window to the tray when no shutdown has
        /// started, and ShowInTaskbar is then set back to true.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            notificationIcon.Visible = true;
            DXSplashScreen.Close();
            if (App.IsOnStartupHide)
            {
                this.Visibility = Visibility.Hidden;
                this.Close();
                this.ShowInTaskbar = true;
            }
            else Activate();
        }

        #endregion


        /// <summary>
        /// Explicit IMainWindow members forward to the window's own DialogResult and Close, so
        /// callers holding the interface reach them.
        /// </summary>
        bool? IMainWindow.DialogResult { get => DialogResult; set => DialogResult = value; }

        void IMainWindow.Close() => Close();
    }
}
