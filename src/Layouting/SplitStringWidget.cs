/*
 * Stands for part of a split text run as a start index and length into the real widget's text, and
 * shares that widget's layout info.
 */
namespace Syncfusion.Layouting
{
    /// <summary>A part of a text run that was split at a line end.</summary>
    internal class SplitStringWidget : IStringWidget
    {
        internal SplitStringWidget(IStringWidget realWidget, int startIndex, int length)
        {
            RealStringWidget = realWidget; StartIndex = startIndex; Length = length;
        }
        internal IStringWidget RealStringWidget { get; }
        internal int StartIndex { get; }
        internal int Length { get; }
        /// <summary>
        /// Computed on every read; Substring throws when StartIndex plus Length runs past the real
        /// text's length.
        /// </summary>
        internal string SplittedText => Layouter.GetText(RealStringWidget).Substring(StartIndex, Length);
        public ILayoutInfo LayoutInfo => RealStringWidget.LayoutInfo;
        public void InitLayoutInfo() { }
    }
}
