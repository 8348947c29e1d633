/*
 * Holds a list definition whose nine levels are created in the constructor, each given this
 * definition as owner and its index from 0 to 8.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>A list definition (abstract numbering): nine levels.</summary>
    internal class ListStyle
    {
        private readonly WListLevel[] m_levels = new WListLevel[9];

        internal ListStyle(WordDocument doc, string name)
        {
            Document = doc;
            Name = name;
            for (int i = 0; i < 9; i++) m_levels[i] = new WListLevel(this, i);
        }

        internal WordDocument Document { get; }
        internal string Name { get; set; }
        internal WListLevel[] Levels => m_levels;

        /// <summary>
        /// Out-of-range level numbers are clamped instead of throwing: -1 gives level 0 and 12
        /// gives level 8.
        /// </summary>
        internal WListLevel GetLevel(int levelNumber) => m_levels[levelNumber < 0 ? 0 : levelNumber > 8 ? 8 : levelNumber];
    }
}
