/*
 * Walks a body's paragraphs in document order and records the list number text of each one.
 * Counting state is kept per list definition and lasts across calls, so bodies must be counted in
 * document order. For each list paragraph, the code applies its list instance's start overrides
 * the first time that instance appears. It then advances or starts the counter for the paragraph's
 * level, resets deeper levels that restart after it, and formats the number text from the current
 * counters.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Counts list paragraphs in document order and computes their number text.</summary>
    internal class ListCounter
    {
        /// <summary>
        /// Per-definition state for nine levels: the current number, whether the level has started,
        /// and a start value that waits to be applied the next time the level starts.
        /// </summary>
        private class State
        {
            internal readonly int[] Numbers = new int[9];
            internal readonly bool[] Started = new bool[9];
            internal readonly int?[] PendingStart = new int?[9];
        }

        private readonly Dictionary<ListStyle, State> m_states = new Dictionary<ListStyle, State>();
        private readonly HashSet<ListOverrideStyle> m_usedOverrides = new HashSet<ListOverrideStyle>();

        /// <summary>Counts the list paragraphs of a body (its tables and content controls included).</summary>
        internal void Count(WTextBody body, Dictionary<WParagraph, string> result)
        {
            foreach (WParagraph p in body.GetAllParagraphs()) result[p] = CountParagraph(p);
        }

        private string CountParagraph(WParagraph p)
        {
            WListFormat format = p.GetListFormatValue();
            WListLevel level = p.GetListLevel(format);
            // A paragraph with no list level gets an empty string.
            if (level == null) return string.Empty;
            ListStyle list = format.CurrentListStyle;
            if (!m_states.TryGetValue(list, out State st)) m_states[list] = st = new State();
            ListOverrideStyle lfo = format.CurrentListOverride;
            // HashSet.Add returns true only on first insertion, so an instance's start overrides
            // apply once, where the instance is first used. Level keys outside 0 to 8 are ignored.
            if (lfo != null && m_usedOverrides.Add(lfo))
                foreach (KeyValuePair<int, int> kv in lfo.StartAtOverrides)
                    if (kv.Key >= 0 && kv.Key < 9)
                    {
                        st.Started[kv.Key] = false;
                        st.PendingStart[kv.Key] = kv.Value;
                    }
            WListLevel[] levels = new WListLevel[9];
            for (int i = 0; i < 9; i++) levels[i] = format.GetListLevel(i);
            int n = level.LevelNumber;
            // For example, a level with StartAt 1 gives its first paragraph 1 and the next one 2.
            if (st.Started[n]) st.Numbers[n]++;
            else
            {
                st.Numbers[n] = StartOf(st, levels, n);
                st.Started[n] = true;
                st.PendingStart[n] = null;
            }
            // Deeper levels for which IsRestartedBy(n) holds are marked not started, so their next
            // paragraph begins again at its start value.
            for (int l = n + 1; l < 9; l++)
                if (levels[l].IsRestartedBy(n)) st.Started[l] = false;
            // The text is built from a copy of the counters, so filling in higher levels that have
            // not started leaves the stored counters unchanged. For example, a level-2 paragraph
            // whose levels 0 and 1 have not started shows their start values.
            int[] numbers = (int[])st.Numbers.Clone();
            for (int l = 0; l < n; l++)
                if (!st.Started[l]) numbers[l] = StartOf(st, levels, l);
            return level.GetListText(levels, numbers);
        }

        /// <summary>
        /// A pending override start takes precedence over the level's own StartAt.
        /// </summary>
        private static int StartOf(State st, WListLevel[] levels, int level) => st.PendingStart[level] ?? levels[level].StartAt;
    }
}
