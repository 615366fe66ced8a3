using System;

namespace QuaneniaSoftware.Internal {
    /// <summary>
    /// Represents an outlining node definition for XML markup.
    /// </summary>
    internal class XmlOutliningNodeDefinition : QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.Implementation.OutliningNodeDefinition {
        /// <summary>
        /// Returns the content to display within a collapsed outlining node.
        /// </summary>
        /// <param name="node">An <see cref="IOutliningNode"/> for which to return content.</param>
        /// <returns>An <see cref="Object"/>.</returns>
        public override object GetCollapsedContent(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.IOutliningNode node) {
            if (node != null) {
                QuaneniaSoftware.Text.TextSnapshotRange snapshotRange = node.SnapshotRange;

                // Don't grab the content if it's longer than a single line
                int lineEndOffset = snapshotRange.StartLine.EndOffset;

                string text = snapshotRange.Snapshot.GetSubstring(new QuaneniaSoftware.Text.TextRange(snapshotRange.StartOffset, Math.Min(snapshotRange.EndOffset, lineEndOffset)));
                // When a ">" exists, the text is cut just before it, so a start tag's attributes
                // are shown but not its closing bracket.
                int tagEndIndex = text.IndexOf('>');
                if (tagEndIndex == -1) {
                    return (text + StringLookup.SrK(820));
                } else {
                    return (text.Substring(0, tagEndIndex) + StringLookup.SrK(820));
                }
            }
            return base.GetCollapsedContent(node);
        }
    }
}
