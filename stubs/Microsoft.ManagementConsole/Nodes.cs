// Stand-in for MMC's Microsoft.ManagementConsole (MMC is not on this machine): scope nodes (the
// console tree), result nodes (rows of a list view) and actions.
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    /// <summary>What scope and result nodes have in common.</summary>
    public abstract class Node
    {
        public string DisplayName { get; set; }
        public object Tag { get; set; }

        /// <summary>Texts of the columns after the first.</summary>
        public Collection<string> SubItemDisplayNames { get; } = new Collection<string>();
    }

    /// <summary>A node of the console tree.</summary>
    public class ScopeNode : Node
    {
        public ScopeNode() : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            OwnSnapIn = SnapIn.Current;
            Children = new ScopeNodeCollection(this);
        }

        internal SnapIn OwnSnapIn { get; set; }

        public bool HideExpandIcon { get; set; }

        /// <summary>The snap-in the node was created for, else its parent's.</summary>
        public SnapIn SnapIn => OwnSnapIn ?? Parent?.SnapIn;

        public ScopeNode Parent { get; internal set; }

        public ScopeNodeCollection Children { get; }

        public ViewDescriptionCollection ViewDescriptions { get; } = new ViewDescriptionCollection();

        public StandardVerbs EnabledStandardVerbs { get; set; }

        protected internal virtual void OnRefresh(AsyncStatus status)
        {
        }

        protected internal virtual void OnDelete(SyncStatus status)
        {
        }

        /// <summary>Host: the user chose Refresh on this node.</summary>
        public AsyncStatus HostRefresh()
        {
            var status = new AsyncStatus();
            OnRefresh(status);
            return status;
        }

        /// <summary>Host: the user chose Delete on this node.</summary>
        public void HostDelete()
        {
            OnDelete(new SyncStatus());
        }

        /// <summary>Host: the user selected the node; its default view (or the one at index) is created, initialized and shown.</summary>
        public View HostShowView(int? index = null)
        {
            return View.HostCreate(this, ViewDescriptions[index ?? ViewDescriptions.DefaultIndex]);
        }
    }

    /// <summary>The children of a scope node; adding a node makes the owner its parent.</summary>
    public class ScopeNodeCollection : Collection<ScopeNode>
    {
        private readonly ScopeNode _owner;

        internal ScopeNodeCollection(ScopeNode owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, ScopeNode item)
        {
            base.InsertItem(index, item);
            item.Parent = _owner;
        }

        protected override void SetItem(int index, ScopeNode item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = _owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var node in this)
                node.Parent = null;
            base.ClearItems();
        }
    }

    /// <summary>A row of a list view.</summary>
    public class ResultNode : Node
    {
        /// <summary>The list view holding the node, if any.</summary>
        internal MmcListView ListView { get; set; }

        /// <summary>Asks the list view to select (or deselect) this node; the view is told of the change.</summary>
        public void SendSelectionRequest(bool selected)
        {
            ListView?.ChangeSelection(this, selected);
        }
    }

    /// <summary>The rows of a list view.</summary>
    public class ResultNodeCollection : Collection<ResultNode>
    {
        private readonly MmcListView _owner;

        internal ResultNodeCollection(MmcListView owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, ResultNode item)
        {
            base.InsertItem(index, item);
            item.ListView = _owner;
        }

        protected override void SetItem(int index, ResultNode item)
        {
            this[index].ListView = null;
            base.SetItem(index, item);
            item.ListView = _owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].ListView = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var node in this)
                node.ListView = null;
            base.ClearItems();
        }
    }

    /// <summary>An entry of an actions pane.</summary>
    public abstract class ActionsPaneItem
    {
        public string DisplayName { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>An action the user can choose; the owner's OnAction gets it back with its Tag.</summary>
    public class Action : ActionsPaneItem
    {
        public Action(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public string Description { get; set; }
        public int ImageIndex { get; set; }
    }

    public class ActionsPaneItemCollection : Collection<ActionsPaneItem>
    {
    }
}
