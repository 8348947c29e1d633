/*
 * Names the structure element types content can be tagged as: paragraphs, generic and six numbered
 * headings, figures, forms and table parts.
 */
namespace Syncfusion.Pdf
{
    /// <summary>Structure element types.</summary>
    public enum PdfTagType
    {
        Paragraph,
        Heading,
        HeadingLevel1,
        HeadingLevel2,
        HeadingLevel3,
        HeadingLevel4,
        HeadingLevel5,
        HeadingLevel6,
        Figure,
        Form,
        Table,
        TableRow,
        TableHeader,
        TableDataCell
    }
}
