using System.Collections.Generic;

namespace Syncfusion.Office
{
    /// <summary>An equation or an argument of a function (oMath, e, num ...): a sequence of functions.</summary>
    internal class OfficeMath
    {
        internal OfficeMath(object owner)
        {
            Owner = owner;
        }

        /// <summary>The function or math paragraph that holds this argument.</summary>
        internal object Owner { get; }
        internal List<IOfficeMathFunctionBase> Functions { get; } = new List<IOfficeMathFunctionBase>();
        /// <summary>Relative size of the argument (argSz): -2 .. 2, 0 is normal.</summary>
        internal int ArgumentSize { get; set; }

        internal T Add<T>(T function) where T : IOfficeMathFunctionBase
        {
            function.OwnerMath = this;
            Functions.Add(function);
            return function;
        }
    }
}
