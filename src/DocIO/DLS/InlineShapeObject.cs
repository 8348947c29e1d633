using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The shape a picture is drawn in: its fill, border codes and, from the binary format, its drawing records.</summary>
    internal class InlineShapeObject
    {
        internal FillFormat FillFormat { get; private set; } = new FillFormat { Fill = false };
        internal PictureDescriptor PictureDescriptor { get; private set; } = new PictureDescriptor();
        /// <summary>The drawing records of the shape; null when the picture did not come from a binary document.</summary>
        internal ShapeContainer ShapeContainer { get; set; }

        /// <summary>The dash of a border type; lineStyle receives its compound line kind.</summary>
        internal LineDashing GetDashStyle(BorderStyle borderType, ref TextBoxLineStyle lineStyle)
        {
            lineStyle = TextBoxLineStyle.Simple;
            switch (borderType)
            {
                case BorderStyle.Dot: return LineDashing.Dot;
                case BorderStyle.DashSmallGap: return LineDashing.Dash;
                case BorderStyle.DashLargeGap: return LineDashing.LongDashGEL;
                case BorderStyle.DotDash: return LineDashing.DashDot;
                case BorderStyle.DotDotDash: return LineDashing.DashDotDot;
                case BorderStyle.Double: lineStyle = TextBoxLineStyle.Double; break;
                case BorderStyle.Triple: lineStyle = TextBoxLineStyle.Triple; break;
                case BorderStyle.ThinThickSmallGap: case BorderStyle.ThinThickMediumGap: case BorderStyle.ThinThickLargeGap:
                    lineStyle = TextBoxLineStyle.ThinThick; break;
                case BorderStyle.ThickThinMediumGap: case BorderStyle.ThickThinLargeGap:
                    lineStyle = TextBoxLineStyle.ThickThin; break;
            }
            return LineDashing.Solid;
        }

        internal InlineShapeObject Clone()
        {
            InlineShapeObject o = (InlineShapeObject)MemberwiseClone();
            o.FillFormat = FillFormat.Clone();
            o.PictureDescriptor = PictureDescriptor.Clone();
            return o;
        }
    }
}
