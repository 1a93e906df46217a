using System;
using System.Collections;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QuabeTro.Design.Controls {
    /// <summary>
    ///		„Enhanced version of LinkLabel, capable of detecting html anchors tags within text and generating the enclosed hypertext using the url in the tag„.
    /// </summary>
    /// <example>
    /// 	<para>„For example, this:„</para>
    /// 	<code>
    /// 		„This is an extremely 
    /// 		&lt;a href="http://some.host.example"&gt;powerful&lt;/a&gt; 
    /// 		little control.„
    /// 	</code>
    /// 	<para>„Renders:„</para>
    /// 	<para>„<linklabel text="true">This is an extremely <a href="http://some.host.example">powerful</a> little control.</linklabel>„</para>
    /// </example>
    public sealed class AutoLinkLabel : LinkLabel {
        /// <summary>„Auto-detects HTML anchors within the specified text, formats the text and modifies the links accordingly„.</summary>
        /// <value>„The HTML-encoded text to be rendered as hypertext„.</value>
        public override string Text {
            get {
                return base.Text;
            }
            set {
                // The raw text is kept separately because the getter returns only the text as
                // displayed, with the anchor markup removed.
                _encodedText = value;
                ParseText(value);
            }
        }

        private void ParseText(string text) {
            base.Links.Clear();
            if (text == null) {
                base.Text = "";
                return;
            }

            // A literal backslash-n pair in the text is turned into a real line break before
            // anchors are matched.
            text = text.Replace("\\n", Environment.NewLine);
            const string anchorPattern =
                "<a\\s{1,}(?<href>href)\\s*=\\s*\"(?<url>[^\"]*)\">(?<text>[^<]*)</a>";
            RegexOptions options = RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture;
            MatchCollection matches = Regex.Matches(text, anchorPattern, options);
            if (matches.Count == 0) {
                base.Text = text;
                return;
            }

            ArrayList linkCaptionsAndUrls = new ArrayList();
            StringBuilder combined = new StringBuilder();
            int index = 0;

            foreach (Match match in matches) {
                string url = match.Groups["url"].ToString();
                string caption = match.Groups["text"].ToString();
                // The text between the previous anchor and this one is copied unchanged.
                string plainText = text.Substring(index, match.Index - index);

                combined.Append(plainText);
                linkCaptionsAndUrls.Add(
                    new LinkCaptionPosAndUrl(combined.Length, caption.Length, url));
                combined.Append(caption);

                index = match.Index + match.Length;
            }
            if (index < text.Length)
                combined.Append(text.Substring(index));

            try {
                // The text must be set before the links are added, because link ranges have to fit
                // inside the current text.
                SuspendLayout();
                base.Text = combined.ToString();
                foreach (LinkCaptionPosAndUrl link in linkCaptionsAndUrls) {
                    base.Links.Add(link.Start, link.Length, link.Url);
                }
            }
            finally {
                ResumeLayout();
            }
        }

        private string _encodedText = "";

        private class LinkCaptionPosAndUrl {
            public readonly int Start;
            public readonly int Length;
            public readonly string Url;

            public LinkCaptionPosAndUrl(int start, int length, string url) {
                this.Start = start;
                this.Length = length;
                this.Url = url;
            }
        }
    }
}
