/*
 * Holds the layout state of one paragraph in settable properties: margin and padding spacings,
 * first-line indentation, list label details and a flag for each border side to skip. Margins,
 * Paddings and ListYPositions are created once and exposed through get-only properties, so callers
 * change their contents rather than replace them.
 */
using System.Collections.Generic;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Layouting
{
    internal class ParagraphLayoutInfo : LayoutInfo, ILayoutSpacingsInfo
    {
        public Spacings Margins { get; } = new Spacings();
        public Spacings Paddings { get; } = new Spacings();
        internal float TopMargin { get; set; }
        internal float BottomMargin { get; set; }
        internal float FirstLineIndent { get; set; }
        internal bool IsFirstLine { get; set; } = true;
        internal bool IsSectionEndMark { get; set; }
        /// <summary>
        /// Starts empty rather than null, so the label text can be read without a null check.
        /// </summary>
        internal string ListValue { get; set; } = string.Empty;
        internal ListType CurrentListType { get; set; }
        internal LayoutFont ListFont { get; set; }
        internal WCharacterFormat CharacterFormat { get; set; }
        internal ListNumberAlignment ListAlignment { get; set; }
        internal float ListTab { get; set; }
        internal TabsLayoutInfo.LayoutTab ListTabStop { get; set; }
        internal List<float> ListYPositions { get; } = new List<float>();
        internal bool SkipTopBorder { get; set; }
        internal bool SkipBottomBorder { get; set; }
        internal bool SkipLeftBorder { get; set; }
        internal bool SkipRightBorder { get; set; }
        internal bool SkipHorizonatalBorder { get; set; }
    }
}
