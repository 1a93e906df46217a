/*
 * Shows an exception and its chain of inner exceptions in a dialog. Setting Exception wraps the
 * exception in an adapter that becomes the root of the instance view. Each adapter lists only its
 * direct inner exception as a child, so the chain nests one level per node. Selecting a node loads
 * that exception's ToString text into the Text tab and the exception object into the property
 * grid. Copy always takes the root exception's text.
 */
namespace QuabeTro.Constable.Design.Forms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using QuabeTro.Design;
    using QuabeTro.ComponentModel;
    using QuabeTro.Design.Controls;
    using QuabeTro.Constable.Design.TypeInfos;


    public sealed class ExceptionDetailsForm : Form {
        private System.Windows.Forms.TextBox _text;
        private System.Windows.Forms.Button _close;
        private QuabeTro.Design.Controls.InstanceView _exTree;
        private System.Windows.Forms.TabControl _tabs;
        private System.Windows.Forms.TabPage _textPage;
        private System.Windows.Forms.TabPage _propsPage;
        private System.Windows.Forms.PropertyGrid _props;
        private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
        private System.Windows.Forms.Button _copy;
        private System.ComponentModel.IContainer components;

        private Exception _ex;

        /// <summary>
        /// Starts with no exception, so the tree stays empty until Exception is assigned.
        /// </summary>
        public ExceptionDetailsForm() : this(null) { }

        public ExceptionDetailsForm(Exception ex) {
            InitializeComponent();
            Exception = ex;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components!=null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExceptionDetailsForm));
		this._text = new System.Windows.Forms.TextBox();
		this._close = new System.Windows.Forms.Button();
		this._exTree = new QuabeTro.Design.Controls.InstanceView();
		this._tabs = new System.Windows.Forms.TabControl();
		this._textPage = new System.Windows.Forms.TabPage();
		this._propsPage = new System.Windows.Forms.TabPage();
		this._props = new System.Windows.Forms.PropertyGrid();
		this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
		this._copy = new System.Windows.Forms.Button();
		this._tabs.SuspendLayout();
		this._textPage.SuspendLayout();
		this._propsPage.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
		this.SuspendLayout();
		// 
		// _text
		// 
		this._text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._text.Dock = System.Windows.Forms.DockStyle.Fill;
		this._text.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
		this._text.Location = new System.Drawing.Point(0, 0);
		this._text.Multiline = true;
		this._text.Name = "_text";
		this._text.ReadOnly = true;
		this._text.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		this._text.Size = new System.Drawing.Size(616, 278);
		this._text.TabIndex = 0;
		this._text.Text = "";
		this._text.KeyDown += new System.Windows.Forms.KeyEventHandler(this._text_KeyDown);
		// 
		// _close
		// 
		this._close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._close.DialogResult = System.Windows.Forms.DialogResult.OK;
		this._close.Location = new System.Drawing.Point(558, 376);
		this._close.Name = "_close";
		this._close.Size = new System.Drawing.Size(72, 23);
		this._close.TabIndex = 3;
		this._close.Text = "Close";
		// 
		// _exTree
		// 
		this._exTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._exTree.Location = new System.Drawing.Point(8, 8);
		this._exTree.ManuallyFlushedUpdates = true;
		this._exTree.Name = "_exTree";
		this._exTree.RootInstance = null;
		this._exTree.SelectedEntry = null;
		this._exTree.SelectedInstance = null;
		this._exTree.Size = new System.Drawing.Size(624, 48);
		this._exTree.TabIndex = 0;
		this._exTree.SelectionChanged += new System.EventHandler(this._exTree_SelectionChanged);
		// 
		// _tabs
		// 
		this._tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._tabs.Controls.AddRange(new System.Windows.Forms.Control[] {
																			this._textPage,
																			this._propsPage});
		this._tabs.HotTrack = true;
		this._tabs.Location = new System.Drawing.Point(8, 64);
		this._tabs.Name = "_tabs";
		this._tabs.SelectedIndex = 0;
		this._tabs.Size = new System.Drawing.Size(624, 304);
		this._tabs.TabIndex = 1;
		// 
		// _textPage
		// 
		this._textPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this._text});
		this._textPage.Location = new System.Drawing.Point(4, 22);
		this._textPage.Name = "_textPage";
		this._textPage.Size = new System.Drawing.Size(616, 278);
		this._textPage.TabIndex = 0;
		this._textPage.Text = "Text";
		// 
		// _propsPage
		// 
		this._propsPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this._props});
		this._propsPage.Location = new System.Drawing.Point(4, 22);
		this._propsPage.Name = "_propsPage";
		this._propsPage.Size = new System.Drawing.Size(616, 278);
		this._propsPage.TabIndex = 1;
		this._propsPage.Text = "Properties";
		// 
		// _props
		// 
		this._props.CommandsVisibleIfAvailable = true;
		this._props.Dock = System.Windows.Forms.DockStyle.Fill;
		this._props.HelpVisible = false;
		this._props.LargeButtons = false;
		this._props.LineColor = System.Drawing.SystemColors.ScrollBar;
		this._props.Location = new System.Drawing.Point(0, 0);
		this._props.Name = "_props";
		this._props.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
		this._props.Size = new System.Drawing.Size(616, 278);
		this._props.TabIndex = 0;
		this._props.Text = "PropertyGrid";
		this._props.ToolbarVisible = false;
		this._props.ViewBackColor = System.Drawing.SystemColors.Window;
		this._props.ViewForeColor = System.Drawing.SystemColors.WindowText;
		// 
		// _copy
		// 
		this._copy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._copy.Location = new System.Drawing.Point(408, 376);
		this._copy.Name = "_copy";
		this._copy.Size = new System.Drawing.Size(136, 23);
		this._copy.TabIndex = 2;
		this._copy.Text = "&Copy to Clipboard";
		this._copy.Click += new System.EventHandler(this._copy_Click);
		// 
		// ExceptionDetailsForm
		// 
		this.AcceptButton = this._close;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
		this.CancelButton = this._close;
		this.ClientSize = new System.Drawing.Size(640, 413);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this._copy,
																	  this._tabs,
																	  this._exTree,
																	  this._close});
		this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.KeyPreview = true;
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(352, 264);
		this.Name = "ExceptionDetailsForm";
		this._layout.SetRestoreLayout(this, true);
		this.ShowInTaskbar = false;
		this.Text = "Exception Details";
		this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExceptionDetailsForm_KeyDown);
		this._tabs.ResumeLayout(false);
		this._textPage.ResumeLayout(false);
		this._propsPage.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
		this.ResumeLayout(false);

	}
        #endregion

        public Exception Exception {
            get { return _ex; }
            set {
                _ex = value;
                // Null clears the tree but leaves the text and property tabs with whatever they
                // last showed.
                if (_ex == null) {
                    _exTree.RootInstance = null;
                }
                else {
                    _exTree.RootInstance = new ExceptionAdapter(_ex);
                    // Selects the outermost exception so it is the node shown first.
                    _exTree.SelectedInstance = _exTree.RootInstance;
                }
            }
        }

        private void _text_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyData == (Keys.A | Keys.Control)) {
                _text.SelectAll();
            }
        }

        private void _exTree_SelectionChanged(object sender, System.EventArgs e) {
            try {
                Cursor.Current = Cursors.WaitCursor;
                // The cast relies on every node being an ExceptionAdapter, which holds because the
                // root and every child from GetEnumerator are adapters.
                _text.Text = ((ExceptionAdapter) _exTree.SelectedInstance).Exception.ToString();
                // Clears any selection so the newly loaded text is not left highlighted.
                _text.SelectionLength = 0;
                _props.SelectedObject = ((ExceptionAdapter) _exTree.SelectedInstance).Exception;
            }
            finally {
                Cursor.Current = Cursors.Default;
            }
        }

        private void _copy_Click(object sender, System.EventArgs e) {
            try {
                // Copies the root exception rather than the selected node; the true argument keeps
                // the text on the clipboard after the application exits.
                Clipboard.SetDataObject(
                    ((ExceptionAdapter) _exTree.RootInstance).Exception.ToString(),
                    true);
            }
            catch (Exception ex) {
                DesignHelper.ShowError(ex);
            }
        }

        private void ExceptionDetailsForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyData == (Keys.C | Keys.Control)) {
                // KeyPreview lets the form see Ctrl+C first, and Handled stops the focused text
                // box from also copying its own selection.
                e.Handled = true;
                _copy.PerformClick();
            }
        }

        [TypeInfo(typeof(ExceptionTypeInfo))]
        private class ExceptionAdapter : IEnumerable {
            private Exception _ex;

            internal ExceptionAdapter(Exception ex) {
                _ex = ex;
            }

            /// <summary>
            /// Gives the node label in the tree, for example "System.IO.IOException".
            /// </summary>
            public override string ToString() {
                return _ex.GetType().FullName;
            }

            public Exception Exception {
                get { return _ex; }
            }

            /// <summary>
            /// The list holds zero or one child, so the chain ends at the exception whose
            /// InnerException is null.
            /// </summary>
            public IEnumerator GetEnumerator() {
                ArrayList items = new ArrayList();
                if (_ex.InnerException != null) {
                    items.Add(new ExceptionAdapter(_ex.InnerException));
                }
                return items.GetEnumerator();
            }
        }
    }
}
