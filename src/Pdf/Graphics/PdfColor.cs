/*
 * Wraps a System.Drawing colour, converts implicitly in both directions, and formats the RGB
 * components as numbers for PDF colour operators.
 */
using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>An RGB colour with alpha.</summary>
    public struct PdfColor
    {
        /// <summary>
        /// The wrapped colour; a default struct holds an empty colour, so IsEmpty is true.
        /// </summary>
        private readonly Color m_color;

        public PdfColor(Color color)
        {
            m_color = color;
        }

        public byte A { get { return m_color.A; } }
        public byte R { get { return m_color.R; } }
        public byte G { get { return m_color.G; } }
        public byte B { get { return m_color.B; } }
        public bool IsEmpty { get { return m_color.IsEmpty; } }

        public static implicit operator PdfColor(Color color)
        {
            return new PdfColor(color);
        }

        public static implicit operator Color(PdfColor color)
        {
            return color.m_color;
        }

        /// <summary>The colour's three components for an rg/RG operator or a colour array.</summary>
        internal string ToRgb()
        {
            // Each component is scaled from 0-255 to 0-1 and joined by single spaces, so R 255 and
            // G 128 give 1 and about 0.502.
            return PdfWriter.Num(R / 255.0) + " " + PdfWriter.Num(G / 255.0) + " " + PdfWriter.Num(B / 255.0);
        }
    }
}
