/*
 * Static helpers that read layout facts off document elements by testing each element's concrete
 * type, falling back to 0 or an empty string for any other type.
 */
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Layouting
{
    internal static class Layouter
    {
        /// <summary>The x of a section's body: its left margin plus the gutter.</summary>
        internal static float GetLeftMargin(WSection section) => section.PageSetup.Margins.Left;

        /// <summary>
        /// Paragraphs and text bodies count child entities, tables count rows and rows count cells.
        /// </summary>
        internal static int GetChildCount(IWidgetContainer container)
        {
            if (container is WParagraph) return (container as WParagraph).ChildEntities.Count;
            if (container is WTextBody) return (container as WTextBody).ChildEntities.Count;
            if (container is WTable) return (container as WTable).Rows.Count;
            if (container is WTableRow) return (container as WTableRow).Cells.Count;
            return 0;
        }

        internal static string GetText(IStringWidget widget) => widget is WTextRange ? (widget as WTextRange).Text : string.Empty;
    }
}
