/*
 * Lets the user browse the assemblies loaded into the current application domain. A tree view is
 * docked on the left and a property grid on the right. Refresh roots the tree at an adapter that
 * wraps the current AppDomain. That adapter lists the loaded assemblies, sorted by full name, each
 * wrapped in its own adapter. When the selection changes, the wrapped object is shown in the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

using QuabeTro.ComponentModel;
using QuabeTro.Windows.Forms;

using QuabeTro.Constable.Design;

using QuabeTro.Design.Controls;


namespace QuabeTro.Constable.Design.Controls
{
	/// <summary>
	/// An instance explorer-like control that allows for the user to browse assemblies loaded into the application domain.
	/// </summary>
	internal class LoadedAssembliesControl : UserControl
	{
		private InstanceView _assembliesView;
		private Splitter _splitter;
		private PropertyGrid _props;
        private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
		private System.ComponentModel.IContainer components;

		public LoadedAssembliesControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this._assembliesView = new QuabeTro.Design.Controls.InstanceView();
            this._splitter = new System.Windows.Forms.Splitter();
            this._props = new System.Windows.Forms.PropertyGrid();
            this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
            this.SuspendLayout();
            // 
            // _assembliesView
            // 
            this._assembliesView.Dock = System.Windows.Forms.DockStyle.Left;
            this._assembliesView.Location = new System.Drawing.Point(0, 0);
            this._assembliesView.ManuallyFlushedUpdates = true;
            this._assembliesView.Name = "_assembliesView";
            this._layout.SetRestoreLayout(this._assembliesView, true);
            this._assembliesView.RootInstance = null;
            this._assembliesView.SelectedEntry = null;
            this._assembliesView.SelectedInstance = null;
            this._assembliesView.Size = new System.Drawing.Size(152, 320);
            this._assembliesView.TabIndex = 8;
            this._assembliesView.SelectionChanged += new System.EventHandler(this._assembliesView_SelectionChanged);
            // 
            // _splitter
            // 
            this._splitter.Location = new System.Drawing.Point(152, 0);
            this._splitter.Name = "_splitter";
            this._splitter.Size = new System.Drawing.Size(4, 320);
            this._splitter.TabIndex = 9;
            this._splitter.TabStop = false;
            // 
            // _props
            // 
            this._props.CommandsVisibleIfAvailable = true;
            this._props.Dock = System.Windows.Forms.DockStyle.Right;
            this._props.HelpVisible = false;
            this._props.LargeButtons = false;
            this._props.LineColor = System.Drawing.SystemColors.ScrollBar;
            this._props.Location = new System.Drawing.Point(156, 0);
            this._props.Name = "_props";
            this._props.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this._props.Size = new System.Drawing.Size(228, 320);
            this._props.TabIndex = 10;
            this._props.Text = "PropertyGrid";
            this._props.ToolbarVisible = false;
            this._props.ViewBackColor = System.Drawing.SystemColors.Window;
            this._props.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // LoadedAssembliesControl
            // 
            this.Controls.Add(this._props);
            this.Controls.Add(this._splitter);
            this.Controls.Add(this._assembliesView);
            this.Name = "LoadedAssembliesControl";
            this.Size = new System.Drawing.Size(384, 320);
            ((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
            this.ResumeLayout(false);

        }

		#endregion

		public override void Refresh()
		{
			_props.SelectedObject = null;
			// Each refresh builds a new root adapter. The assembly list itself is read only when
			// the view enumerates that root.
			_assembliesView.RootInstance = new AppDomainAdapter(AppDomain.CurrentDomain);
		
			base.Refresh();
		}

		private void _assembliesView_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				object selInstance = _assembliesView.SelectedInstance;
				// The adapter is unwrapped so the grid shows the AppDomain or AssemblyName, not
				// the wrapper. Other selections, including null, go to the grid unchanged.
				if (selInstance is IAdapter)
					selInstance = ((IAdapter)selInstance).Adaptee;
				_props.SelectedObject = selInstance;
			}
			catch (Exception ex)
			{
				// Any failure while the grid loads the selected object is reported to the user
				// rather than propagated to the event source.
				QuabeTro.Constable.Design.DesignHelper.ShowError(ex);
			}
		}

		[TypeInfo(typeof(Constable.Design.TypeInfos.AppDomainTypeInfo))]
		private class AppDomainAdapter : IEnumerable, LoadedAssembliesControl.IAdapter
		{
			private AppDomain _domain;

			public AppDomainAdapter(AppDomain domain)
			{
				this._domain = domain;
			}

			public override string ToString()
			{
				return _domain.FriendlyName;
			}

            public object Adaptee
            {
                get { return _domain; }
            }

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				// The raw Assembly objects are sorted before they are wrapped, because
				// AssemblyComparer handles only Assembly instances.
				ArrayList sortedAssemblies = new ArrayList(_domain.GetAssemblies());
				sortedAssemblies.Sort(new AssemblyComparer());

				ArrayList asmAdapters = new ArrayList();

				foreach (Assembly assm in sortedAssemblies)
					asmAdapters.Add(new AssemblyAdapter(assm));

				return asmAdapters.GetEnumerator();
			}

			#endregion
		}

		[TypeInfo(typeof(Constable.Design.TypeInfos.AssemblyTypeInfo))]
		private class AssemblyAdapter : IAdapter
		{
			private Assembly _assm;

			public AssemblyAdapter(Assembly assm)
			{
				this._assm = assm;
			}

			public override string ToString()
			{
				return _assm.GetName().Name;
			}

            public object Adaptee
            {
                // The grid receives the AssemblyName returned by GetName, not the Assembly itself.
                get { return _assm.GetName(); }
            }
        }

		private class AssemblyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Assembly xAssm = x as Assembly;
				Assembly yAssm = y as Assembly;

				// A pair that is not two Assembly objects is treated as equal.
				if (xAssm == null || yAssm == null)
					return 0;

				// Sorting ignores case under the invariant culture, so for example "mscorlib, ..."
				// comes before "System, ...".
				return String.Compare(xAssm.FullName, yAssm.FullName, true, CultureInfo.InvariantCulture);
			}
		}

        private interface IAdapter
        {
            object Adaptee { get; }
        }
	}
}
