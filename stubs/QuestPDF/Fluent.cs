// Stand-in for QuestPDF.Fluent, written from the project's callers: the page and container calls that build the element tree.
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public class PageDescriptor
    {
        internal PageSize PageSize = PageSizes.A4;
        internal float PageMargin;
        internal readonly Slot BackgroundSlot = new(), HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

        public void Size(PageSize pageSize) => PageSize = pageSize;
        /// <summary>
        /// Margin ignores its unit argument and stores the raw number, so a call with
        /// Unit.Centimetre keeps the bare value; QuestPDF converts the value into points.
        /// </summary>
        public void Margin(float value, Unit unit = Unit.Point) => PageMargin = value;
        public IContainer Background() => BackgroundSlot;
        public IContainer Header() => HeaderSlot;
        public IContainer Content() => ContentSlot;
        public IContainer Footer() => FooterSlot;
    }

    public class TextSpanDescriptor
    {
        internal string Text;
        internal float Size = 12;
        internal bool IsBold;
        internal string Color = "#000000";

        public TextSpanDescriptor FontSize(float value) { Size = value; return this; }
        public TextSpanDescriptor FontColor(string color) { Color = color; return this; }
        public TextSpanDescriptor Bold() { IsBold = true; return this; }
    }

    public class TextDescriptor
    {
        internal readonly TextElement Element = new();

        public TextSpanDescriptor Span(string text)
        {
            var span = new TextSpanDescriptor { Text = text };
            Element.Spans.Add(span);
            return span;
        }
    }

    public class ImageDescriptor
    {
        /// <summary>
        /// FitArea does nothing in this stub. In QuestPDF it scales the image to fit the available
        /// space and keeps its aspect ratio.
        /// </summary>
        public void FitArea() { }
    }

    public class ColumnDescriptor
    {
        internal readonly ColumnElement Element = new();

        public IContainer Item()
        {
            var slot = new Slot();
            Element.Items.Add(slot);
            return slot;
        }
    }

    public class RowDescriptor
    {
        internal readonly RowElement Element = new();

        public IContainer RelativeItem(float size = 1) => Add(0, size);
        public IContainer ConstantItem(float size) => Add(size, 0);

        private Slot Add(float constant, float relative)
        {
            var slot = new Slot();
            Element.Items.Add((slot, constant, relative));
            return slot;
        }
    }

    public static class ContainerExtensions
    {
        private static T Put<T>(IContainer container, T element) where T : Element
        {
            ((Slot)container).Child = element;
            return element;
        }

        public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);
        public static IContainer AlignLeft(this IContainer container) => Put(container, new Align(0, null));
        public static IContainer AlignCenter(this IContainer container) => Put(container, new Align(0.5, null));
        public static IContainer AlignRight(this IContainer container) => Put(container, new Align(1, null));
        public static IContainer AlignTop(this IContainer container) => Put(container, new Align(null, 0));
        public static IContainer AlignMiddle(this IContainer container) => Put(container, new Align(null, 0.5));
        public static IContainer AlignBottom(this IContainer container) => Put(container, new Align(null, 1));
        /// <summary>
        /// Height, Width and PaddingHorizontal all ignore their unit argument and store the raw
        /// number, unlike QuestPDF, which converts the value into points.
        /// </summary>
        public static IContainer Height(this IContainer container, float value, Unit unit = Unit.Point) => Put(container, new Box(null, value, 0));
        public static IContainer Width(this IContainer container, float value, Unit unit = Unit.Point) => Put(container, new Box(value, null, 0));
        public static IContainer PaddingHorizontal(this IContainer container, float value, Unit unit = Unit.Point) => Put(container, new Box(null, null, value));
        public static IContainer Background(this IContainer container, string color) => Put(container, new Fill(color));

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var column = new ColumnDescriptor();
            handler(column);
            Put(container, column.Element);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var row = new RowDescriptor();
            handler(row);
            Put(container, row.Element);
        }

        public static TextSpanDescriptor Text(this IContainer container, string text)
        {
            var descriptor = new TextDescriptor();
            Put(container, descriptor.Element);
            return descriptor.Span(text);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> handler)
        {
            var descriptor = new TextDescriptor();
            handler(descriptor);
            Put(container, descriptor.Element);
        }

        // The file is read here, so a missing image fails at this call.
        public static ImageDescriptor Image(this IContainer container, string filePath)
        {
            Put(container, new ImageElement(filePath));
            return new ImageDescriptor();
        }

        public static void Svg(this IContainer container, Func<Size, string> handler) => Put(container, new SvgElement(handler));
    }
}
