/*
 * Shows a file path in a TextBlock, shortened so that it fits the width available to it. The text
 * is rebuilt whenever Path changes or the parent element's size changes, but only after the Loaded
 * event has recorded that parent, because the available width comes from it. GetTrimmedPath first
 * drops characters from the end of the directory part and puts "...\" in their place. If even
 * "...\" plus the file name is too wide, GetTrimmedFileName shortens the name before its
 * extension. Each candidate string is measured with the control's current font settings.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanleVia.Click2CAD.Controls
{
    public class PathTrimmingTextBlock : TextBlock
    {
        /// <summary>
        /// Default is an empty string, and every change runs PropertyChangedCallback, so setting
        /// Path from a binding updates Text right away once the control has loaded.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            "Path",
            typeof(string),
            typeof(PathTrimmingTextBlock),
            new UIPropertyMetadata(string.Empty, PropertyChangedCallback));

        /// <summary>
        /// Parent element whose width limits the text; it is null until OnLoaded runs, and
        /// DisplayTrimmedPath does nothing while it is null.
        /// </summary>
        private FrameworkElement container;

        public PathTrimmingTextBlock()
        {
            Loaded += OnLoaded;
        }

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        /// <summary>
        /// Measures the string as one line in the control's typeface and font size, laid out left
        /// to right in the current culture.
        /// </summary>
        private double GetFormattedTextWidth(string text)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
            return formattedText.Width;
        }

        /// <summary>
        /// Sums glyph advance widths; when no glyph typeface can be found, or the font has no glyph
        /// for a character, it measures with FormattedText instead.
        /// </summary>
        private double GetTextWidth(string text)
        {
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            if (!typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
            {
                return GetFormattedTextWidth(text);
            }

            double width = 0;
            double height = 0;

            // Widths are added up character by character, so the result ignores kerning and any
            // other shaping between characters.
            foreach (char c in text)
            {
                if (!glyphTypeface.CharacterToGlyphMap.TryGetValue(c, out ushort glyphIndex))
                {
                    return GetFormattedTextWidth(text);
                }

                // Advance widths are in em units, so multiplying by FontSize gives
                // device-independent pixels; for example, 0.55 em at FontSize 12 adds 6.6.
                double glyphWidth = glyphTypeface.AdvanceWidths[glyphIndex] * FontSize;
                double glyphHeight = glyphTypeface.AdvanceHeights[glyphIndex] * FontSize;
                if (glyphHeight > height)
                {
                    height = glyphHeight;
                }

                width += glyphWidth;
            }

            return width;
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The callback is static and is shared by every instance, so it finds the instance
            // that changed through the dependency object and ignores any other type.
            var pathTrimmingTextBlock = dependencyObject as PathTrimmingTextBlock;
            pathTrimmingTextBlock?.DisplayTrimmedPath();
        }

        private void ContainerOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs) => DisplayTrimmedPath();

        /// <summary>
        /// Called from the Path callback, from the parent's SizeChanged and from OnLoaded; a Path
        /// set before loading is shown once OnLoaded calls it.
        /// </summary>
        private void DisplayTrimmedPath()
        {
            if (container == null)
            {
                return;
            }

            Text = GetTrimmedPath();
        }

        private double GetContainerWidth()
        {
            double containerWidth;
            // In a Grid with columns, the width of this control's own column is used rather than
            // the width of the whole grid.
            if (container is Grid grid && grid.ColumnDefinitions.Count > 0)
            {
                int column = Grid.GetColumn(this);
                containerWidth = grid.ColumnDefinitions[column].ActualWidth;
            }
            else
            {
                containerWidth = container.ActualWidth;
            }

            // Own left and right margins are subtracted, so a 300-wide column with margins of 5
            // leaves 290 for text.
            return containerWidth - Margin.Left - Margin.Right;
        }

        private string GetTrimmedPath()
        {
            if (string.IsNullOrEmpty(Path))
            {
                return string.Empty;
            }

            double containerWidth = GetContainerWidth();

            // For "C:\Data\Parts\bolt.step" this gives "bolt.step" and "C:\Data\Parts"; for a root
            // path the directory can be null, which concatenates as empty text and passes the
            // IsNullOrEmpty checks below.
            string fileName = System.IO.Path.GetFileName(Path);
            string dirName = System.IO.Path.GetDirectoryName(Path);

            bool isTrimmed = false;
            while (true)
            {
                // Even the first, untrimmed try is measured with "...\" in place of the last
                // separator, so a path only just wider than that candidate can still come back
                // whole.
                string path = dirName + "...\\" + fileName;
                double textWidth = GetTextWidth(path);
                if (textWidth > containerWidth)
                {
                    isTrimmed = true;
                    if (!string.IsNullOrEmpty(dirName))
                    {
                        // Each pass drops one character, so "C:\Data\Parts" becomes "C:\Data\Part"
                        // and the next try is "C:\Data\Part...\bolt.step".
                        dirName = dirName.Substring(0, dirName.Length - 1);
                    }

                    if (string.IsNullOrEmpty(dirName))
                    {
                        path = @"...\" + fileName;
                        // When nothing of the directory is left, "...\" plus the file name is
                        // tried; if it is still too wide, the whole result comes from trimming the
                        // file name alone.
                        return GetTextWidth(path) > containerWidth ? GetTrimmedFileName(fileName) : path;
                    }

                    continue;
                }

                break;
            }

            // Returns the original Path when the first try fitted, and otherwise the shortened
            // directory with "...\" and the file name.
            return isTrimmed ? dirName + "...\\" + fileName : Path;
        }

        private string GetTrimmedFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            double containerWidth = GetContainerWidth();

            // "bolt.step" splits into "bolt" and ".step"; the extension keeps its dot and is never
            // shortened.
            string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);

            bool isTrimmed = false;
            while (true)
            {
                string path = name + "..." + extension;
                double textWidth = GetTextWidth(path);
                if (textWidth > containerWidth)
                {
                    isTrimmed = true;
                    // The name loses one character per pass, so "bolt" becomes "bol" and the next
                    // candidate is "bol" + "..." + ".step".
                    name = name.Length > 0 ? name.Substring(0, name.Length - 1) : name;
                    if (name.Length == 0)
                    {
                        // Once the name is empty, "..." and the extension are returned without
                        // being measured again, so this result can still be wider than the
                        // container.
                        return "..." + extension;
                    }

                    continue;
                }

                break;
            }

            return isTrimmed ? name + "..." + extension : fileName;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Parent is cast straight to FrameworkElement; a handler from an earlier load is
            // removed first, so it is added once.
            container = (FrameworkElement)Parent;
            // Removing the handler before adding it keeps the parent's SizeChanged from calling
            // DisplayTrimmedPath twice when the control is loaded again.
            container.SizeChanged -= ContainerOnSizeChanged;
            container.SizeChanged += ContainerOnSizeChanged;
            DisplayTrimmedPath();
        }
    }
}
