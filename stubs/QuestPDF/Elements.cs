// Stand-in for QuestPDF's elements, written from the project's callers: a plain top-to-bottom layout.
// Each element measures itself in the space offered (points, y down) and draws into the box it is given.
using System.Globalization;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    public abstract class Element
    {
        internal static readonly XGraphics Measurer = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);

        internal abstract XSize Measure(XSize available);
        internal abstract void Draw(XGraphics g, XRect box);
        internal static XColor Color(string hex) => XColor.FromArgb(unchecked((int)0xFF000000) | Convert.ToInt32(hex.TrimStart('#'), 16));
    }

    internal class Slot : Element, IContainer
    {
        internal Element Child;

        internal override XSize Measure(XSize available) => Child?.Measure(available) ?? new XSize(0, 0);
        internal override void Draw(XGraphics g, XRect box) => Child?.Draw(g, box);
    }

    internal class Align(double? x, double? y) : Slot
    {
        internal override void Draw(XGraphics g, XRect box)
        {
            var size = Measure(box.Size);
            base.Draw(g, new XRect(box.X + (box.Width - size.Width) * (x ?? 0), box.Y + (box.Height - size.Height) * (y ?? 0),
                x == null ? box.Width : size.Width, y == null ? box.Height : size.Height));
        }
    }

    internal class Box(double? width, double? height, double padding) : Slot
    {
        internal override XSize Measure(XSize available)
        {
            var size = base.Measure(new XSize((width ?? available.Width) - 2 * padding, height ?? available.Height));
            return new XSize(width ?? size.Width + 2 * padding, height ?? size.Height);
        }

        internal override void Draw(XGraphics g, XRect box) => base.Draw(g, new XRect(box.X + padding, box.Y, (width ?? box.Width) - 2 * padding, height ?? box.Height));
    }

    internal class Fill(string color) : Slot
    {
        internal override void Draw(XGraphics g, XRect box)
        {
            g.DrawRectangle(new XSolidBrush(Color(color)), box);
            base.Draw(g, box);
        }
    }

    internal class ColumnElement : Element
    {
        internal readonly List<Slot> Items = new();

        /// <summary>
        /// Children are measured with unlimited height and drawn one after another with no page
        /// break, so a column taller than its box runs past it; QuestPDF's column continues on the
        /// next page instead.
        /// </summary>
        internal override XSize Measure(XSize available)
        {
            var sizes = Items.Select(i => i.Measure(new XSize(available.Width, double.PositiveInfinity))).ToList();
            return new XSize(sizes.Select(s => s.Width).DefaultIfEmpty().Max(), sizes.Sum(s => s.Height));
        }

        internal override void Draw(XGraphics g, XRect box)
        {
            var y = box.Y;
            foreach (var item in Items)
            {
                var height = item.Measure(new XSize(box.Width, double.PositiveInfinity)).Height;
                item.Draw(g, new XRect(box.X, y, box.Width, height));
                y += height;
            }
        }
    }

    internal class RowElement : Element
    {
        internal readonly List<(Slot Slot, float Constant, float Relative)> Items = new();

        private IEnumerable<(Slot Slot, double Width)> Widths(double total)
        {
            var rest = total - Items.Sum(i => i.Constant);
            var weights = Items.Sum(i => i.Relative);
            return Items.Select(i => (i.Slot, i.Constant + (weights > 0 ? rest * i.Relative / weights : 0)));
        }

        internal override XSize Measure(XSize available) =>
            new(available.Width, Widths(available.Width).Select(i => i.Slot.Measure(new XSize(i.Width, available.Height)).Height).DefaultIfEmpty().Max());

        internal override void Draw(XGraphics g, XRect box)
        {
            var x = box.X;
            foreach (var (slot, width) in Widths(box.Width))
            {
                slot.Draw(g, new XRect(x, box.Y, width, box.Height));
                x += width;
            }
        }
    }

    internal class TextElement : Element
    {
        internal readonly List<TextSpanDescriptor> Spans = new();

        // Words (with their trailing spaces) wrap onto a new line where the next one would pass the width.
        private List<List<(string Word, XFont Font, XColor Color, double Width)>> Lines(double width)
        {
            var lines = new List<List<(string, XFont, XColor, double)>> { new() };
            var x = 0.0;
            foreach (var span in Spans)
            {
                var font = new XFont("Arial", span.Size, span.IsBold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                foreach (var word in Regex.Split(span.Text ?? "", "(?<= )"))
                {
                    var w = Measurer.MeasureString(word, font).Width;
                    if (x + w > width && lines[^1].Count > 0)
                    {
                        lines.Add(new());
                        x = 0;
                    }
                    lines[^1].Add((word, font, Color(span.Color), w));
                    x += w;
                }
            }
            return lines;
        }

        private static double Height(List<(string Word, XFont Font, XColor Color, double Width)> line) => line.Select(t => t.Font.GetHeight()).DefaultIfEmpty().Max();

        internal override XSize Measure(XSize available)
        {
            var lines = Lines(available.Width);
            return new XSize(lines.Max(l => l.Sum(t => t.Width)), lines.Sum(Height));
        }

        internal override void Draw(XGraphics g, XRect box)
        {
            var y = box.Y;
            foreach (var line in Lines(box.Width))
            {
                var x = box.X;
                foreach (var t in line)
                {
                    g.DrawString(t.Word, t.Font, new XSolidBrush(t.Color), x, y, XStringFormats.TopLeft);
                    x += t.Width;
                }
                y += Height(line);
            }
        }
    }

    // Scaled to fit the space offered, keeping its aspect ratio.
    internal class ImageElement(string filePath) : Element
    {
        private readonly XImage _image = XImage.FromFile(filePath);

        private XSize Fit(XSize available)
        {
            var scale = Math.Min(available.Width / _image.PointWidth, available.Height / _image.PointHeight);
            return new XSize(_image.PointWidth * scale, _image.PointHeight * scale);
        }

        internal override XSize Measure(XSize available) => Fit(available);
        internal override void Draw(XGraphics g, XRect box) => g.DrawImage(_image, new XRect(box.Location, Fit(box.Size)));
    }

    // Takes the space offered; draws the <rect> shapes of the SVG (as ZXing's SvgRenderer writes them) in black, scaled from its viewBox.
    internal class SvgElement(Func<Size, string> handler) : Element
    {
        internal override XSize Measure(XSize available) =>
            new(double.IsInfinity(available.Width) ? 0 : available.Width, double.IsInfinity(available.Height) ? 0 : available.Height);

        /// <summary>
        /// Paths, text and any other SVG content besides rect elements are dropped here, while
        /// QuestPDF renders the whole SVG.
        /// </summary>
        internal override void Draw(XGraphics g, XRect box)
        {
            var svg = handler(new Size((float)box.Width, (float)box.Height));
            double N(Match m, int i) => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            var view = Regex.Match(svg, "viewBox=\"[-\\d.]+ [-\\d.]+ ([\\d.]+) ([\\d.]+)\"");
            var (sx, sy) = (box.Width / N(view, 1), box.Height / N(view, 2));
            foreach (Match m in Regex.Matches(svg, "<rect x=\"([\\d.]+)\" y=\"([\\d.]+)\" width=\"([\\d.]+)\" height=\"([\\d.]+)\""))
                g.DrawRectangle(XBrushes.Black, box.X + N(m, 1) * sx, box.Y + N(m, 2) * sy, N(m, 3) * sx, N(m, 4) * sy);
        }
    }
}
