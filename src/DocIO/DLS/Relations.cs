using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A relationships part (a .rels file) of a package folder.</summary>
    internal class Relations : Part
    {
        internal Relations(string name, Stream dataStream) : base(name, dataStream) { }

        internal override Part Clone()
        {
            return new Relations(Name, UtilityMethods.CloneStream(DataStream));
        }
    }
}
