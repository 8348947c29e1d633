/*
 * Gives read access to a paragraph's items, child entities, paragraph format, list format and
 * style name.
 */
namespace Syncfusion.DocIO.DLS
{
    internal interface IWParagraph : IEntity
    {
        ParagraphItemCollection Items { get; }
        EntityCollection ChildEntities { get; }
        WParagraphFormat ParagraphFormat { get; }
        WListFormat ListFormat { get; }
        string StyleName { get; }
    }
}
