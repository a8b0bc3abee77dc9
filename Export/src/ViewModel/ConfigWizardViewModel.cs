/*
 * Runs a multi-step wizard that edits one export Configuration. ConfigWizardViewModel builds a
 * fixed, ordered list of pages, tracks which page is current, and gives the view next, previous
 * and cancel commands. Around each move it calls hooks from ConfigWizardPageViewModelBase: first
 * PriorMoveToNextPage or PriorMoveToPreviousPage on the page being left, then EnteringPage on the
 * page being entered. Each hook gets the same Configuration instance, so pages share state by
 * changing it in place. Next is enabled only while the current page reports IsValid; on the last
 * page it finishes with Result true, and cancel sets Result to false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ExportService.Contract;
using Export.Infrastructure;
using Export.Properties;

namespace Export.ViewModel
{
    /// <summary>
    ///     The ConfigWizardPageViewModelBase class has a property that indicates the currently active page.
    /// </summary>
    public class ConfigWizardPageViewModelBase : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Backing field for IsCurrentPage; write it through the property so bindings get a change
        /// notification.
        /// </summary>
        private bool isCurrentPage;

        #endregion

        #region ctor

        /// <summary>
        /// Protected, so only derived page classes can create instances.
        /// </summary>
        protected ConfigWizardPageViewModelBase()
        { }

        #endregion

        #region public properties

        /// <summary>
        /// Label text for the page; derived pages may override the getter to return a resource
        /// string.
        /// </summary>
        public virtual string DisplayLabel { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        /// ConfigWizardViewModel.CurrentPage sets this on the page it makes current and clears it
        /// on the page it replaces.
        /// </summary>
        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set
            {
                // An unchanged value returns early and raises no PropertyChanged.
                if (value == isCurrentPage)
                    return;

                isCurrentPage = value;
                OnPropertyChanged("IsCurrentPage");
            }
        }

        #endregion

        /// <summary>
        /// Decides whether the wizard's next command is enabled. The base version returns true, so
        /// a page that does not override it never blocks moving on.
        /// </summary>
        internal virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Called on the current page just before the wizard moves forward, with the shared
        /// Configuration, so the page can write its input into it. The base version does nothing.
        /// </summary>
        internal virtual void PriorMoveToNextPage(object sharedObj)
        {}

        /// <summary>
        /// Called on the current page just before the wizard moves back, with the shared
        /// Configuration. The base version does nothing.
        /// </summary>
        internal virtual void PriorMoveToPreviousPage(object sharedObj)
        {}

        /// <summary>
        /// Called on the page that has just become current. forward is false when the page was
        /// reached with the previous command, so a page can choose to reload only on forward entry.
        /// </summary>
        internal virtual void EnteringPage(object sharedObj, bool forward = true)
        {}
    }

    public class ConfigWizardViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Null while the wizard is open, true after finishing from the last page, false after
        /// cancel.
        /// </summary>
        private bool? result;

        private ConfigWizardPageViewModelBase currentPage;
        private List<ConfigWizardPageViewModelBase> pages;

        /// <summary>
        /// Passed unchanged to the pages whose constructors take a WizardEditType.
        /// </summary>
        private WizardEditType editOperation;
        /// <summary>
        /// The single Configuration instance given to every page constructor and every page hook;
        /// pages change it in place.
        /// </summary>
        private Configuration currentconfig;

        /// <summary>
        /// Each command is created on first access to its property and then reused.
        /// </summary>
        private RelayCommand movenextcommand;
        private RelayCommand movepreviouscommand;
        private RelayCommand cancelcommand;

        /// <summary>
        /// One instance is passed by reference to the web access, location and key value pages, so
        /// a change made through it is visible to every page that holds it.
        /// </summary>
        private SupportedWebAccessVersion supportedWebAccessVersion = new SupportedWebAccessVersion();

        #endregion // fields

        #region Constructor

        /// <summary>
        /// The page list must exist before CurrentPage is set, because the setter and
        /// CurrentPageIndex read it. The first page becomes current without any call to
        /// EnteringPage.
        /// </summary>
        public ConfigWizardViewModel(Configuration config, WizardEditType editOperation)
        {
            this.currentconfig = config;
            this.editOperation = editOperation;

            CreatePages();

            this.CurrentPage = this.Pages[0];
            

        }

        #endregion // Constructor

        #region Events

        /// <summary>
        ///     Raised when this workspace should be removed from the UI.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler RequestUpdateLeftNav;

        #endregion

        #region Properties

        public bool? Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Returns one of two relative icon paths, chosen by App.IsSKOVassembly.
        /// </summary>
        public string IconName
        {
            get
            {
                if (App.IsSKOVassembly)
                    return @"../Images/Icons/Program_Program.ico";
                return @"../Images/Icons/Program_ProgramBD.ico";
            }
        }

        /// <summary>
        /// Returns one of two resource titles, chosen by the same App.IsSKOVassembly flag as
        /// IconName.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (App.IsSKOVassembly)
                    return Strings.ConfigWizardView_DisplayName;
                return Strings.ConfigWizardView_DisplayNameBD;
            }
        }


        #region commands

        /// <summary>
        /// Has no can-execute predicate, so cancel stays enabled on every page.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (this.cancelcommand == null)
                {
                    this.cancelcommand =
                    new RelayCommand(() => this.Cancel());
                }
                return this.cancelcommand;
            }
        }

        /// <summary>
        /// Returns the command wizard buttons this.MovePreviousCommand.
        /// </summary>
        public ICommand MovePreviousCommand
        {
            // The can-execute predicate reads CanMoveToPreviousPage, which disables the button on
            // the first page.
            get
            {
                if (this.movepreviouscommand == null)
                {
                    this.movepreviouscommand =
                    new RelayCommand(() => MoveToPreviousPage(), () => CanMoveToPreviousPage);
                }
                return movepreviouscommand;
            }
        }

        /// <summary>
        /// Returns the command wizard buttons this.MoveNextCommand.
        /// </summary>
        public ICommand MoveNextCommand
        {
            // Enabled while the current page is valid. On the last page, executing it finishes the
            // wizard instead of moving.
            get
            {
                if (this.movenextcommand == null)
                {
                    this.movenextcommand =
                    new RelayCommand(() => MoveToNextPage(), () => CanMoveToNextPage);
                }
                return this.movenextcommand;
            }
        }

        #endregion

        /// <summary>
        ///     Returns the page currently shown by the wizard.
        /// </summary>
        public ConfigWizardPageViewModelBase CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            private set
            {
                if (value == this.currentPage)
                    return;

                // Clears the flag on the page being left before setting it on the new page, so the
                // outgoing page is never left marked as current.
                if (this.currentPage != null)
                    this.currentPage.IsCurrentPage = false;

                this.currentPage = value;

                if (this.currentPage != null)
                    this.currentPage.IsCurrentPage = true;

                this.OnPropertyChanged("CurrentPage");
                // IsOnLastPage is computed from CurrentPage, so it is raised here for its
                // bindings.
                this.OnPropertyChanged("IsOnLastPage");
            }
        }
       

        /// <summary>
        ///     Returns true if the CurrentPage is the last page of the Wizard.
        /// </summary>
        public bool IsOnLastPage
        {
            get
            {
                // With the six pages CreatePages builds, this is true only when the index is 5.
                return (this.CurrentPageIndex == (this.Pages.Count - 1));
            }
        }

        public List<ConfigWizardPageViewModelBase> Pages { get { return pages; } }

        public ExportService.Contract.Configuration ActiveConfig { get { return currentconfig; } }

        #endregion

        #region private Properties

        /// <summary>
        /// Gets the index of the current page in the pages, or -1 if
        /// CurrentPage == null
        /// </summary>
        private int CurrentPageIndex
        {
            get
            { 
                    // Returns -1 until the constructor assigns the first page.
                    if (this.CurrentPage == null)
                    return -1;
                else
                    return this.pages.IndexOf(this.CurrentPage);
            }
        }

        /// <summary>
        /// Returns true if there is a previous page to move to
        /// </summary>
        private bool CanMoveToPreviousPage
        {
            get
            {
                // False both at index 0 and when no page is current (-1).
                return (this.CurrentPageIndex > 0);
            }
        }

        /// <summary>
        /// Returns true if the current page is valid (and we can move to next page, if any)
        /// </summary>
        private bool CanMoveToNextPage
        {
            get
            {
                // Delegates to the page's own rule; for example, the key values page stays invalid
                // until at least one key value is selected.
                return (this.CurrentPage != null && this.CurrentPage.IsValid());
            }
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Invoked when about to close the window
        /// </summary>
        public void BeforeClose()
        {
            // Only the first page is notified. The cast depends on CreatePages putting a
            // WAPageViewModel first.
            if (this.CurrentPageIndex == 0)
            {
                ((WAPageViewModel) (this.Pages[this.CurrentPageIndex])).OnRequestClose();
            }
        }

        #endregion

        #region private Methods

        private void Cancel()
        {
            // Result is set before RequestClose is raised, so handlers already see false.
            this.result = false;
            this.OnRequestClose();

            // Sends the first page the same notification as BeforeClose, after the wizard's own
            // close event has been raised.
            if (this.CurrentPageIndex == 0)
            {
                ((WAPageViewModel)(this.Pages[this.CurrentPageIndex])).OnRequestClose();
            }
        }

        private void MoveToPreviousPage()
        {
            // Repeats the can-execute check, because Execute can be invoked without it.
            if (this.CanMoveToPreviousPage)
            {
                // Order matters: the hook on the outgoing page, then the page switch, then the
                // incoming page's hook with forward set to false.
                this.CurrentPage.PriorMoveToPreviousPage(this.currentconfig);

                // CurrentPageIndex still refers to the outgoing page here, so index minus one is
                // the page before it.
                this.CurrentPage = this.pages[this.CurrentPageIndex - 1];

                this.CurrentPage.EnteringPage(this.currentconfig, false);
            }
        }

        private void MoveToNextPage()
        {
            if (this.CanMoveToNextPage)
            {
                
                // With six pages, index 4 moves to index 5; at index 5 the else branch finishes
                // the wizard.
                if (this.CurrentPageIndex < (this.Pages.Count - 1))
                {
                    // The outgoing page writes its input into currentconfig before the next page's
                    // EnteringPage reads it. For example, the key values page writes CsvKeyValues
                    // here.
                    this.CurrentPage.PriorMoveToNextPage(this.currentconfig);
                    
                    this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];

                    this.CurrentPage.EnteringPage(this.currentconfig);
                }
                else
                {
                    // Finishing from the last page does not call PriorMoveToNextPage on that page.
                    this.result = true;
                    this.OnRequestClose();
                }
            }

        }

        /// <summary>
        /// Creates all the pages of this wizard.
        /// </summary>
        private void CreatePages()
        {
            // The order of this list is the order the wizard shows. The first entry must stay a
            // WAPageViewModel because BeforeClose and Cancel cast it.
            List<ConfigWizardPageViewModelBase> allPages =
                new List<ConfigWizardPageViewModelBase>()
                {
                    new WAPageViewModel(this.currentconfig.WAUrl, this.currentconfig.Username, this.supportedWebAccessVersion),
                    new ConfigNamePageViewModel(this.currentconfig, this.editOperation),
                    new LocationPageViewModel(this.currentconfig, this.supportedWebAccessVersion),
                    new KeyvaluesPageViewModel(this.currentconfig, this.editOperation, this.supportedWebAccessVersion),
                    new SchedularPageViewModel(this.currentconfig, this.editOperation),
                    new SummaryPageViewModel()
            };
            this.pages = allPages;
        }

        /// <summary>
        ///     Raises the RequestClose event.
        /// </summary>
        private void OnRequestClose()
        {
            // Raises nothing when there are no subscribers.
            if (this.RequestClose != null)
                this.RequestClose(this, EventArgs.Empty);
        }

        private void OnRequestUpdateLeftNav()
        {
            if (this.RequestUpdateLeftNav != null)
                this.RequestUpdateLeftNav(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// A mutable holder, shared by reference, so every page sees one web access version value.
        /// It defaults to 1.
        /// </summary>
        public class SupportedWebAccessVersion
        {
            public int WebAccessVersion { get; set; } = 1;
        }
    }
}
