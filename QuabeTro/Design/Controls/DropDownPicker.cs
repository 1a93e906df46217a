/*
 * Wraps a KeyboardDrivenListBox that fills the control and re-raises its click, Enter and Escape
 * notifications as this control's own ItemClicked, EnterPressed and EscapePressed events, with
 * this control as sender. Items and SelectedItem pass straight through to the inner list, so a
 * host can fill the list, preselect a value and react to those events.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeTro.Design.Controls {
    /// <summary>„A ListBox-derived control emulating the behavior of dropdown menus (lightweight version of <see cref="ComboBox"/>) ‚
    ///		‚It offers keyboard support î a typical client is a <see cref="PropertyGrid"/> that hosts this control in its dropdown area by registering special editors„.</summary>
    public sealed class DropDownPicker : ContainerControl {
        public DropDownPicker() {
            _list = new KeyboardDrivenListBox();
            _list.Dock = DockStyle.Fill;
            _list.IntegralHeight = false;
            _list.BorderStyle = BorderStyle.None;
            _list.Click += new EventHandler(_list_Click);
            _list.EnterPressed += new KeyEventHandler(_list_EnterPressed);
            _list.EscapePressed += new KeyEventHandler(_list_EscapePressed);
            this.Controls.Add(_list);
            // Making the list the active control hands it keyboard focus when the picker is
            // focused, so Enter and Escape reach its handlers.
            this.ActiveControl = _list;
            this.Size = new Size(100, 100);
        }

        #region Events

        public event EventHandler ItemClicked;
        public event KeyEventHandler EnterPressed;
        public event KeyEventHandler EscapePressed;
        #endregion

        #region Public Properties

        public ICollection Items {
            get {
                return _list.Items;
            }
            // Setting Items replaces the contents: the list is cleared first, a null collection
            // leaves it empty, and null entries are skipped, so {a, null, b} yields two items.
            set {
                _list.Items.Clear();
                if(value == null){
                    return;
                }
                foreach(object item in value){
                    if(item != null){
                        _list.Items.Add(item);
                    }
                }
            }
        }

        public object SelectedItem {
            get {
                return _list.SelectedItem;
            }
            set {
                _list.SelectedItem = value;
            }
        }
        #endregion

        private void _list_Click(object sender, EventArgs e) {
            // An event with no subscribers is null, so each forwarder checks it before raising and
            // passes the inner list's event args on unchanged.
            if(this.ItemClicked != null){
                this.ItemClicked(this, e);
            }
        }

        private void _list_EnterPressed(object sender, KeyEventArgs e) {
            if(this.EnterPressed != null){
                this.EnterPressed(this, e);
            }
        }

        private void _list_EscapePressed(object sender, KeyEventArgs e) {
            if(this.EscapePressed != null){
                this.EscapePressed(this, e);
            }
        }

        private KeyboardDrivenListBox _list;
    }
}
