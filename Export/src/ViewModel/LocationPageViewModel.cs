/*
 * Fetches the location list from the chosen web access system when the page is entered going
 * forward, and turns each location into a checkable tree node with an icon picked by its type, or
 * by its name for sections and climate zones. Nodes whose ids match the locations already saved in
 * the configuration start checked; if nothing is saved, every node starts checked. Parents are
 * then marked partially checked where needed, and each node's change event is wired so that a
 * check cascades through the tree. Leaving the page writes only the fully checked nodes back into
 * the configuration.
 */
using Export.Infrastructure;
using Export.Model;
using Export.Properties;
using ExportService.Contract;
using ObbeTix.Tools;
using ObbeTix.Tools.WAObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Export.ViewModel
{
    public class LocationPageViewModel : ConfigWizardPageViewModelBase
    {
        #region Fields

        /// <summary>
        /// Configuration passed at construction; PriorMoveToNextPage writes the selection into it,
        /// while EnteringPage reads saved locations from the shared object it is handed.
        /// </summary>
        private Configuration config;
        private RelayCommand clearcommand;
        private ObservableCollection<LocDataDX> treeDataDX;
        // Filepaths to images
        private readonly Dictionary<string, string> imageMap = new Dictionary<string, string>() {
            {"Farm", "../Images/Icons/farm.png" },
            {"House", "../Images/Icons/House.png" },
            {"Section", "../Images/Icons/Section.png" },
            {"ClimateZone", "../Images/Icons/Section.png" },
            {"front", "../Images/Icons/front.png" },
            {"rear", "../Images/Icons/rear.png" },
            {"Pen", "../Images/Icons/Pen.png" }
        };
        private DataAccess.ConfigurationRepository configRepository = App.ConfigRepository;
        /// <summary>
        /// Its WebAccessVersion is copied onto the client before locations are requested.
        /// </summary>
        private ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion;
        #endregion Fields

        #region Constructor
        /// <summary>  Initializes a new instance of the LocationPageViewModel class.  </summary>
        public LocationPageViewModel(Configuration cfg, ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion)
        {
            config = cfg;
            this.supportedWebAccessVersion = supportedWebAccessVersion;
        }
        #endregion Constructor

        #region Commands
        public ICommand ClearCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                if (clearcommand == null)
                {
                    clearcommand = new RelayCommand(
                        () => ClearAllSelectedItems()
                        );
                }
                return clearcommand;
            }
        }
        #endregion Commands

        #region Properties

        /// <summary>
        /// Label depends on the destination: the CSV text for CSV, the MySQL text for every other
        /// record type.
        /// </summary>
        public override string DisplayLabel { get { return (config.RecordType == DestinationType.CSV ? Strings.LocationPageViewModel_DisplayLabel : Strings.LocationPageViewModel_DisplayLabel_MySQL); } }

        /// <summary> Gets the Displayname of the ViewModel. </summary>
        public override string DisplayName { get { return Strings.LocationPageViewModel_DisplayName; } }

        /// <summary> Gets/sets the collection of locations. </summary>
        public ObservableCollection<LocDataDX> TreeDataDX
        {
            get { return treeDataDX; }
            set
            {
                treeDataDX = value;
                OnPropertyChanged("TreeDataDX");
            }
        }

        /// <summary> Gets check for if at least one item is checked. </summary>
        public int HasTreeItemsDXChecked
        {
            // Counts only nodes that are fully checked (true); partially checked nodes (null) are
            // not counted, and the result is 0 before the tree has been built.
            get { return (treeDataDX == null ? 0 : treeDataDX.Where(x => x.IsChecked == true).Count()); }
        }
        #endregion Properties

        #region Methods

        /// <summary>  Allows the page to perform work just before it is navigated to.  </summary>
        /// <param name="forward">  True if navigating in the forward direction, should be used to refresh pages.  </param>
        internal override async void EnteringPage(object sharedObj, bool forward)
        {

            // Navigating backwards keeps the existing tree and the user's current checks.
            if (forward)
            {
                if (sharedObj is Configuration cfg)
                {
                    try
                    {
                        // Get list of locations from web access
                        // List of locations will be checkboxes that the user can select
                        Mouse.OverrideCursor = Cursors.Wait;

                        // The stored entry is found by URL and username; if there is none, the
                        // tree is left as it was.
                        WAccess selectedWA = App.WaccessRepository.GetWAccessByUrlUsername(cfg.WAUrl, cfg.Username);

                        if (selectedWA != null)
                        {
                            List<LocDataDX> selected = new List<LocDataDX>();

                            // Every node is created with its checkbox shown.
                            bool setDisplayCheckbox = true;

                            using (WAClient waClient = selectedWA.GetClient())
                            {
                                // The version must be set on the client before the locations
                                // request.
                                waClient.WAVersion = this.supportedWebAccessVersion.WebAccessVersion;

                                List<WAOLocation> waLoc = (await waClient.GetLocationsAsync());

                                
                                // Default filter checks everything, so a configuration with no
                                // saved locations starts with all nodes checked.
                                Func<WAOLocation, bool> filterWaItem = x => true;

                                // With saved ids {"A","B"}, only nodes A and B start checked and
                                // every other node starts unchecked.
                                if ((cfg.CsvFarmLocation?.Count ?? 0) > 0)
                                    filterWaItem = (l) => cfg.CsvFarmLocation.Any(x => x.Id == l.Id );

                                foreach (WAOLocation l in waLoc)
                                {
                                    bool isSelected = filterWaItem(l);

                                    // Location types other than the five handled here get no node
                                    // at all.
                                    if (l.Type == "Farm")
                                    {
                                        // Farms get "Enterprise" as their parent id, which makes
                                        // them the top level of the tree.
                                        selected.Add(new LocDataDX(l.Id, "Enterprise", l.Name, l.Type, "Farm", imageMap[l.Type], isSelected, setDisplayCheckbox));
                                    }
                                    else if (l.Type == "House")
                                    {
                                        selected.Add(new LocDataDX(l.Id, l.Parent, l.Name, l.Type, "House", imageMap[l.Type], isSelected, setDisplayCheckbox));
                                    }
                                    else if (l.Type == "Section")
                                    {
                                        string img = imageMap[l.Type];
                                        // The name test ignores case, so a section named "Rear"
                                        // gets the rear icon and any other name keeps the section
                                        // icon.
                                        if (l.Name.ToLowerInvariant() == "rear") img = imageMap[l.Name.ToLowerInvariant()];
                                        else if (l.Name.ToLowerInvariant() == "front") img = imageMap[l.Name.ToLowerInvariant()];
                                        selected.Add(new LocDataDX(l.Id, l.Parent, l.Name, l.Type, "Section", img, isSelected, setDisplayCheckbox));
                                    }
                                    else if (l.Type == "ClimateZone")
                                    {
                                        string img = imageMap[l.Type];
                                        if (l.Name.ToLowerInvariant() == "rear") img = imageMap[l.Name.ToLowerInvariant()];
                                        else if (l.Name.ToLowerInvariant() == "front") img = imageMap[l.Name.ToLowerInvariant()];
                                        // A climate zone whose id is already in the list is
                                        // skipped; no other type is checked for duplicates.
                                        if (selected.Where(x=>x.Id ==  l.Id).Count() == 0)
                                        {
                                            selected.Add(new LocDataDX(l.Id, l.Parent, l.Name, l.Type, "ClimateZone", img, isSelected, setDisplayCheckbox));
                                        }
                                    }
                                    else if (l.Type == "Pen")
                                    {
                                        selected.Add(new LocDataDX(l.Id, l.Parent, l.Name, l.Type, "Pen", imageMap[l.Type], isSelected, setDisplayCheckbox));
                                    }
                                }
                            }

                            // Runs before any handler is attached, so the partial states it sets
                            // do not go through UpdateCheckmarksOnLocationChanged.
                            CalcParentCheckedStatus(selected);

                            // The setter raises the change notification for the bound tree.
                            TreeDataDX = new ObservableCollection<LocDataDX>(selected);
                            foreach (var location in treeDataDX)
                            {
                                // From here on, each check change on a node cascades through the
                                // whole tree.
                                location.OnLocationChecked += this.UpdateCheckmarksOnLocationChanged;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is logged and shown, and the tree keeps its
                        // previous contents.
                        Export.Services.LoggerService.Instance.Error("Failed to load the locations", ex);
                        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    finally
                    {
                        // The wait cursor is cleared on every path, including early exits and
                        // errors.
                        Mouse.OverrideCursor = null;
                    }
                }

            }
        }

        /// <summary>
        /// Marks a node as partially checked (null) when some but not all of its direct children
        /// are checked or partial. Example: a house with three sections, one checked, and the house
        /// itself unchecked becomes null; a house already true stays true. It is a single pass in
        /// list order, so a parent handled before a child that later turns partial does not see
        /// that change.
        /// </summary>
        private static void CalcParentCheckedStatus(List<LocDataDX> selected)
        {
            foreach (LocDataDX ld in selected)
            {
                // Nodes with the id "Enterprise" are skipped.
                if (ld.Id != "Enterprise")
                {
                    string curId = ld.Id;
                    // Direct children only, matched by ParentId; nodes without children are never
                    // changed.
                    int children = selected.Where(x => x.ParentId == curId).Count();
                    int checkedChildren = selected.Where(x => x.ParentId == curId && x.IsChecked != false).Count();

                    // The last test amounts to "not fully checked", so a fully checked parent is
                    // never downgraded.
                    if (checkedChildren > 0 && checkedChildren < children && (ld.IsChecked == null || ld.IsChecked != true))
                    {
                        //  The item is popultaed from the spreadsheet with only "partially" checked items, but is not currently set to be partially checked
                        ld.IsChecked = null;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the node's new state down to all its descendants first, then up through its
        /// parents, both over the whole tree.
        /// </summary>
        private void UpdateCheckmarksOnLocationChanged(object sender)
        {
            if (sender is LocDataDX ldDX)
            {
                ldDX.SetAllChildrenCheck(treeDataDX, ldDX.IsChecked);
                ldDX.SetParentCheck(treeDataDX, ldDX.IsChecked);
            }
        }

        /// <summary> Allows the page to perform work just before it is navigated away from. </summary>
        internal override void PriorMoveToNextPage(object sharedObj)
        {
            List<WALocation> selectedLocationList = new List<WALocation>();
            // Partially checked nodes are left out; only fully checked ones are saved.
            foreach (LocDataDX loc in TreeDataDX.ToList())
            {
                if (loc.IsChecked == true)
                {
                    WALocation newloc = new WALocation { Id = loc.Id, Name = loc.Name };
                    // If the type string does not parse as a LocationType, the saved location
                    // keeps the default Type.
                    if (Enum.TryParse(loc.Type, out LocationType target)) { newloc.Type = target; }
                    selectedLocationList.Add(newloc);
                }
            }
            // Replaces the saved list outright; the next forward entry uses these ids to decide
            // which nodes start checked.
            config.CsvFarmLocation = selectedLocationList;
        }

        internal override bool IsValid()
        {
            // Next is allowed only while at least one node is fully checked.
            return HasTreeItemsDXChecked > 0;
        }
        #endregion Methods

        #region Private

        private void ClearAllSelectedItems()
        {
            // Does nothing when no node is fully checked.
            if (HasTreeItemsDXChecked > 0)
            {
                LocDataDX.UnCheckedAll(TreeDataDX);
                // Raised so bindings re-read the tree after the bulk uncheck.
                OnPropertyChanged("TreeDataDX");
            }

        }
        #endregion Private
    }
}
