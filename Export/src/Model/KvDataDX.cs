/*
 * One node of a flat tree list whose shape comes from Id and ParentId. NodeType marks it as a
 * category, group or key-value node, and only key-value nodes can be selected or show the
 * not-available note.
 */
using System.Linq;
using System.Text;

namespace Export.Model
{
    public class KvDataDX
    {
        bool selected;

        public KvDataDX()
        {
        }

        public KvDataDX(int id, int parentid, KeyvalueTreeNodeType nodeType, string name, string cat, KeyInfo ki)
        {
            Id = id;
            ParentId = parentid;
            NodeType = nodeType;
            Name = name;
            Category = cat;
            KeyInfo = ki;
        }

        public int Id { get; set; }

        public int ParentId { get; set; }

        /// <summary>
        /// Only the constructor with parameters sets it; the parameterless one leaves the enum's
        /// default value.
        /// </summary>
        public KeyvalueTreeNodeType NodeType { get; private set; }

        public int NodeTypeAsInt
        {
            get { return (int)NodeType; }
        }

        public string Name { get; set; }

        public string Category { get; set; }

        public KeyInfo KeyInfo { get; set; }

        public bool Advanced { get; set; }

        public bool NotAvailable { get; set; }

        public bool Selected
        {
            // Category and group nodes always read as unselected and ignore writes, so a selection
            // never sticks to them.
            get { return (NodeType == KeyvalueTreeNodeType.KeyvalueNode) && selected; }
            set
            {
                if (NodeType == KeyvalueTreeNodeType.KeyvalueNode)
                    selected = value;
            }
        }

        public string ToolTipText
        {
            get {
                var tt = new StringBuilder();

                tt.Append(Name);

                // A key-value node marked NotAvailable gets a blank line and a fixed English note
                // after its name.
                if (NodeType == KeyvalueTreeNodeType.KeyvalueNode && NotAvailable) {
                    tt.AppendLine();
                    tt.AppendLine();
                    tt.Append("This keyvalue is currently not available.");
                }

                return tt.ToString();
            }
        }

        public override string ToString()
        {
            var nodeType = string.Empty;
            switch(NodeType)
            {
                case KeyvalueTreeNodeType.CategoryNode:
                    nodeType = "Category";
                    break;
                case KeyvalueTreeNodeType.GroupNode:
                    nodeType = "Group";
                    break;
                case KeyvalueTreeNodeType.KeyvalueNode:
                    nodeType = "Keyvalue";
                    break;
                default:
                    nodeType = "Unknown";
                    break;
            }

            // Example: a group node named Zone prints as "Group.Zone"; an undefined NodeType value
            // prints as "Unknown.Zone".
            return string.Format("{0}.{1}", nodeType, Name);
        }
    }
}
