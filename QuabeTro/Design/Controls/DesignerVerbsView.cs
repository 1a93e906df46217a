/*
 * Shows a designer verb collection as links in a borderless LinkLabel that fills the control, and
 * runs the verb behind a clicked link. Setting DesignerVerbs or calling Refresh reloads the links
 * through LoadVerbs. A click reads the DesignerVerb stored in the link's LinkData and invokes it
 * only when it is enabled.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Windows.Forms;

namespace QuabeTro.Design.Controls {
    /// <summary>„Provides UI functionality for viewing and executing the set of designer actions provided by a parent control or component (designer) ‚
    ///		‚by rendering them as underlined colored hyperlinks„.</summary>
    public sealed partial class DesignerVerbsView : Control {
        public DesignerVerbsView() {

            _linkLabel.Dock = DockStyle.Fill;
            _linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
            _linkLabel.BorderStyle = BorderStyle.None;
            // With AutoSize off and Dock set to Fill, the label covers the whole control instead
            // of sizing itself to its text.
            _linkLabel.AutoSize = false;

            _linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(_linkLabel_LinkClicked);
            this.Controls.Add(_linkLabel);
        }

        public BorderStyle BorderStyle {
            get {
                return _linkLabel.BorderStyle;
            }
            set {
                _linkLabel.BorderStyle = value;
            }
        }

        public DesignerVerbCollection DesignerVerbs {
            get {
                return _verbs;
            }
            set {
                _verbs = value;
                LoadVerbs();
            }
        }

        public override void Refresh() {
            base.Refresh();
            LoadVerbs();
        }

        private void LoadVerbs() {
            // The border is forced to None while LoadVerbsCore runs, and the finally block
            // restores the previous value even if loading throws, so the caller's BorderStyle
            // survives every reload.
            BorderStyle oldBorderStyle = _linkLabel.BorderStyle;
            try {
                _linkLabel.BorderStyle = BorderStyle.None;
                LoadVerbsCore();
            } finally {
                _linkLabel.BorderStyle = oldBorderStyle;
            }
        }

        private void _linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // If LinkData does not hold a DesignerVerb, the failure happens here or at
                // Enabled. That error, like one thrown by Invoke, is traced and shown in a message
                // box instead of being propagated.
                DesignerVerb verb = (DesignerVerb)e.Link.LinkData;
                if(verb.Enabled){
                    verb.Invoke();
                }
            } catch (Exception ex) {
                TraceHelper.TraceError(ex.ToString());
                MessageBox.Show(this, ex.Message, GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private DesignerVerbCollection _verbs;
        private LinkLabel _linkLabel = new LinkLabel();

        private struct LinkCaptionPos {
            public readonly int Start;
            public readonly int Length;

            public LinkCaptionPos(int start, int length) {
                this.Start = start;
                this.Length = length;
            }
        }
    }
}
