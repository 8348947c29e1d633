/*
 * Keeps the four borders of a picture, each starting as a default BorderCode. Clone copies the
 * descriptor and then replaces each border with its own memberwise copy, so changing a border's
 * style, width or colour on the clone leaves the original's unchanged.
 */
namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>The borders a picture carries around its image.</summary>
    internal class PictureDescriptor
    {
        internal BorderCode BorderLeft { get; private set; } = new BorderCode();
        internal BorderCode BorderTop { get; private set; } = new BorderCode();
        internal BorderCode BorderRight { get; private set; } = new BorderCode();
        internal BorderCode BorderBottom { get; private set; } = new BorderCode();

        internal PictureDescriptor Clone()
        {
            PictureDescriptor p = (PictureDescriptor)MemberwiseClone();
            p.BorderLeft = BorderLeft.MemberwiseCloneCode();
            p.BorderTop = BorderTop.MemberwiseCloneCode();
            p.BorderRight = BorderRight.MemberwiseCloneCode();
            p.BorderBottom = BorderBottom.MemberwiseCloneCode();
            return p;
        }
    }
}
