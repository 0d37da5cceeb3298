// Replacement for the host's UIFrameworkServices.TypeMatcher: case-insensitive keyword matching.
// A keyword is split on white space; a text matches when it holds every word of the keyword.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UIFrameworkServices
{
    /// <summary>A matched part of a text; End is the index of its last character.</summary>
    public class MatchRange
    {
        public int Start { get; set; }
        public int Length { get; set; }
        public int End { get { return Start + Length - 1; } }
    }

    public static class TypeMatcher
    {
        private static string[] Words(string keyword)
        {
            return (keyword ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>True when one of the candidates holds every word of the keyword.</summary>
        public static bool Match(List<string> candidates, string keyword)
        {
            var words = Words(keyword);
            return candidates.Any(c => words.All(w => c.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>Every place of the text that a word of the keyword covers, in order, merged where they touch.</summary>
        public static List<MatchRange> ComputeHighlightItems(string text, string keyword)
        {
            var ranges = new List<MatchRange>();
            if (string.IsNullOrEmpty(text))
                return ranges;
            var covered = new bool[text.Length];
            foreach (var w in Words(keyword))
            {
                for (int i = text.IndexOf(w, StringComparison.OrdinalIgnoreCase); i >= 0;
                     i = text.IndexOf(w, i + 1, StringComparison.OrdinalIgnoreCase))
                {
                    for (int k = i; k < i + w.Length; k++)
                        covered[k] = true;
                }
            }
            for (int i = 0; i < text.Length; i++)
            {
                if (!covered[i])
                    continue;
                int start = i;
                while (i < text.Length && covered[i])
                    i++;
                ranges.Add(new MatchRange { Start = start, Length = i - start });
            }
            return ranges;
        }
    }
}
