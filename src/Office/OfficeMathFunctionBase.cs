/*
 * Base of every math function: stores its kind, fixed at construction, plus the control character
 * format and the owning argument.
 */
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Office
{
    internal abstract class OfficeMathFunctionBase : IOfficeMathFunctionBase
    {
        protected OfficeMathFunctionBase(MathFunctionType type)
        {
            Type = type;
        }

        public MathFunctionType Type { get; }
        public WCharacterFormat ControlProperties { get; set; }
        public OfficeMath OwnerMath { get; set; }

        /// <summary>Creates an argument (e, num, sub ...) owned by this function.</summary>
        protected OfficeMath NewMath()
        {
            // Passing this as owner lets an argument reach its function; OwnerMath is set
            // separately by OfficeMath.Add.
            return new OfficeMath(this);
        }
    }
}
