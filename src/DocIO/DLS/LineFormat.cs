using System.Drawing;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Outline of a shape; weight in points.</summary>
    internal class LineFormat : FormatBase
    {
        /// <summary>
        /// Keys run from 0 to 14, one per property. A new property needs a new key and usually a
        /// case in GetDefValue; otherwise it falls to the default branch.
        /// </summary>
        internal const int LineJoinKey = 0, ColorKey = 1, ForeColorKey = 2, DashStyleKey = 3, StyleKey = 4, BeginArrowheadStyleKey = 5,
            EndArrowheadStyleKey = 6, BeginArrowheadLengthKey = 7, BeginArrowheadWidthKey = 8, EndArrowheadLengthKey = 9,
            EndArrowheadWidthKey = 10, WeightKey = 11, LineFormatTypeKey = 12, TransparencyKey = 13, LineKey = 14;

        /// <summary>
        /// The base format receives no document, only the owner.
        /// </summary>
        internal LineFormat(object owner) : base(null, owner) { }

        internal LineJoin LineJoin { get => Get<LineJoin>(LineJoinKey); set => Set(LineJoinKey, value); }
        /// <summary>
        /// Color.Empty means no explicit colour; the text box conversion in GroupShape turns it
        /// into black.
        /// </summary>
        internal Color Color { get => Get<Color>(ColorKey); set => Set(ColorKey, value); }
        internal Color ForeColor { get => Get<Color>(ForeColorKey); set => Set(ForeColorKey, value); }
        internal LineDashing DashStyle { get => Get<LineDashing>(DashStyleKey); set => Set(DashStyleKey, value); }
        internal LineStyle Style { get => Get<LineStyle>(StyleKey); set => Set(StyleKey, value); }
        internal ArrowheadStyle BeginArrowheadStyle { get => Get<ArrowheadStyle>(BeginArrowheadStyleKey); set => Set(BeginArrowheadStyleKey, value); }
        internal ArrowheadStyle EndArrowheadStyle { get => Get<ArrowheadStyle>(EndArrowheadStyleKey); set => Set(EndArrowheadStyleKey, value); }
        internal LineEndLength BeginArrowheadLength { get => Get<LineEndLength>(BeginArrowheadLengthKey); set => Set(BeginArrowheadLengthKey, value); }
        internal LineEndWidth BeginArrowheadWidth { get => Get<LineEndWidth>(BeginArrowheadWidthKey); set => Set(BeginArrowheadWidthKey, value); }
        internal LineEndLength EndArrowheadLength { get => Get<LineEndLength>(EndArrowheadLengthKey); set => Set(EndArrowheadLengthKey, value); }
        internal LineEndWidth EndArrowheadWidth { get => Get<LineEndWidth>(EndArrowheadWidthKey); set => Set(EndArrowheadWidthKey, value); }
        /// <summary>
        /// Weight is in points and defaults to 0.75.
        /// </summary>
        internal float Weight { get => Get<float>(WeightKey); set => Set(WeightKey, value); }
        internal LineFormatType LineFormatType { get => Get<LineFormatType>(LineFormatTypeKey); set => Set(LineFormatTypeKey, value); }
        /// <summary>Transparency in percent.</summary>
        internal float Transparency { get => Get<float>(TransparencyKey); set => Set(TransparencyKey, value); }
        /// <summary>The outline is drawn.</summary>
        internal bool Line { get => Get<bool>(LineKey); set => Set(LineKey, value); }

        /// <summary>
        /// Returns the value that a key holds when nothing has been stored for it.
        /// </summary>
        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                case LineJoinKey: return LineJoin.Round;
                case ColorKey: case ForeColorKey: return Color.Empty;
                case DashStyleKey: return LineDashing.Solid;
                case StyleKey: return LineStyle.Single;
                case BeginArrowheadStyleKey: case EndArrowheadStyleKey: return ArrowheadStyle.ArrowheadNone;
                case BeginArrowheadLengthKey: case EndArrowheadLengthKey: return LineEndLength.MediumLenArrow;
                case BeginArrowheadWidthKey: case EndArrowheadWidthKey: return LineEndWidth.MediumWidthArrow;
                case WeightKey: return 0.75f;
                case LineFormatTypeKey: return LineFormatType.Solid;
                // An outline is drawn unless Line is set false, as GroupShape does for groups.
                case LineKey: return true;
                // TransparencyKey has no case of its own and gets 0f here, which means no
                // transparency.
                default: return 0f;
            }
        }
    }
}
