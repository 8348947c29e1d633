using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A tab stop; positions in points from the paragraph's left indent origin.</summary>
    internal class Tab
    {
        internal Tab(float position, TabJustification justification, TabLeader leader)
        {
            Position = position;
            Justification = justification;
            TabLeader = leader;
        }

        internal float Position { get; set; }
        internal TabJustification Justification { get; set; }
        internal TabLeader TabLeader { get; set; }
        /// <summary>Position of an inherited tab stop that this one clears (0: none).</summary>
        internal float DeletePosition { get; set; }
    }
}
