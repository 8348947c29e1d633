using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out math function (fraction, radical ...) of an equation.</summary>
    internal interface ILayoutedFuntionWidget
    {
        IOfficeMathFunctionBase Widget { get; }
        RectangleF Bounds { get; set; }
        /// <summary>Moves the function and all its parts.</summary>
        void ShiftXYPosition(float dx, float dy);
    }
}
