/*
 * Picks the row template: LocTemplate when the DevExpress row data is a LocDataDX with
 * DisplayCheckBox set, and LocTemplateNoCheckBox for every other item, including null and other
 * row types.
 */
using DevExpress.Xpf.Grid;
using Export.Model;
using System.Windows;
using System.Windows.Controls;

namespace Export.Infrastructure
{
    public class LocTreeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LocTemplate { get; set; }
        public DataTemplate LocTemplateNoCheckBox { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RowData rd)
            {
                if (rd.Row is LocDataDX loc)
                {
                    if (loc.DisplayCheckBox)
                    {
                        return LocTemplate;
                    }
                }
            }
            return LocTemplateNoCheckBox;
        }
    }
}
