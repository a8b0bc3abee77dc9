/*
 * Node of a location tree list linked by Id and ParentId strings, with a three-state check: true,
 * false, or null for partly checked. Setting IsChecked raises OnLocationChecked and then
 * PropertyChanged. SetAllChildrenCheck and SetParentCheck write the backing field directly, so
 * nodes they change raise only PropertyChanged.
 */
using Export.ViewModel;
using System.Collections.ObjectModel;

namespace Export.Model
{
    public class LocDataDX : ViewModelBase
    {
        private bool? isChecked;

        public LocDataDX()
        { }

        public LocDataDX(string id, string parentid, string name, string type, string typeid, string imagepath, bool? ichk, bool dchkbox)
        {
            Id = id;
            ParentId = parentid;
            Name = name;
            Type = type;
            TypeId = typeid;
            ImagePath = imagepath;
            IsChecked = ichk;
            DisplayCheckBox = dchkbox;
        }

        public event OnUserChecked OnLocationChecked;

        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string TypeId { get; set; }
        public string ImagePath { get; set; }

        public bool DisplayCheckBox { get; set; }

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting the same value again returns early, and no events fire.
                if (value == isChecked)
                    return;
                isChecked = value;

                OnLocationChecked?.Invoke(this);

                OnPropertyChanged("IsChecked");
            }
        }

        public static void UnCheckedAll(ObservableCollection<LocDataDX> tl)
        {
            // Writing true before false makes each item go through a real change, so its events
            // fire even if it was already false.
            foreach (var item in tl)
            {
                item.IsChecked = true;
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Walks upward: it finds the first item whose Id equals this ParentId, recomputes that
        /// parent's state from this node's siblings, then repeats from the parent. The walk stops
        /// at a node with TypeId "Enterprise" or Id "0", or when no parent is found.
        /// </summary>
        public void SetParentCheck(ObservableCollection<LocDataDX> treelist, bool? state)
        {
            if (TypeId == "Enterprise" || Id == "0")
                return;

            foreach (LocDataDX item in treelist)
            {
                if (ParentId == item.Id)
                {
                    // Only a true state can make the parent fully checked, and only when every
                    // sibling is true.
                    if (state == true)
                    {
                        item.isChecked = IsAllCurrentChildrenChecked(treelist);
                        item.OnPropertyChanged("IsChecked");
                    }
                    else
                    {
                        // Reached for a false or null state: the parent is partly checked while a
                        // sibling is checked or partly checked, else unchecked.
                        item.isChecked = IsOneChildrenChecked(treelist);
                        item.OnPropertyChanged("IsChecked");
                    }
                    item.SetParentCheck(treelist, item.isChecked);
                    return;
                }
            }
        }

        /// <summary>
        /// Depth-first: each direct child takes the given state, its own children follow, and then
        /// its change is announced.
        /// </summary>
        public void SetAllChildrenCheck(ObservableCollection<LocDataDX> treelist, bool? state)
        {
            foreach (LocDataDX item in treelist)
            {
                if (Id == item.ParentId)
                {
                    item.isChecked = state;
                    item.SetAllChildrenCheck(treelist, state);
                    item.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Counts the items that share this node's ParentId, this node included. With three
        /// siblings: all true gives true, one true gives null, none true but one null gives null,
        /// all false gives false. With no matching items both counts are zero and the result is
        /// true.
        /// </summary>
        bool? IsAllCurrentChildrenChecked(ObservableCollection<LocDataDX> treelist)
        {
            int tcount = 0, hasParentcount = 0, nullcount = 0;
            foreach (LocDataDX item in treelist)
            {
                if (ParentId == item.ParentId)
                {
                    if (item.IsChecked == true)
                        tcount += 1;
                    if (item.IsChecked==null)
                    nullcount += 1;
                    hasParentcount += 1;
                }
            }

            if (tcount >= hasParentcount)
                return true;

            if ((tcount < hasParentcount ) && tcount > 0)
                return null;

            if (nullcount >0)
                return null;


            return false;
        }

        /// <summary>
        /// Never returns true: null when any sibling is true or partly checked, otherwise false.
        /// </summary>
        bool? IsOneChildrenChecked(ObservableCollection<LocDataDX> treelist)
        {
            int tcount = 0, nullcount = 0;
            foreach (LocDataDX item in treelist)
            {
                if (ParentId == item.ParentId)
                {
                    if (item.IsChecked == true)
                        tcount += 1;
                    if (item.IsChecked == null)
                        nullcount += 1;
                }
            }

            if (tcount > 0 || nullcount > 0)
                return null;

            return false;
        }
    }
}
