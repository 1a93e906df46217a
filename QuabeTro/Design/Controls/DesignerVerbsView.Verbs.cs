/*
 * Builds one LinkLabel text from the visible designer verbs, joined by a separator. Over each
 * verb's caption it adds a link that carries the verb, so a click can find it.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms;

namespace QuabeTro.Design.Controls {
    public sealed partial class DesignerVerbsView {
        private const string VerbSeparator = "   ";

        /// <summary>
        /// Shows each visible verb as a link that carries the verb; a disabled verb gets a disabled link.
        /// </summary>
        private void LoadVerbsCore() {
            // Old links are cleared first because their ranges refer to the previous text.
            _linkLabel.Links.Clear();
            StringBuilder text = new StringBuilder();
            ArrayList positions = new ArrayList();
            ArrayList verbs = new ArrayList();
            if (_verbs != null) {
                foreach (DesignerVerb verb in _verbs) {
                    if (!verb.Visible) {
                        continue;
                    }
                    if (text.Length > 0) {
                        text.Append(VerbSeparator);
                    }
                    // The start is taken after the separator is added, so "Add" and "Remove" give
                    // "Add   Remove" with links (0,3) and (6,6).
                    positions.Add(new LinkCaptionPos(text.Length, verb.Text.Length));
                    verbs.Add(verb);
                    text.Append(verb.Text);
                }
            }
            _linkLabel.Text = text.ToString();
            for (int i = 0; i < verbs.Count; i++) {
                LinkCaptionPos position = (LinkCaptionPos)positions[i];
                LinkLabel.Link link = _linkLabel.Links.Add(position.Start, position.Length, verbs[i]);
                // A disabled verb still gets its link, but the link is disabled.
                link.Enabled = ((DesignerVerb)verbs[i]).Enabled;
            }
        }
    }
}
