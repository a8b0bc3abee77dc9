/*
 * Declares a sender-only callback delegate and tree node kinds numbered 0 to 2.
 */
namespace Export.Model {
    
    public delegate void OnUserChecked(object sender);

	public enum KeyvalueTreeNodeType { CategoryNode = 0, GroupNode, KeyvalueNode};
}
