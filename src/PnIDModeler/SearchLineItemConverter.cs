/*
 * Turns a view model field into text runs with the current search text highlighted. The converter
 * parameter names the field and decides which view model type the value is cast to.
 * GetHilightedInlines then splits that string around the match ranges computed by TypeMatcher.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using UIFrameworkServices;

namespace PnIDModeler
{
    class SearchLineItemConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = SearchText.getSearchText() ;
            string str = "";
            // An unrecognized parameter leaves the string empty, which gives one empty run.
            if((string)parameter == "PartTag")
            {
                str = ((PnIDModeler.ViewModels.PartInfoViewModel)value).PartTag;
            }
            else if((string) parameter == "Type")
            {
                str = ((PnIDModeler.ViewModels.PartInfoViewModel)value).PartType;
            }
            else if ((string)parameter == "LineTag")
            {
                str = ((PnIDModeler.ViewModels.LineInfoViewModel)value).LineTag;
            }
            else if ((string)parameter == "DrawingName")
            {
                str = ((PnIDModeler.ViewModels.DrawingInfoViewModel)value).DrawingName;
            }
            return GetHilightedInlines(text, str);
        }

        /// <summary>
        /// Walks the match ranges in order: text between ranges becomes plain runs, and each range
        /// becomes a run with the highlight background. After a range, start moves to one past
        /// r.End, so End is taken as the last matched index. For example, Start 2, Length 3, End 4
        /// on abcdefg yields ab, then highlighted cde, then fg.
        /// </summary>
        public static InlineCollection GetHilightedInlines(string keyword, string displayName)
        {
            var matchRanges = TypeMatcher.ComputeHighlightItems(displayName, keyword);

            if (matchRanges != null && matchRanges.Count > 0)
            {
                var span = new Span();
                var brush = new SolidColorBrush() { Color = Color.FromArgb(255, 255, 218, 74) };
                var start = 0;
                foreach (var r in matchRanges)
                {
                    //handle nonmatch without highlight
                    var nonMatch = displayName.Substring(start, r.Start - start);
                    if (!string.IsNullOrEmpty(nonMatch))
                    {
                        span.Inlines.Add(new Run { Text = nonMatch });
                    }

                    //handle match
                    var matchText = displayName.Substring(r.Start, r.Length);
                    if (!string.IsNullOrEmpty(matchText))
                    {
                        span.Inlines.Add(new Run { Text = matchText, Background = brush });
                    }
                    start = r.End + 1;
                }
                //handle last nonmatch
                var lastNonMatchTex = displayName.Substring(start);
                if (!string.IsNullOrEmpty(lastNonMatchTex))
                {
                    span.Inlines.Add(new Run { Text = lastNonMatchTex });
                }

                return span.Inlines;
            }
            else
            {
                // With no matches, or a null range list, the whole name is shown as one plain run.
                var span = new Span();
                var inlines = span.Inlines;
                inlines.Add(new Run { Text = displayName });
                return inlines;
            }

        }

        /// <summary>
        /// Conversion back gives null rather than a value.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
