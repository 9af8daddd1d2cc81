// Stand-in for AqiTechTips.HtmlTextBlock of the ATT.HtmlTextBlock library, which no registry
// serves: a TextBlock that shows simple HTML (text, <b>, <i>, <br>, <a href>) as inlines.
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AqiTechTips
{
    /// <summary>
    /// TextBlock whose content is set as HTML through <see cref="Html"/>. Tags other than b,
    /// strong, i, em, br and a are dropped and their text kept; entities are decoded.
    /// </summary>
    public class HtmlTextBlock : TextBlock
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(nameof(Html), typeof(string), typeof(HtmlTextBlock),
            new PropertyMetadata(null, OnHtmlChanged));

        private static readonly Regex TagPattern = new Regex(@"<\s*(/?)\s*([a-zA-Z]+)([^>]*)>", RegexOptions.Compiled);
        private static readonly Regex Href = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (HtmlTextBlock)d;
            textBlock.Inlines.Clear();
            textBlock.Inlines.AddRange(Parse((string)e.NewValue));
        }

        /// <summary>
        /// Turns the HTML into inlines. Bold and italic nest by counting open tags; text inside
        /// an a tag goes into a Hyperlink that opens its href.
        /// </summary>
        public static List<Inline> Parse(string html)
        {
            var inlines = new List<Inline>();
            if (string.IsNullOrEmpty(html))
            {
                return inlines;
            }

            int bold = 0, italic = 0, position = 0;
            Hyperlink link = null;

            void AddText(string text)
            {
                if (text.Length == 0)
                {
                    return;
                }
                var run = new Run(WebUtility.HtmlDecode(text));
                if (bold > 0)
                {
                    run.FontWeight = FontWeights.Bold;
                }
                if (italic > 0)
                {
                    run.FontStyle = FontStyles.Italic;
                }
                if (link != null)
                {
                    link.Inlines.Add(run);
                }
                else
                {
                    inlines.Add(run);
                }
            }

            foreach (Match match in TagPattern.Matches(html))
            {
                AddText(html.Substring(position, match.Index - position));
                position = match.Index + match.Length;

                bool closing = match.Groups[1].Value == "/";
                int step = closing ? -1 : 1;
                switch (match.Groups[2].Value.ToLowerInvariant())
                {
                    case "b":
                    case "strong":
                        bold = Math.Max(0, bold + step);
                        break;
                    case "i":
                    case "em":
                        italic = Math.Max(0, italic + step);
                        break;
                    case "br":
                        inlines.Add(new LineBreak());
                        break;
                    case "a":
                        if (closing)
                        {
                            link = null;
                        }
                        else
                        {
                            var href = Href.Match(match.Groups[3].Value);
                            link = new Hyperlink();
                            if (href.Success)
                            {
                                var url = href.Groups[1].Success ? href.Groups[1].Value : href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value;
                                link.NavigateUri = new Uri(WebUtility.HtmlDecode(url), UriKind.RelativeOrAbsolute);
                                link.RequestNavigate += (sender, args) => OpenLink(args.Uri);
                            }
                            inlines.Add(link);
                        }
                        break;
                }
            }
            AddText(html.Substring(position));
            return inlines;
        }

        private static void OpenLink(Uri uri)
        {
            if (uri.IsAbsoluteUri)
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
        }
    }
}
