/*
 * Wraps a System.Drawing Matrix and appends each scale or multiplication after the transform
 * already held, so operations take effect in the order they are called.
 */
using System.Drawing.Drawing2D;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A 2D affine transformation built by appending operations.</summary>
    public class PdfTransformationMatrix
    {
        public Matrix Matrix { get; set; } = new Matrix();

        public void Scale(float sx, float sy)
        {
            Matrix.Scale(sx, sy, MatrixOrder.Append);
        }

        public void Multiply(PdfTransformationMatrix matrix)
        {
            Matrix.Multiply(matrix.Matrix, MatrixOrder.Append);
        }
    }
}
