/*
 * Shows an object graph as a tree. The root object is the top node, and each child node is either
 * an element of an enumerable instance or the value of a property marked expandable, ordered by
 * the attribute's ordinal. Every node's Tag holds an InstanceEntry or PropertyEntry that points
 * back at the node and the view. Lookups compare instances by reference, so an object already in
 * the tree is not added a second time. If the root raises change events, they are queued in
 * _pendingChangeEntries and applied either at once or on FlushUpdates, which refreshes node text
 * or rebuilds subnodes, then restores the selection and raises SelectionChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QuabeTro.ComponentModel;
using QuabeTro.Windows.Forms;

using CollectionChangeEventArgs = QuabeTro.ComponentModel.CollectionChangeEventArgs;

namespace QuabeTro.Design.Controls
{
	[DefaultEvent("SelectionChanged")]
	public sealed class InstanceView :
		ContainerControl
	{
		/// ///////////////////////////////////////////////////////////
		/// Nested Classes
		/// ///////////////////////////////////////////////////////////

		public class InstanceEntry
		{
			private InstanceView _owner;
			private TreeNode _node;
			private object _instance;

			/// <summary>
			/// Only the view's node factories create entries, and they also set node.Tag to the
			/// entry, so the node and its entry refer to each other.
			/// </summary>
			internal InstanceEntry( InstanceView owner, TreeNode node, object instance )
			{
				_owner = owner;
				_node = node;
				_instance = instance;
			}

			public object Instance
			{
				get { return _instance; }
			}

			/// <summary>
			/// Reads the parent node's Tag, so this works only for attached nodes and returns null
			/// for the top node.
			/// </summary>
			public InstanceEntry Parent
			{
				get
				{
					if( Node.Parent != null )
						return (InstanceEntry)Node.Parent.Tag;
					return null;
				}
			}

			/// <summary>
			/// Recomputes text, image and colours from the instance through the owning view;
			/// PropertyEntry replaces this behaviour.
			/// </summary>
			public virtual void Refresh()
			{
				Owner.RefreshTreeNodeAppearance( _node, _instance );
			}

			/// <summary>
			/// Runs inside a tree update so the control is not redrawn partway through.
			/// EnsureVisible expands ancestors and scrolls as needed, so the node ends up on
			/// screen.
			/// </summary>
			public void Expand()
			{
				try
				{
					_owner.BeginTreeUpdate();
					_node.Expand();
					_node.EnsureVisible();
				}
				finally
				{
					_owner.EndTreeUpdate();
				}
			}

			/// <summary>
			/// Same as Expand, but opens every descendant before scrolling this node into view.
			/// </summary>
			public void ExpandAll()
			{
				try
				{
					_owner.BeginTreeUpdate();
					_node.ExpandAll();
					_node.EnsureVisible();
				}
				finally
				{
					_owner.EndTreeUpdate();
				}
			}

			internal InstanceView Owner
			{
				get { return _owner; }
			}

			internal TreeNode Node
			{
				get { return _node; }
			}
		}

		/// <summary>
		/// Node for a property value: Instance is the value that was read, and PropertyTarget is
		/// the object it was read from.
		/// </summary>
		public class PropertyEntry : InstanceEntry
		{
			private PropertyDescriptor _pd;
			private object _target;

			internal PropertyEntry( InstanceView owner, TreeNode node, object instance, PropertyDescriptor pd, object target ) :
				base( owner, node, instance )
			{
				_pd = pd;
				_target = target;
			}

			/// <summary>
			/// Labels the node with the property name and takes its image from the declared
			/// property type, not the runtime type of the value; ICustomInstanceEntryDisplay is not
			/// consulted on this path.
			/// </summary>
			public override void Refresh()
			{
				Node.Text = _pd.Name;
				Node.ImageIndex = Context.GetSmallImageIndexForType( _pd.PropertyType );
				Node.SelectedImageIndex = Node.ImageIndex;
			}

			public PropertyDescriptor PropertyDescriptor
			{
				get { return _pd; }
			}

			public object PropertyTarget
			{
				get { return _target; }
			}
		}

		/// ///////////////////////////////////////////////////////////
		/// Implementation Details
		/// ///////////////////////////////////////////////////////////

		private class ExpandablePropertyPair
		{
			// Data Members

			public readonly PropertyDescriptor descriptor;
			public readonly ExpandablePropertyAttribute attribute;

			// Constructor

			public ExpandablePropertyPair( PropertyDescriptor descriptor, ExpandablePropertyAttribute attribute )
			{
				this.descriptor = descriptor;
				this.attribute = attribute;
			}
		}

		/// <summary>
		/// Orders pairs by ascending Ordinal: ordinals 3 and 1 give 3 - 1 = 2, so the ordinal 1
		/// pair sorts first. Arguments that are not pairs compare equal, and Array.Sort is
		/// unstable, so pairs with equal ordinals have no fixed order.
		/// </summary>
		private class ExpandablePropertyPairComparer : IComparer
		{
			#region IComparer Members

			public int Compare( object x, object y )
			{
				ExpandablePropertyPair xPair = x as ExpandablePropertyPair;
				ExpandablePropertyPair yPair = y as ExpandablePropertyPair;

				if( xPair == null || yPair == null )
					return 0;

				return xPair.attribute.Ordinal - yPair.attribute.Ordinal;
			}

			#endregion
		}

		/// ///////////////////////////////////////////////////////////
		/// Data Members
		/// ///////////////////////////////////////////////////////////

		private EventHandler _selectionChanged;
		private KeyEventHandler _enterPressed;
		private KeyEventHandler _escapePressed;
		/// <summary>
		/// Receives each AfterSelect from the tree and was built with _tree_DelayedAfterSelect as
		/// its handler, which is where SelectionChanged is raised for user selection.
		/// </summary>
		private DelayedEventDispatcher _afterSelectDispatcher;
		/// <summary>
		/// The object shown at the top, and the only object whose change events this view
		/// subscribes to.
		/// </summary>
		private object _rootInstance;
		private KeyboardDrivenTreeView _tree;

		// Manual updates

		private bool _manuallyFlushedUpdates = false;
		/// <summary>
		/// ChangeEntry items queued by HandleRootInstanceChanged. The list is emptied after
		/// processing and before every full rebuild, because a rebuild already reflects those
		/// changes.
		/// </summary>
		private ArrayList _pendingChangeEntries = new ArrayList();

		/// ///////////////////////////////////////////////////////////
		/// Construction
		/// ///////////////////////////////////////////////////////////

		public InstanceView()
		{
			_tree = new KeyboardDrivenTreeView();
			_tree.Dock = DockStyle.Fill;
			// Image indices produced by Context.GetSmallImageIndexForType index into this shared
			// list.
			_tree.ImageList = Context.SmallImageList;
			// Keeps the selected node highlighted while focus is on another control.
			_tree.HideSelection = false;
			_tree.HotTracking = true;
			_tree.LabelEdit = false;
			_tree.FullRowSelect = true;
			_tree.ShowRootLines = true;
			_tree.BorderStyle = BorderStyle.FixedSingle;
			_tree.AfterSelect += new TreeViewEventHandler( _tree_AfterSelect );
			// AfterSelect goes through the dispatcher rather than raising SelectionChanged
			// directly.
			_afterSelectDispatcher = new DelayedEventDispatcher( new TreeViewEventHandler( _tree_DelayedAfterSelect ) );
			_tree.EnterPressed += new KeyEventHandler( _tree_EnterPressed );
			_tree.EscapePressed += new KeyEventHandler( _tree_EscapePressed );
			_tree.DoubleClick += new EventHandler( _tree_DoubleClick );

			Controls.Add( _tree );
		}

		/// ///////////////////////////////////////////////////////////
		/// Events
		/// ///////////////////////////////////////////////////////////

		public event EventHandler SelectionChanged
		{
			add { _selectionChanged += value; }
			remove { _selectionChanged -=value; }
		}

		public event KeyEventHandler EnterPressed
		{
			add { _enterPressed += value; }
			remove { _enterPressed -= value; }
		}

		public event KeyEventHandler EscapePressed
		{
			add { _escapePressed += value; }
			remove { _escapePressed -= value; }
		}

		/// ///////////////////////////////////////////////////////////
		/// Properties
		/// ///////////////////////////////////////////////////////////

		public override bool AllowDrop
		{
			// Drag-and-drop and the context menu are forwarded to the inner tree, because it fills
			// the control and receives the mouse input.
			get { return _tree.AllowDrop; }
			set { _tree.AllowDrop = value; }
		}

		public override ContextMenu ContextMenu
		{
			get { return _tree.ContextMenu; }
			set { _tree.ContextMenu = value; }
		}

		public bool IsEmpty
		{
			get { return _tree.Nodes.Count == 0; }
		}

		/// ///////////////////////////////////////////////////////////
		/// Methods
		/// ///////////////////////////////////////////////////////////

		public void ExpandAll()
		{
			// After expansion the selected node may have moved, so it is scrolled back into view.
			try
			{
				BeginTreeUpdate();
				_tree.ExpandAll();
				if( _tree.SelectedNode != null )
					_tree.SelectedNode.EnsureVisible();
			}
			finally
			{
				EndTreeUpdate();
			}
		}

		/// <summary>
		/// After collapsing, the top node is selected so the selection is not left inside a hidden
		/// branch; with an empty tree the selection is cleared.
		/// </summary>
		public void CollapseAll()
		{
			try
			{
				BeginTreeUpdate();
				_tree.CollapseAll();
				if( _tree.Nodes.Count > 0 )
					_tree.SelectedNode = _tree.Nodes[0];
				else
					_tree.SelectedNode = null;
			}
			finally
			{
				EndTreeUpdate();
			}
		}

		/// <summary>
		/// Entry of the single top node, or null when no root has been set.
		/// </summary>
		public InstanceEntry RootEntry
		{
			get
			{
				if( _tree.Nodes.Count == 0 )
					return null;
				return (InstanceEntry)_tree.Nodes[0].Tag;
			}
		}

		public object RootInstance
		{
			get { return _rootInstance;	}
			set
			{
				// Reassigning the same object does nothing, so there is no rebuild and no
				// SelectionChanged.
				if( object.ReferenceEquals( _rootInstance, value ) )
					return;

				// Queued changes belong to the previous root and are dropped.
				_pendingChangeEntries.Clear();

				// Subscribe/Unsubscribe to events 

				IChangeEventSource currentChangeSrc = _rootInstance as IChangeEventSource;
				if( currentChangeSrc != null )
				{
					// Removing with a newly built delegate works because delegates compare equal
					// by target and method.
					currentChangeSrc.InstanceChanging -= new ChangeEventHandler( HandleRootInstanceChanging );
					currentChangeSrc.InstanceChanged -= new ChangeEventHandler( HandleRootInstanceChanged );
				}

				_rootInstance = value;

				currentChangeSrc = _rootInstance as IChangeEventSource;
				if( currentChangeSrc != null )
				{
					currentChangeSrc.InstanceChanging += new ChangeEventHandler( HandleRootInstanceChanging );
					currentChangeSrc.InstanceChanged += new ChangeEventHandler( HandleRootInstanceChanged );
				}

				// Reset controls

				try
				{
					// With a null root the tree stays empty. SelectionChanged is raised because
					// the rebuild cleared the selection.
					BeginTreeUpdate();
					ClearTree();
					if( _rootInstance != null )
						PopulateTree();
					OnSelectionChanged();
				}
				finally
				{
					EndTreeUpdate();
				}
			}
		}

		/// <summary>
		/// Counts every node at every depth. Example: a root with two children, each having one
		/// child, gives 1 for the root, then 2 and 1 and 1 from CountNodes, so 5.
		/// </summary>
		public int GetTotalEntriesCount()
		{
			int totalCount = 0;
			foreach( TreeNode parentNode in _tree.Nodes )
			{
				totalCount++;
				CountNodes( parentNode, ref totalCount );
			}
			return totalCount;
		}

		/// <summary>
		/// Adds the number of direct children at each level and then recurses into each child.
		/// </summary>
		private void CountNodes( TreeNode parentNode, ref int runningTotal )
		{
			runningTotal += parentNode.Nodes.Count;

			foreach( TreeNode childNode in parentNode.Nodes )
			{
				CountNodes( childNode, ref runningTotal );
			}
		}

		/// <summary>
		/// Defaults are ToString text, the image for the unwrapped instance's type and system
		/// window colours. A custom display overrides only the properties whose flag is set in
		/// UsedProperties; for example, with only Text set, the node shows custom.Text with the
		/// default image and colours.
		/// </summary>
		private void RefreshTreeNodeAppearance( TreeNode node, object instance )
		{
			string text = instance.ToString();
			// Unwrapping gives an observer wrapper the icon of the object it observes.
			int imageIndex = Context.GetSmallImageIndexForType( UnwrapInstance( instance ).GetType() );
			int selectImageIndex = imageIndex;
			Color foreColor = SystemColors.WindowText;
			Color backColor = SystemColors.Window;

			ICustomInstanceEntryDisplay custom = instance as ICustomInstanceEntryDisplay;
			if( custom == null )
			{
				node.Text = text;
				node.ImageIndex = imageIndex;
				node.SelectedImageIndex = selectImageIndex;
				node.ForeColor = foreColor;
				node.BackColor = backColor;
				return;
			}

			node.Text = ( ( custom.UsedProperties & InstanceEntryDisplayProperties.Text ) != 0 ) ?
				custom.Text : text;
			node.ImageIndex = ( ( custom.UsedProperties & InstanceEntryDisplayProperties.ImageIndex ) != 0 ) ?
				custom.ImageIndex : imageIndex;
			node.SelectedImageIndex = ( ( custom.UsedProperties & InstanceEntryDisplayProperties.SelectedImageIndex ) != 0 ) ?
				custom.SelectedImageIndex : selectImageIndex;
			node.ForeColor = ( ( custom.UsedProperties & InstanceEntryDisplayProperties.ForeColor ) != 0 ) ?
				custom.ForeColor : foreColor;
			node.BackColor = ( ( custom.UsedProperties & InstanceEntryDisplayProperties.BackColor ) != 0 ) ?
				custom.BackColor : backColor;
		}

		/// <summary>
		/// Applies queued change entries now; this does nothing when none are queued.
		/// </summary>
		public void FlushUpdates()
		{
			HandlePendingChanges();
		}

		/// <summary>
		/// When true, change events only queue until FlushUpdates is called. The setter flushes on
		/// every assignment, so turning manual mode off applies whatever is waiting.
		/// </summary>
		public bool ManuallyFlushedUpdates
		{
			get { return _manuallyFlushedUpdates; }
			set
			{
				_manuallyFlushedUpdates = value;
				FlushUpdates();
			}
		}

		/// <summary>
		/// Full rebuild that keeps the selection. The captured nodes are detached by ClearTree, but
		/// their Tags still hold instances that SafeRestoreSelection looks up in the new tree. The
		/// added instance stays null here, so restoration starts from the previously selected
		/// instance.
		/// </summary>
		public override void Refresh()
		{
			TreeNode selectedNode = _tree.SelectedNode;
			TreeNode selectedPrevNode = (selectedNode != null) ? selectedNode.PrevNode : null;
			TreeNode selectedNextNode = (selectedNode != null) ? selectedNode.NextNode : null;
			TreeNode selectedParentNode = (selectedNode != null) ? selectedNode.Parent : null;
			object selectedInstance = SelectedInstance;
			object firstAddedInstance = null;

			BeginTreeUpdate();
			try
			{
				_pendingChangeEntries.Clear();
				base.Refresh();
				ClearTree();
				if( _rootInstance != null )
					PopulateTree();
			}
			finally
			{
				SafeRestoreSelection( selectedNode, selectedPrevNode, selectedNextNode, selectedParentNode, selectedInstance, firstAddedInstance );
				EndTreeUpdate();
			}
		}

		public object SelectedInstance
		{
			get
			{
				InstanceEntry entry = SelectedEntry;

				if( entry != null )
					return entry.Instance;

				return null;
			}
			
			// Selects the first node found by reference (directly or after unwrapping); null or an
			// object not in the tree clears the selection.
			set
			{
				TreeNode node = FindTreeNodeForInstance( value );

				_tree.SelectedNode = node;
				if( node != null )
					node.EnsureVisible();
			}
		}

		public InstanceEntry SelectedEntry
		{
			get 
			{
				if( _tree.SelectedNode != null )
					return (InstanceEntry)_tree.SelectedNode.Tag;
				return null;
			}

			// Looks up by the entry's Instance, so any entry wrapping the same object selects the
			// first node that holds it.
			set
			{
				if( value == null )
					_tree.SelectedNode = null;
				else
					_tree.SelectedNode = FindTreeNodeForInstance( value.Instance );
			}
		}

		/// ///////////////////////////////////////////////////////////
		/// Implementation
		/// ///////////////////////////////////////////////////////////

		internal object UnwrapInstance( object instance )
		{
			// An observer stands for the first of its property-change senders; an observer with no
			// senders, or any other object, is returned unchanged.
			IChangeEventObserver observer = instance as IChangeEventObserver;
			if( observer == null )
				return instance;

			object[] senders = observer.ObservedPropertyChangeSenders;
			if( senders == null || senders.Length == 0 )
				return instance;

			return senders[0];
		}

		private void ClearTree()
		{
			try
			{
				BeginTreeUpdate();
				_tree.SelectedNode = null;
				_tree.Nodes.Clear();
			}
			finally
			{
				EndTreeUpdate();
			}
		}
		
		private void PopulateTree()
		{
			try
			{
				BeginTreeUpdate();
				PopulateTreeCore();
			}
			finally
			{
				EndTreeUpdate();
			}
		}

		private void PopulateTreeCore()
		{
			// The top node is attached before its subnodes are filled so that lookups already see
			// it, and a property referring back to the root is skipped.
			TreeNode rootNode = CreateInstanceNode( _rootInstance );
			_tree.Nodes.Add( rootNode );
			PopulateSubnodes( rootNode );
			rootNode.Expand();
		}

		/// <summary>
		/// Rebuilds the children from scratch. Enumerable instances get element nodes and other
		/// objects get property nodes, and the expanded state recorded before Clear is reapplied.
		/// Once the old children are removed, their instances are no longer found and so are added
		/// again, while objects shown elsewhere in the tree stay skipped.
		/// </summary>
		private void PopulateSubnodes( TreeNode parent )
		{
			InstanceEntry parentEntry = parent.Tag as InstanceEntry;
			bool restoreExpanded = parent.IsExpanded;

			// Wipe out all the current subnodes

			parent.Nodes.Clear();

			// If the objec is a collection, then populate subnodes from it

			if( parentEntry.Instance is IEnumerable )
				PopulateInstanceEntryEnumerableSubnodes( parent, parentEntry );
			else
				PopulateInstanceEntryPropertySubnodes( parent, parentEntry );

			// Make expanded as necessary

			if( restoreExpanded ) parent.Expand();

			// Allow optional derived implementation to react to populate events

			NotePopulateSubnodesPerformed( parent );
		}

		private void PopulateInstanceEntryPropertySubnodes( TreeNode parent, InstanceEntry entry )
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( entry.Instance );
			ArrayList list = new ArrayList();

			// Traverse all property descriptors getting those that have the ExpandablePropertyAttribute set

			foreach( PropertyDescriptor pd in pdc )
			{
				// Value types and strings are rejected before the attribute is read.
				if( !IsExpandableType( pd.PropertyType ) )
					continue;

				ExpandablePropertyAttribute attr = GetExpandablePropertyAttribute( pd );
				if( attr != null && attr.IsExpandable )
					list.Add( new ExpandablePropertyPair( pd, attr ) );
			}

			// If there are no properties with the attribute, there is nothing to add

			if( list.Count == 0 )
				return;

			// Sort the list of property-attr pairs by their ordinal value

			ExpandablePropertyPair[] pairs = (ExpandablePropertyPair[])Array.CreateInstance( typeof( ExpandablePropertyPair ), list.Count );
			list.CopyTo( pairs );
			// Example: properties with ordinals 2, 0 and 1 become nodes in the order 0, 1, 2.
			Array.Sort( pairs, new ExpandablePropertyPairComparer() );

			// Create tree nodes for all the properties in order

			foreach( ExpandablePropertyPair pair in pairs )
			{
				object value = pair.descriptor.GetValue( entry.Instance );
				// Null values and values already anywhere in the tree are skipped. Because each
				// node is attached before its own subnodes are filled, a reference cycle ends here
				// instead of recursing forever.
				if( value == null || FindTreeNodeForInstance( value ) != null )
					continue;

				TreeNode node = CreatePropertyNode( value, pair.descriptor, entry.Instance );
				parent.Nodes.Add( node );
				PopulateSubnodes( node );
			}
		}

		private void PopulateInstanceEntryEnumerableSubnodes( TreeNode parent, InstanceEntry entry )
		{
			// Elements become nodes in enumeration order if they are non-null, of an expandable
			// type and not already in the tree.
			IEnumerator enumerator = ((IEnumerable)entry.Instance).GetEnumerator();
			while( enumerator.MoveNext() )
			{
				if( enumerator.Current == null )
					continue;
				if( !IsExpandableType( enumerator.Current.GetType() ) )
					continue;
				if( FindTreeNodeForInstance( enumerator.Current ) != null )
					continue;

				TreeNode node = CreateInstanceNode( enumerator.Current );
				parent.Nodes.Add( node );
				PopulateSubnodes( node );
			}
		}

		private ExpandablePropertyAttribute GetExpandablePropertyAttribute( PropertyDescriptor pd )
		{
			return pd.Attributes[typeof( ExpandablePropertyAttribute )] as ExpandablePropertyAttribute;
		}

		/// <summary>
		/// Examples: string, int and any struct or enum give false; an interface, an array or any
		/// other class gives true.
		/// </summary>
		private bool IsExpandableType( System.Type type )
		{
			if( !type.IsClass && !type.IsInterface )
				return false;
			if( type.IsPrimitive )
				return false;
			if( type.Equals( typeof( string ) ) )
				return false;
			return true;
		}

		private TreeNode CreateInstanceNode( object instance )
		{
			// The Tag must be set before RefreshNode, because Refresh reaches the entry through
			// the Tag.
			TreeNode node = new TreeNode();
			node.Tag = new InstanceEntry( this, node, instance );

			RefreshNode( node );
			return node;
		}

		private TreeNode CreatePropertyNode( object instance, PropertyDescriptor pd, object propertyTarget )
		{
			TreeNode node = new TreeNode();
			node.Tag = new PropertyEntry( this, node, instance, pd, propertyTarget );

			RefreshNode( node );
			return node;
		}

		private void RefreshNode( TreeNode node )
		{
			((InstanceEntry)node.Tag).Refresh();
		}

		/// <summary>
		/// Searches depth-first from the top node and returns the first match, or null for a null
		/// instance or an empty tree.
		/// </summary>
		private TreeNode FindTreeNodeForInstance( object instance )
		{
			if( instance == null || _tree.Nodes.Count == 0 )
				return null;
			return FindTreeNodeForInstanceCore( instance, _tree.Nodes[0] );
		}

		private TreeNode FindTreeNodeForInstanceCore( object instance, TreeNode startNode )
		{
			InstanceEntry instanceNode = (InstanceEntry)startNode.Tag;

			if( object.ReferenceEquals( instance, instanceNode.Instance ) )
				return startNode;

			if( object.ReferenceEquals( instance, UnwrapInstance( instanceNode.Instance ) ) )
				return startNode;

			TreeNode child = null;

			foreach( TreeNode node in startNode.Nodes )
			{
				child = FindTreeNodeForInstanceCore( instance, node );
				if( child != null )
					break;
			}

			return child;
		}

		/// <summary>
		/// Collects every matching node, unlike FindTreeNodeForInstance, which stops at the first
		/// match.
		/// </summary>
		private IList FindAllTreeNodesForChangedInstance( object changedInstance, Type changeEventArgsType )
		{
			ArrayList nodes = new ArrayList();
			FindAllTreeNodesForChangedInstance( changedInstance, changeEventArgsType, nodes );
			return nodes;
		}

		private void FindAllTreeNodesForChangedInstance( object changedInstance, Type changeEventArgsType, IList nodesList )
		{
			if( _tree.Nodes.Count > 0 )
				FindAllTreeNodesForChangedInstanceCore( changedInstance, changeEventArgsType, nodesList, _tree.Nodes[0] );
		}

		/// <summary>
		/// A node matches if it holds the changed object itself, or if it is an observer whose
		/// sender list for this kind of change contains that object. Children are searched even
		/// after a match, so nested nodes are also notified.
		/// </summary>
		private void FindAllTreeNodesForChangedInstanceCore( object changedInstance, Type changeEventArgsType, IList nodesList, TreeNode startNode )
		{
			InstanceEntry instanceNode = (InstanceEntry)startNode.Tag;

			// Check this instance

			if( object.ReferenceEquals( changedInstance, instanceNode.Instance ) )
			{
				nodesList.Add( startNode );
			}
			else
			{
				IChangeEventObserver observer = instanceNode.Instance as IChangeEventObserver;
				if( observer != null )
				{
					// Get the list of change senders

					object[] senders = null;

					// Property changes are checked against property senders and collection changes
					// against collection senders; any other argument type is only traced, so only
					// a direct reference can match.
					if( typeof( PropertyChangeEventArgs ).IsAssignableFrom( changeEventArgsType ) )
						senders = observer.ObservedPropertyChangeSenders;
					else if( typeof( CollectionChangeEventArgs ).IsAssignableFrom( changeEventArgsType ) )
						senders = observer.ObservedCollectionChangeSenders;
					else
						TraceHelper.TraceInfo( "Custom ChangeEventArgs not handled: '{0}'.", changeEventArgsType.AssemblyQualifiedName );

					// Test against the senders array

					if( senders != null )
					{
						foreach( object sender in senders )
						{
							if( object.ReferenceEquals( changedInstance, sender ) )
							{
								nodesList.Add( startNode );
								break;
							}
						}
					}
				}
			}

			// Try to match changedInstance against all this node's children

			foreach( TreeNode node in startNode.Nodes )
			{
				FindAllTreeNodesForChangedInstanceCore( changedInstance, changeEventArgsType, nodesList, node );
			}
		}

		private void HandleRootInstanceChanging( object sender, ChangeEventArgs e )
		{
		}

		private void BeginTreeUpdate()
		{
			_tree.BeginUpdate();
		}

		private void EndTreeUpdate()
		{
			_tree.EndUpdate();
		}

		private void NotePopulateSubnodesPerformed( TreeNode node )
		{
		}

		/// <summary>
		/// Only events from the root's IChangeEventSource arrive here. In automatic mode each entry
		/// is processed right after it is queued.
		/// </summary>
		private void HandleRootInstanceChanged( object sender, ChangeEventArgs e )
		{
			// Save the change entry for later processing.  This is so that if many change events are 
			// reported, we can wait until the very end of that change streak (e.g. people are typing 
			// first name, then last name, tabbing between quickly) before affecting the UI

			_pendingChangeEntries.Add( new ChangeEntry( sender, e ) );

			// Handle the change automatically (as long as we're not waiting for the programmer to manually call us)

			if( !_manuallyFlushedUpdates )
				HandlePendingChanges();
		}

		private void HandlePendingChanges()
		{
			if( _pendingChangeEntries.Count == 0 )
				return;

			// The selection and its neighbours are captured before any node is rebuilt, so a
			// fallback exists if the selected node disappears.
			TreeNode selectedNode = _tree.SelectedNode;
			TreeNode selectedPrevNode = (selectedNode != null) ? selectedNode.PrevNode : null;
			TreeNode selectedNextNode = (selectedNode != null) ? selectedNode.NextNode : null;
			TreeNode selectedParentNode = (selectedNode != null) ? selectedNode.Parent : null;
			object selectedInstance = SelectedInstance;
			object firstAddedInstance = null;

			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				BeginTreeUpdate();

				// If lots of collection change events, skip straight to rebuilding the tree

				int collectionChangeCount = 0;
				// Three or more collection changes trigger a full rebuild instead. For example,
				// with entries property, collection, collection, collection, the count reaches 3
				// at the fourth entry and the method returns; the finally block still empties the
				// queue and restores the selection.
				foreach( ChangeEntry e in _pendingChangeEntries )
				{
					CollectionChangeEventArgs collChangeEvents = e.Args as CollectionChangeEventArgs;
					if( collChangeEvents != null )
						++collectionChangeCount;

					if( collectionChangeCount > 2 )
					{
						ClearTree();
						PopulateTree();
						return;
					}
				}

				// Entries are applied in arrival order, and the first non-null added instance is
				// kept for selection.
				foreach( ChangeEntry e in _pendingChangeEntries )
				{
					object addedInstance = null;
					HandlePendingChangeEntry( e, out addedInstance );
					if( firstAddedInstance == null )
						firstAddedInstance = addedInstance;
				}
			}
			finally
			{
				_pendingChangeEntries.Clear();

				SafeRestoreSelection( selectedNode, selectedPrevNode, selectedNextNode, selectedParentNode, selectedInstance, firstAddedInstance );
				EndTreeUpdate();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		private void HandlePendingChangeEntry( ChangeEntry entry, out object firstAddedInstance )
		{
			firstAddedInstance = null;

			// Find the tree nodes that match the node that was changed

			IList notifyNodes = FindAllTreeNodesForChangedInstance( entry.Sender, entry.Args.GetType() );

			// Process the change

			if( entry.Args is PropertyChangeEventArgs )
			{
				// Update all replaced nodes' appearance

				foreach( TreeNode node in notifyNodes )
				{
					// A property change only redraws the matching nodes; the structure below them
					// is untouched.
					InstanceEntry entryToNotify = (InstanceEntry)node.Tag;
					entryToNotify.Refresh();
				}
			}
			else if( entry.Args is CollectionChangeEventArgs )
			{
				CollectionChangeEventArgs collectionArgs = (CollectionChangeEventArgs)entry.Args;

				// Traverse all tree nodes that were matched for the replaced object.  For each node, tell it to decide
				// whether to replace or remove its subnodes.

				foreach( TreeNode node in notifyNodes )
				{
					// Nodes are matched in preorder, so an ancestor is rebuilt before its
					// descendants; a descendant detached by that rebuild has no TreeView and is
					// skipped.
					if( node.TreeView != null )
					{
						// A CollectionChanged change reports its Item as the added instance, so
						// the selection moves to it.
						if( collectionArgs.ChangeType == CollectionChangeType.CollectionChanged )
						{
							PopulateSubnodes( node );
							firstAddedInstance = collectionArgs.Item;
						}
						else
						{
							PopulateSubnodes( node );
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries, in order: the added instance, the previous selection, the old next sibling, the
		/// old previous sibling, the old parent, and finally no selection. Errors are traced, and
		/// SelectionChanged is raised on every path, including early returns.
		/// </summary>
		private void SafeRestoreSelection( TreeNode selectedNode, TreeNode selectedPrevNode, TreeNode selectedNextNode, TreeNode selectedParentNode, object selectedInstance, object firstAddedInstance )
		{
			try
			{
				// If the selected node was newly added to the end, select it.

				if( firstAddedInstance != null )
				{
					this.SelectedInstance = firstAddedInstance;
					return;
				}

				// If the selected node is still around, select it.

				if( selectedInstance != null )
				{
					this.SelectedInstance = selectedInstance;
					// The setter clears the selection when the instance is not found, so reading
					// it back shows whether the object is still in the tree.
					if( this.SelectedInstance != null )
						return;
				}

				// If the selected node was disposed, select node most likely younger than it: the one following it, 
				// or the one before it, or its parent or null.

				if( SafeSelectTreeNodeInstance( selectedNextNode ) ) return;
				if( SafeSelectTreeNodeInstance( selectedPrevNode ) ) return;
				if( SafeSelectTreeNodeInstance( selectedParentNode ) ) return;
				this.SelectedInstance = null;
			}
			catch( Exception ex )
			{
				TraceHelper.TraceError( ex.ToString() );
			}
			finally
			{
				OnSelectionChanged();
			}
		}

		private bool SafeSelectTreeNodeInstance( TreeNode node )
		{
			if( node == null )
				return false;
			// Uses the old node's instance to find its counterpart in the current tree; returns
			// false for a null node or an instance that is no longer shown.
			this.SelectedInstance = ((InstanceEntry)node.Tag).Instance;
			return ( this.SelectedInstance != null );
		}

		private void _tree_DelayedAfterSelect( object sender, TreeViewEventArgs e )
		{
			TraceHelper.TraceVerbose( GetSelectedNodeText() );
			OnSelectionChanged();
		}

		private void _tree_AfterSelect( object sender, TreeViewEventArgs e )
		{
			TraceHelper.TraceVerbose( GetSelectedNodeText() ); // May print (NULL)
			_afterSelectDispatcher.RegisterAuthenticEvent( sender, e );
		}

		private void _tree_DoubleClick( object sender, EventArgs e )
		{
			OnDoubleClick( e );
		}

		/// <summary>
		/// On a node with children, Enter toggles it and Shift+Enter expands the whole collapsed
		/// branch, and the key is marked handled. Otherwise the EnterPressed event is raised with
		/// this view as the sender.
		/// </summary>
		private void _tree_EnterPressed( object sender, KeyEventArgs e )
		{
			e.Handled = false;
			if( _tree.SelectedNode != null && _tree.SelectedNode.Nodes.Count > 0 )
			{
				if( ( e.Modifiers & Keys.Shift ) == 0 || _tree.SelectedNode.IsExpanded )
					_tree.SelectedNode.Toggle();
				else
					_tree.SelectedNode.ExpandAll();
				e.Handled = true;
				return;
			}

			// caller-hosted
			if( _enterPressed != null )
				_enterPressed( this, e );
		}

		private void _tree_EscapePressed( object sender, KeyEventArgs e )
		{
			// caller-hosted
			if( _escapePressed != null )
				_escapePressed( this, e );
		}

		/// <summary>
		/// Subscriber exceptions are traced and swallowed, so a faulty handler cannot abort a tree
		/// update in progress.
		/// </summary>
		private void OnSelectionChanged()
		{
			if( _selectionChanged != null )
			{
				try
				{
					_selectionChanged( this, EventArgs.Empty );
				}
				catch( Exception ex ) // catch program defects
				{
					TraceHelper.TraceError( ex.ToString() );
				}
			}
		}

		public string GetSelectedNodeText()
		{
			if( _tree.SelectedNode == null )
				return "(NULL)";
			return _tree.SelectedNode.Text;
		}

		/// <summary>
		/// Holds the sender and arguments exactly as they were received, for later matching against
		/// nodes.
		/// </summary>
		private class ChangeEntry
		{
			public readonly ChangeEventArgs Args;
			public readonly object Sender;

			public ChangeEntry( object sender, ChangeEventArgs e )
			{
				Sender = sender;
				Args = e;
			}
		}
	}
}
