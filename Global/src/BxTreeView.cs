/*
 * Holds a tree of Items, which can be built from a GameObject hierarchy, and draws it with
 * collapsible rows. It also tracks a multi-selection made by click, Ctrl-click and Shift range
 * selection. Each selection change is wrapped in an undo group, with a ChangeSelectionToken
 * snapshot taken before the change and another taken after it. The selection callback runs after
 * each change. A filter predicate sets each item's filtered flag, and ShowTree draws only items
 * whose flag is true. The ancestors of every matching item are kept visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BxTreeView : MonoBehaviour
{
    public delegate void SelectionChangedCB(BxTreeView tv);
    public delegate bool Filter(Item i);
    public class Item
    {
        public object o = null;
        public string name = string.Empty;
        /// <summary>
        /// True when the item's children are shown.
        /// </summary>
        public bool developped = false;
        /// <summary>
        /// True means the item is drawn. ShowTree stops at an item whose flag is false, so its
        /// whole subtree is hidden.
        /// </summary>
        public bool filtered = true;
        public List<Item> children = new List<Item>();
        public Item parent = null;
    }

    public class ChangeSelectionToken : BxUndo.Token
    {
        private BxTreeView m_tree = null;
        private List<Item> m_selectionBefore = new List<Item>();
        private List<Item> m_selectionAfter = new List<Item>();
        private Item m_lastSelectedBefore = null;
        private Item m_lastSelectedAfter = null;
        private TransformEditor m_te = null;

        /// <summary>
        /// Copies the tree's current selection into both lists, so the token starts with its before
        /// and after states equal.
        /// </summary>
        public ChangeSelectionToken(BxTreeView tree) : base("TreeSelection")
        {
            m_tree = tree;
            foreach (Item item in m_tree.m_selection)
            {
                m_selectionBefore.Add(item);
                m_selectionAfter.Add(item);
            }

            m_lastSelectedBefore = m_tree.m_lastSelected;
            m_lastSelectedAfter = m_tree.m_lastSelected;
        }

        override public void Do()
        {
            m_tree.m_selection.Clear();
            foreach (Item item in m_selectionAfter)
            {
                m_tree.m_selection.Add(item);
            }
            m_tree.m_lastSelected = m_lastSelectedAfter;
            m_tree.m_selectionChangedCB(m_tree);
        }

        override public void Undo()
        {
            m_tree.m_selection.Clear();
            foreach (Item item in m_selectionBefore)
            {
                m_tree.m_selection.Add(item);
            }
            m_tree.m_lastSelected = m_lastSelectedBefore;
            m_tree.m_selectionChangedCB(m_tree);
        }

        /// <summary>
        /// Merges into t only when t is also a selection token for the same tree. This token's
        /// after state replaces t's, and t.Do() applies that state at once.
        /// </summary>
        override public bool TryCompressInto(BxUndo.Token t)
        {
            ChangeSelectionToken cst = t as ChangeSelectionToken;
            if (cst == null) 
                return false;

            if (m_tree != cst.m_tree) 
                return false;

            cst.m_selectionAfter.Clear();
            foreach (Item item in m_selectionAfter)
                cst.m_selectionAfter.Add(item);

            cst.m_lastSelectedAfter = m_lastSelectedAfter;

            cst.Do();

            return true;
        }
    }
    public GUISkin m_skin;
    public Item m_root = null;
    public List<Item> m_selection = new List<Item>();
    protected Item m_lastSelected = null;
    public SelectionChangedCB m_selectionChangedCB = null;
    protected Filter m_currentFilter = null;

    public virtual void Start()
    {
        // ShowTree uses the skin's custom style 0 for normal rows and style 1 for selected rows.
        m_skin = Resources.Load("OTHERS/TreeViewSkin") as GUISkin;
        // Adding the empty handler means the delegate is set as soon as Start has run.
        m_selectionChangedCB += SelectionHasChanged;
    }

    /// <summary>
    /// Recursive preorder build in transform child order, with parent links set. Only the outermost
    /// call has root true, so only the top object becomes m_root.
    /// </summary>
    public virtual Item BuildGameObjectTree(GameObject o, bool root = true)
    {
        if ( o == null ) return null;

        Item item = new Item();
        item.o = o;
        item.name = ((GameObject)item.o).name;

        if ( root ) m_root = item;

        for ( int i = 0 ; i < o.transform.childCount; ++i )
        {
            Item child = BuildGameObjectTree(o.transform.GetChild(i).gameObject, false);
            child.parent = item;
            item.children.Add(child);
        }

        return item;
    }

    /// <summary>
    /// Walks the visible rows in preorder, going into expanded items only, and divides the first
    /// selected row's index by the row count. Example: 10 rows with the first selection at index 3
    /// give 0.3. With no selection the result is 0.
    /// </summary>
    public float GetFirstSelPct()
    {
        int nbItems = 0;
        int firstSel = 0;
        bool foundFirst = false;
        Stack<Item> stack = new Stack<Item>();
        stack.Push(m_root);
        while (stack.Count > 0)
        {
            Item item = stack.Pop();

            if (!foundFirst && m_selection.Contains(item))
            {
                firstSel = nbItems;
                foundFirst = true;
            }

            nbItems++;
            if (item.developped)
            {
                // Children are pushed in reverse so they pop in their natural order.
                for (int i = item.children.Count - 1; i >= 0; --i)
                {
                    stack.Push(item.children[i]);
                }
            }
        }
        return firstSel/(float)nbItems;
    }

    public  void ShowTree(Item item = null)
    {
        if (item == null) item = m_root;
        if (item == null) return;
        if (!item.filtered) return;

        bool hasChildren = (item.children.Count > 0);

        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();

        if ( hasChildren )
        {
            string s = item.developped ? "-" : "+";
            if ( GUILayout.Button(s, GUILayout.Width(20.0f)) )
            {
                item.developped = !item.developped;
            }
        }
        else
        {
            // Leaves have a blank of the same width as the +/- button so names at the same depth
            // line up.
            GUILayout.Label(string.Empty, GUILayout.Width(20.0f));
        }

        bool sel = m_selection.Contains(item);

        try
        {
            // If looking up the style throws, a label showing the item's object is drawn in place
            // of the button.
            if (GUILayout.Button(item.name, sel ? m_skin.customStyles[1] : m_skin.customStyles[0] ))
            {
                OnClick(item);
            }
        }
        catch
        {
            GUILayout.Label("Error " + item.o);
        }

        GUILayout.EndHorizontal();

        if ( item.developped && hasChildren)
        {
            foreach ( Item child in item.children )
            {
                if (child.filtered)
                {
                    GUILayout.BeginHorizontal();
                    // Each nesting level is indented by one more 20-pixel blank.
                    GUILayout.Label(string.Empty, GUILayout.Width(20.0f));
                    ShowTree(child);
                    GUILayout.EndHorizontal();
                }
            }
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Shift adds the range from the last selected item, or from the root, to the clicked item. A
    /// plain click replaces the selection with the clicked item. Ctrl-click toggles the item in the
    /// current selection. Removing an item resets the range anchor to the root.
    /// </summary>
    public virtual void OnClick(Item item)
    {
        bool bShift = ((Event.current.modifiers & EventModifiers.Shift) > 0);
        bool bControl = ((Event.current.modifiers & EventModifiers.Control) > 0);

        BxUndo.DeclareGroupStart();
        // The first token captures the state before the change and the second one, below, captures
        // the state after it. Both go into one named group.
        BxUndo.Register(new ChangeSelectionToken(this), "Selection Changed");

        if (bShift)
        {
            // Shift+Click : range selection
            SelectMultiple(m_lastSelected == null ? m_root : m_lastSelected, item);
            m_lastSelected = item;
        }
        else
        {
            // Keep track of selection with control.
            if (!bControl) m_selection.Clear();

            // Toggle selection for current text.
            if (m_selection.Contains(item))
            {
                m_selection.Remove(item);
                m_lastSelected = m_root;
            }
            else
            {
                m_selection.Add(item);
                m_lastSelected = item;
            }
        }

        BxUndo.Register(new ChangeSelectionToken(this), "Selection Changed");
        BxUndo.DeclareGroupEnd("Selection Changed");

        m_selectionChangedCB(this);
    }

    // Add all items between the last selected and current
    private void SelectMultiple(Item fromItem, Item toItem)
    {
        Stack<Item> stack = new Stack<Item>();
        stack.Push(m_root);
        bool found = false;
        Item last = toItem;
        while (stack.Count > 0)
        {
            Item item = stack.Peek();
            if ( item == fromItem || item == toItem)
            {
                found = true;
                if (item == toItem) last = fromItem;
                break;
            }
            stack.Pop();
            for (int i = item.children.Count - 1; i >= 0; --i)
            {
                stack.Push(item.children[i]);
            }
        }

        if (found)
        {
            while (stack.Count > 0)
            {
                Item item = stack.Pop();
                if (!m_selection.Contains(item))
                {
                    m_selection.Add(item);
                }

                if ( item == last ) break;

                for (int i = item.children.Count - 1; i >= 0; --i)
                {
                    stack.Push(item.children[i]);
                }
            }
        }
    }

    // Function that is called when the selection has changed.
    private void SelectionHasChanged(BxTreeView tv)
    {
    }

    /// <summary>
    /// If the item is already selected it is deselected. Otherwise it becomes the only selection
    /// and it and all its ancestors are expanded so it shows. An unknown object changes nothing and
    /// registers no undo.
    /// </summary>
    public void ToggleObject(object o)
    {
        Item item = FindObject(o);
        if (item == null) return;
        BxUndo.DeclareGroupStart();
        BxUndo.Register(new ChangeSelectionToken(this), "Selection Picked");
        if (m_selection.Contains(item))
        {
            m_selection.Remove(item);
        }
        else
        {
            m_selection.Clear();
            m_selection.Add(item);
            m_lastSelected = item;
            Item i = item;
            while ( i != null )
            {
                i.developped = true;
                i = i.parent;
            }
        }
        m_selectionChangedCB(this);
        BxUndo.Register(new ChangeSelectionToken(this), "Selection Picked");
        BxUndo.DeclareGroupEnd ("Selection Picked " + item.name);
    }

    /// <summary>
    /// Depth-first search by reference; the first match in preorder wins.
    /// </summary>
    public Item FindObject(object o, Item root = null)
    {
        if (root == null) root = m_root;

        if (root.o == o) return root;

        for (int i = 0; i < root.children.Count; ++i)
        {
            Item found = FindObject(o, root.children[i]);
            if (found != null) return found;
        }
        return null;
    }

    public bool IsFiltered()
    {
        return (m_currentFilter != null);
    }

    public bool FilterItem(Item i, bool children = true)
    {
        if (m_currentFilter == null) return true;
        return m_currentFilter(i);
    }

    public void SetFilter(Filter f) {m_currentFilter = f;}
    public void SetFilterOff() {m_currentFilter = null;}
    /// <summary>
    /// A call with no item first hides the whole tree, then works down from the root. A matching
    /// item shows its entire subtree. A non-matching item passes the test on to its children. Any
    /// item left visible then forces all its ancestors to be visible. Example: if only D (under B,
    /// under A) matches, D, B and A are shown and C stays hidden.
    /// </summary>
    public void ApplyFilter(Item i = null, bool children = true)
    {
        if (i == null) 
        {
            i = m_root;
            if ( children ) SetFiltered(i, false);
        }

        // With no filter every item matches, so the whole tree is shown.
        i.filtered = (m_currentFilter == null ) ? true : m_currentFilter(i);

        if ( children )
        {
            if ( i.filtered )
            {
                SetFiltered(i);
            }
            else
            {
                foreach (Item child in i.children)
                {
                    ApplyFilter(child);
                }
            }
        }

        if ( i.filtered )
        {
            Item item = i.parent;
            while ( item != null )
            {
                item.filtered = true;
                item = item.parent;
            }
        }
    }

    /// <summary>
    /// Sets the flag on the item and, by default, on every descendant. The recursive calls always
    /// include children.
    /// </summary>
    public void SetFiltered(Item i = null, bool val = true, bool children = true)
    {
        if (i == null)
        {
            i = m_root;
        }

        i.filtered = val;

        if ( children )
        {
            foreach (Item child in i.children)
            {
                SetFiltered(child, val);
            }
        }
    }
}
