using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Page setup of a section; lengths in points.</summary>
    internal class WPageSetup
    {
        internal WPageSetup(WSection section)
        {
            OwnerBase = section;
            Borders = new Borders(this);
        }

        internal WSection OwnerBase { get; private set; }
        internal WordDocument Document => OwnerBase?.Document;
        /// <summary>Page width and height (Letter by default).</summary>
        internal SizeF PageSize { get; set; } = new SizeF(612, 792);
        internal PageOrientation Orientation { get; set; }
        internal MarginsF Margins { get; set; } = new MarginsF(72, 72, 72, 72);
        internal float Gutter { get; set; }
        internal float HeaderDistance { get; set; } = 36;
        internal float FooterDistance { get; set; } = 36;
        /// <summary>Width between the left and right margins (gutter excluded).</summary>
        internal float ClientWidth => PageSize.Width - Margins.Left - Margins.Right - Gutter;
        internal float ClientHeight => PageSize.Height - Margins.Top - Margins.Bottom;
        /// <summary>Vertical alignment of the text between the top and bottom margins.</summary>
        internal PageAlignment VerticalAlignment { get; set; }
        internal bool DifferentFirstPage { get; set; }
        internal bool DifferentOddAndEvenPages { get; set; }
        internal Borders Borders { get; private set; }
        internal PageBorderOffsetFrom PageBorderOffsetFrom { get; set; } = PageBorderOffsetFrom.Text;
        internal PageBordersApplyType PageBordersApplyType { get; set; } = PageBordersApplyType.AllPages;
        /// <summary>Page borders are drawn behind the text when false.</summary>
        internal bool IsFrontPageBorder { get; set; } = true;
        internal bool RestartPageNumbering { get; set; }
        internal int PageStartingNumber { get; set; } = 1;
        internal PageNumberStyle PageNumberStyle { get; set; }
        internal LineNumberingMode LineNumberingMode { get; set; }
        internal int LineNumberingStep { get; set; } = 1;
        internal int LineNumberingStartValue { get; set; } = 1;
        internal float LineNumberingDistanceFromText { get; set; }
        /// <summary>Document grid line pitch in points (0: no grid).</summary>
        internal float LinePitch { get; set; }
        internal GridPitchType PitchType { get; set; }
        internal bool Bidi { get; set; }

        internal WPageSetup Clone(WSection owner)
        {
            WPageSetup p = (WPageSetup)MemberwiseClone();
            p.OwnerBase = owner;
            p.Margins = new MarginsF(Margins.Left, Margins.Top, Margins.Right, Margins.Bottom);
            p.Borders = new Borders(p);
            p.Borders.ImportContainer(Borders);
            return p;
        }
    }
}
