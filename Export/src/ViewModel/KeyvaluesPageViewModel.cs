/*
 * Backs the wizard page where the user picks, orders and saves the key values an export
 * configuration will include. On forward entry it asks the web access client for the full key info
 * list and for the subset the user can access, and marks every key outside that subset
 * NotAvailable. It then builds the tree shown as ActualKeyvalues and either restores or defaults
 * the selection. The selection is an ordered ObservableCollection in SelectedKVs.
 * KeyValueTreeNodesHelper keeps each tree node's Selected flag in step whenever keys are added,
 * removed or the whole list is replaced. Before the wizard advances, the selection is copied into
 * the Configuration's CsvKeyValues as name and category pairs. Selections can also be saved to and
 * loaded from template files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ExportService.Contract;
using Export.DataAccess;
using Export.Infrastructure;
using Export.Model;
using Export.Properties;
using Export.Services;
using Export.Views;
using ObbeTix.Tools.WAObjects;
using KeyInfo = Export.Model.KeyInfo;

namespace Export.ViewModel
{
    public class KeyvaluesPageViewModel : ConfigWizardPageViewModelBase
    {
        #region fields

        private Configuration config;
        private KeyInfo selectedKV;
        private WizardEditType operationType;
        /// <summary>
        /// The full key info list from the most recent forward entry. PopulateSelectedKV and
        /// LoadFromFile resolve keys against it by category and name, so any key not in this list
        /// is dropped.
        /// </summary>
        private List<KeyInfo> allKeyinfos = new List<KeyInfo>();
        /// <summary>
        /// Loaded on each forward entry. It supplies the default selection when the configuration
        /// yields none.
        /// </summary>
        private KeyvalueTemplates keyvalueTemplates = new KeyvalueTemplates();
        private bool showAdvancedKVs;
        private bool showNotAvailableKVs;
        /// <summary>
        /// The wizard's shared holder. Its version is applied to the web access client before the
        /// key infos are fetched.
        /// </summary>
        private ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion;

        /// <summary>
        /// The ordered selection; this order is the order written to CsvKeyValues.
        /// </summary>
        private ObservableCollection<KeyInfo> selectedKVs;
        private ObservableCollection<KvDataDX> actualKeyvalues;

        private RelayCommand<KeyEventArgs> removeFromListCommand;
        private RelayCommand<Object> rightcommand;
        private RelayCommand leftcommand;
        private RelayCommand upCommand;
        private RelayCommand downCommand;
        private RelayCommand saveCommand;
        private RelayCommand loadCommand;
        private bool showWaitIndicator;
        private string waitingText;

        #endregion

        #region ctor

        /// <summary>
        /// Stores the arguments and unchecks both filters; no key data is loaded until EnteringPage
        /// runs.
        /// </summary>
        public KeyvaluesPageViewModel(Configuration cfg, WizardEditType wet, ConfigWizardViewModel.SupportedWebAccessVersion supportedWebAccessVersion)
        {
            this.operationType = wet;
            this.config = cfg;
            this.supportedWebAccessVersion = supportedWebAccessVersion;
            
            this.IsAdvancedChecked = false;
            this.IsNotAvailableChecked = false;
        }

        #endregion

        #region commands

        public ICommand UpCommand
        {
            get
            {
                if (upCommand == null)
                {
                    upCommand = new RelayCommand(() => MoveItemUp());
                }
                return upCommand;
            }
        }

        public ICommand DownCommand
        {
            get
            {
                if (downCommand == null)
                {
                    downCommand = new RelayCommand(() => MoveItemDown());
                }
                return downCommand;
            }
        }

        public ICommand LeftCommand
        {
            get
            {
                if (leftcommand == null)
                {
                    leftcommand = new RelayCommand(() => RemoveFromSelection());
                }
                return leftcommand;
            }
        }

        /// <summary>
        /// The command parameter is the view itself, because AddToSelection reads the tree control
        /// directly.
        /// </summary>
        public ICommand RightCommand
        {
            get
            {
                if (rightcommand == null)
                {
                    rightcommand = new RelayCommand<Object>(AddToSelection);
                }
                return rightcommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new RelayCommand(() => SaveToFile());
                }
                return saveCommand;
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    loadCommand = new RelayCommand(() => LoadFromFile());
                }
                return loadCommand;
            }
        }

        /// <summary>
        /// Bound to key events; only the Space key removes an item.
        /// </summary>
        public ICommand RemoveFromListCommand
        {
            get
            {
                if (removeFromListCommand == null)
                {
                    removeFromListCommand =
                        new RelayCommand<KeyEventArgs>(RemoveFromList);
                }
                return removeFromListCommand;
            }
        }

        #endregion

        #region Properties

        public override string DisplayLabel
        {
            get
            {
                return Strings.KeyvaluesPageViewModel_DisplayLabel;
            }
        }

        public override string DisplayName
        {
            get
            {
                return Strings.KeyvaluesViewModel_DisplayName;
            }
        }

        public bool IsAdvancedChecked
        {
            get
            {
                return showAdvancedKVs;
            }
            set
            {
                if (showAdvancedKVs != value)
                {
                    showAdvancedKVs = value;
                    OnPropertyChanged("IsAdvancedChecked");
                }
            }
        }

        public bool IsNotAvailableChecked
        {
            get
            {
                return this.showNotAvailableKVs;
            }
            set
            {
                if (this.showNotAvailableKVs != value)
                {
                    this.showNotAvailableKVs = value;
                    OnPropertyChanged("IsNotAvailableChecked");
                }
            }
        }

        public ObservableCollection<KvDataDX> ActualKeyvalues
        {
            get
            {
                return this.actualKeyvalues;
            }
            private set
            {
                this.actualKeyvalues = value;
                OnPropertyChanged("ActualKeyvalues");
            }
        }

        public ObservableCollection<KeyInfo> SelectedKVs
        {
            get
            {
                return selectedKVs;
            }
            set
            {
                // Unmarks the nodes of the old collection first, so that nodes for keys dropped by
                // the replacement do not stay marked.
                if (selectedKVs != null)
                {
                    foreach (KeyInfo ki in selectedKVs)
                    {
                        KvDataDX selected = KeyValueTreeNodesHelper.GetKeyValueNodeFromKeyInfo(ki);
                        if (selected != null)
                        {
                            selected.Selected = false;
                        }
                    }
                }

                // Assigning a collection that holds the same keys unmarks them and then marks them
                // again. EnteringPage uses this to refresh the marks after rebuilding the tree.
                selectedKVs = value;
                if (selectedKVs != null)
                {
                    foreach (KeyInfo ki in selectedKVs)
                    {
                        KvDataDX selected = KeyValueTreeNodesHelper.GetKeyValueNodeFromKeyInfo(ki);
                        if (selected != null)
                        {
                            selected.Selected = true;
                        }
                    }
                }

                // ActualKeyvalues is raised as well so the tree redraws the changed Selected
                // flags.
                OnPropertyChanged("ActualKeyvalues");
                OnPropertyChanged("SelectedKVs");
            }
        }

        public KeyInfo SelectedKV
        {
            get
            {
                return selectedKV;
            }
            set
            {
                // A null value is ignored, so clearing the selection in the view keeps the last
                // SelectedKV, and the remove and move commands still act on it.
                if (value == null || ReferenceEquals(selectedKV, value))
                {
                    return;
                }
                selectedKV = value;
                OnPropertyChanged("SelectedKV");
            }
        }

        public bool ShowWaitIndicator
        {
            get
            {
                return this.showWaitIndicator;
            }
            set
            {
                if (value != this.showWaitIndicator)
                {
                    this.showWaitIndicator = value;
                    this.OnPropertyChanged("ShowWaitIndicator");
                }
            }
        }

        public string WaitingText
        {
            get
            {
                return this.waitingText;
            }
            set
            {
                if (value != this.waitingText)
                {
                    this.waitingText = value;
                    this.OnPropertyChanged("WaitingText");
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds the first key value node selected in the view's tree to the end of SelectedKVs,
        /// marks that node, and then moves the tree selection one row down, so repeated use adds
        /// consecutive rows.
        /// </summary>
        public void AddToSelection(object obj)
        {
            KeyvaluesPageView v = obj as KeyvaluesPageView;
            var selectedItems = v?.treeListView1.DataControl.SelectedItems;
            // Returns when the parameter is not a KeyvaluesPageView or when nothing is selected in
            // the tree.
            if (selectedItems == null || selectedItems.Count == 0) return;

            // Only the first selected item is considered.
            if (selectedItems[0] is KvDataDX selected)
            {
                if (selected.KeyInfo != null)
                {
                    // Nodes of any other type are ignored, even if they carry a KeyInfo.
                    if (selected.NodeType == KeyvalueTreeNodeType.KeyvalueNode)
                    {
                        if (this.SelectedKVs == null)
                        {
                            this.SelectedKVs = new ObservableCollection<KeyInfo>();
                        }

                        // Skips nodes with blank names and nodes already marked Selected, so this
                        // path cannot add a key twice.
                        if (!string.IsNullOrWhiteSpace(selected.Name) && !selected.Selected)
                        {
                            // The next visible node is found before the current node is marked; it
                            // is selected and focused afterwards.
                            int[] handles = v.treeListView1.DataControl.GetSelectedRowHandles();
                            TreeListNode node = v.treeListView1.GetNodeByRowHandle(handles[0]);
                            TreeListNode nextNode = v.treeListView1.GetNodeByVisibleIndex(node.VisibleIndex + 1);

                            this.SelectedKVs.Add(selected.KeyInfo);
                            selected.Selected = true;
                            this.OnPropertyChanged("SelectedKVs");
                            this.OnPropertyChanged("SelectedKV");
                            this.OnPropertyChanged("ActualKeyvalues");
                            if (nextNode != null)
                            {
                                v.treeListView1.DataControl.SelectItem(nextNode.RowHandle);
                                v.treeListView1.FocusedRowHandle = nextNode.RowHandle;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Async void, because it overrides a void hook; the wizard does not wait for it and errors
        /// are caught here. Backward entry does nothing, so the tree and selection from the last
        /// load stay as they were.
        /// </summary>
        internal async override void EnteringPage(object sharedObj, bool forward)
        {
            if (forward)
            {
                if (sharedObj is Configuration cfg)
                {
                    try
                    {
                        // The wait cursor and the wait indicator are cleared in finally, whether
                        // the load succeeds or fails.
                        Mouse.OverrideCursor = Cursors.Wait;
                        this.ShowWaitIndicator = true;
                        this.WaitingText = Strings.KeyvaluesPageViewModel_LoadingKeyvalueList;

                        this.keyvalueTemplates.Load();

                        // If no stored web access matches the URL and username, nothing is loaded
                        // and the previous tree and selection stay as they were.
                        var waccess = App.WaccessRepository.GetWAccessByUrlUsername(cfg.WAUrl, cfg.Username);
                        if (waccess != null)
                        {
                            using (var client = waccess.GetClient())
                            {
                                client.WAVersion = this.supportedWebAccessVersion.WebAccessVersion;
                                // Passing true gets the keys the user can access. They are indexed
                                // by their category;name key for the availability check below.
                                var keyinfosWithAccess = await client.GetKeyinfosAsync(true);
                                var availablekeyInfosDict = new Dictionary<string, WAOKeyinfo>();
                                // Assigning through the indexer means a duplicate key overwrites
                                // the earlier entry instead of throwing.
                                keyinfosWithAccess.ForEach(ki => availablekeyInfosDict[GetKeyInfoKey(ki)] = ki);

                                // Passing false gets the full key list, which becomes allKeyinfos.
                                var keyinfos = await client.GetKeyinfosAsync(false);
                                // Cleared so that repeated forward entries do not accumulate
                                // entries.
                                this.allKeyinfos.Clear();
                                foreach (var ki in keyinfos)
                                {
                                    var k = new KeyInfo(ki.Advanced, ki.Name, ki.Category, ki.DisplayName, ki.DisplayCategory, ki.DisplayGroup, ki.Description, ki.Units, ki.ValueType);
                                    // A key is NotAvailable when its category;name key is missing
                                    // from the accessible set. For example, category Feed and name
                                    // Total is looked up as "Feed;Total".
                                    k.NotAvailable = !availablekeyInfosDict.ContainsKey(GetKeyInfoKey(ki));
                                    this.allKeyinfos.Add(k);
                                }

                                // Set selected keyvalues
                                var tree = KeyValueTreeNodesHelper.CreateKeyInfoTree(this.allKeyinfos);
                                // The tree is replaced before the selection is assigned, so the
                                // marking done by the setter comes after the rebuild.
                                this.ActualKeyvalues = tree;

                                // An empty selection is filled from the configuration's
                                // CsvKeyValues, or from the template defaults. A non-empty
                                // selection from earlier forward entries is kept.
                                if (this.SelectedKVs == null || this.SelectedKVs.Count <= 0)
                                {
                                    this.SelectedKVs = PopulateSelectedKV(cfg.CsvKeyValues);
                                }
                                else
                                {
                                    // Marks the kept selection in the rebuilt tree.
                                    this.SelectedKVs = new ObservableCollection<KeyInfo>(this.SelectedKVs);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and shown in a message box; the finally block still
                        // clears the wait state.
                        LoggerService.Instance.Error("Failed to load the key values", ex);
                        System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                        this.ShowWaitIndicator = false;
                    }

                }
            }
        }

        /// <summary>
        /// Builds the lookup key as category and name joined by a semicolon, e.g. "Feed;Total".
        /// </summary>
        private static string GetKeyInfoKey(WAOKeyinfo ki)
        {
            var key = string.Format("{0};{1}", ki.Category, ki.Name);
            return key;
        }

        /// <summary>
        /// Replaces CsvKeyValues with the current selection in list order, keeping only name and
        /// category. When SelectedKVs is null, the configuration is left unchanged.
        /// </summary>
        internal override void PriorMoveToNextPage(object sharedObj)
        {
            if (sharedObj is Configuration cfg)
            {
                if (SelectedKVs != null)
                {
                    cfg.CsvKeyValues.Clear();

                    foreach (var m in SelectedKVs)
                    {
                        var ki = new ExportService.Contract.KeyInfo
                        {
                            Name = m.Name,
                            Category = m.Category
                        };
                        cfg.CsvKeyValues.Add(ki);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the wizard's next command only when at least one key value is selected.
        /// </summary>
        internal override bool IsValid()
        {
            if (this.SelectedKVs != null && SelectedKVs.Count > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Removes SelectedKV, unmarks its tree node, then selects the item now at the same index,
        /// or the new last item if the removed one was last. Example: with 3 items, removing index
        /// 2 leaves max at 2, so ix becomes 1. Removing index 0 selects the new item at index 0.
        /// Emptying the list leaves ix at -1, and SelectedKV keeps pointing at the removed key.
        /// </summary>
        private void RemoveFromSelection()
        {
            if (SelectedKV != null && SelectedKVs.Contains(SelectedKV))
            {
                int ix = SelectedKVs.IndexOf(SelectedKV);

                SelectedKVs.Remove(SelectedKV);

                int max = SelectedKVs.Count();
                // SelectedKV still refers to the removed key at this point, so this finds the node
                // that must be unmarked.
                var x = KeyValueTreeNodesHelper.GetKeyValueNodeFromKeyInfo(SelectedKV);
                if (x != null)
                {
                    x.Selected = false;
                }

                if (ix >= max)
                {
                    ix = max - 1;

                    if (ix >= 0)
                    {
                        SelectedKV = SelectedKVs[ix];
                    }
                }
                else
                {
                    SelectedKV = SelectedKVs[ix];
                }
                OnPropertyChanged("SelectedKV");
                OnPropertyChanged("ActualKeyvalues");
            }
        }

        private void RemoveFromList(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                this.RemoveFromSelection();
            }
        }

        /// <summary>
        /// Moves SelectedKV one place up. At index 0, or when the key is not in the list (-1),
        /// nothing happens.
        /// </summary>
        private void MoveItemUp()
        {
            if (SelectedKV != null)
            {

                int ix = SelectedKVs.IndexOf(SelectedKV);
                int max = SelectedKVs.Count();
                if (ix > 0)
                {
                    // Move keeps the same KeyInfo objects and only reorders them.
                    SelectedKVs.Move(ix, ix - 1);
                    OnPropertyChanged("SelectedKVs");
                    OnPropertyChanged("SelectedKV");
                }
            }
        }

        private void MoveItemDown()
        {
            if (SelectedKV != null)
            {
                int ix = SelectedKVs.IndexOf(SelectedKV);
                int max = SelectedKVs.Count();
                // Example: with 4 items, index 3 is the last one and does not move; index -1 is
                // ignored.
                if (ix >= 0 && ix < max - 1)
                {
                    SelectedKVs.Move(ix, ix + 1);
                    OnPropertyChanged("SelectedKVs");
                    OnPropertyChanged("SelectedKV");
                }
            }
        }

        /// <summary>
        /// Asks for a file and writes the selected keys to it with
        /// KeyvalueTemplates.SaveAsTemplate. Failures are logged and reported in a message box.
        /// </summary>
        private void SaveToFile()
        {
            using (System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog1.AutoUpgradeEnabled = true;
                saveFileDialog1.CheckPathExists = true;
                saveFileDialog1.OverwritePrompt = true;
                saveFileDialog1.RestoreDirectory = true;
                saveFileDialog1.SupportMultiDottedExtensions = true;
                saveFileDialog1.ValidateNames = true;
                saveFileDialog1.Filter = "Template|*.template|All files|*.*";
                saveFileDialog1.FilterIndex = 0;
                saveFileDialog1.DefaultExt = ".template";
                saveFileDialog1.FileName = "keyvalue.template";
                saveFileDialog1.Title = "Save selected keyvalues as template";
                saveFileDialog1.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        using (Stream s = saveFileDialog1.OpenFile())
                        {
                            Export.DataAccess.KeyvalueTemplates.SaveAsTemplate(s, selectedKVs.ToList());
                            s.Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerService.Instance.Error($"Failed to save template {saveFileDialog1.FileName}", ex);
                        System.Windows.MessageBox.Show("Error when saving file");
                    }
                }
            }
        }

        /// <summary>
        /// Reads a template file and maps each entry to the loaded KeyInfo with the same category
        /// and name, dropping entries with no match. The matched list, in template order, replaces
        /// the selection.
        /// </summary>
        private void LoadFromFile()
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog1.AutoUpgradeEnabled = true;
                openFileDialog1.CheckFileExists = true;
                openFileDialog1.CheckPathExists = true;
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.SupportMultiDottedExtensions = true;
                openFileDialog1.Filter = "Template|*.template|All files|*.*";
                openFileDialog1.FilterIndex = 0;
                openFileDialog1.DefaultExt = ".template";
                openFileDialog1.FileName = "keyvalue.template";
                openFileDialog1.Title = "Load template file";
                openFileDialog1.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        using (Stream s = openFileDialog1.OpenFile())
                        {
                            var x = new List<KeyInfo>();
                            Export.DataAccess.KeyvalueTemplates.LoadFromTemplate(s, x);

                            var lst = new List<KeyInfo>();
                            foreach (var item in x)
                            {
                                // SingleOrDefault throws if two loaded keys share a category and
                                // name. The catch below then reports a load error and leaves the
                                // selection unchanged.
                                var v = allKeyinfos.Where(x1 => x1.Category == item.Category && x1.Name == item.Name).SingleOrDefault();
                                if (v != null)
                                {
                                    lst.Add(v);
                                }
                            }

                            // Going through the setter unmarks the previous selection's nodes and
                            // marks the loaded ones.
                            this.SelectedKVs = new ObservableCollection<KeyInfo>(lst);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerService.Instance.Error($"Failed to load template {openFileDialog1.FileName}", ex);
                        System.Windows.MessageBox.Show("Error when loading file");
                    }
                }
            }
        }

        /// <summary>
        /// Maps the configuration's saved key values to loaded KeyInfo objects, in the
        /// configuration's order. When nothing maps, it falls back to the keys listed in the
        /// templates.
        /// </summary>
        private ObservableCollection<KeyInfo> PopulateSelectedKV(List<ExportService.Contract.KeyInfo> preselected)
        {
            var selection = new ObservableCollection<KeyInfo>();
            if (preselected != null)
            {
                foreach (var x in preselected)
                {
                    // Only keys present in allKeyinfos survive, so saved keys the server no longer
                    // lists are dropped.
                    var keyInfo = allKeyinfos.Where(x1 => x1.Category == x.Category && x1.Name == x.Name).SingleOrDefault();
                    if (keyInfo != null)
                    {
                        selection.Add(keyInfo);
                    }
                }
            }

            // The fallback also runs when saved entries exist but none match. For example, a
            // configuration with 2 keys that are both missing from the server list gets the
            // template defaults.
            if (preselected == null || preselected.Count == 0 || selection.Count == 0)
            {
                // Every destination (the service has CSV, MySQL and SQL Server; no query destination) takes
                // its default key values from the templates, for a new and an edited configuration.
                var kis = this.keyvalueTemplates.GetAllKeyinfos();
                // The defaults keep the order of allKeyinfos, not the order of the templates.
                Func<KeyInfo, bool> selectKeyvalues = x2 => { return kis.Any(y => x2.Name == y.Name && x2.Category == y.Category); };

                foreach (var x in this.allKeyinfos)
                {
                    if (selectKeyvalues(x))
                    {
                        selection.Add(x);
                    }
                }
            }


            return selection;
        }

        #endregion
    }
}
