using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out part of an EQ field: a switch holding text and line parts.</summary>
    internal class LayoutedEQFields
    {
        internal enum EQSwitchType { None, Array, Bracket, Displace, Fraction, Integral, List, Overstrike, Radical, Superscript, Box }
        private List<LayoutedEQFields> m_children;
        internal RectangleF Bounds { get; set; }
        internal List<LayoutedEQFields> ChildEQFileds => m_children ?? (m_children = new List<LayoutedEQFields>());
        internal EQSwitchType SwitchType { get; set; }
        internal StringAlignment Alignment { get; set; }
    }
}
