/*
 * Drives a Form1 window through xUnit facts. Each fact shows a form, sometimes with a startup
 * file, and acts on it through menu items, toolbar controls or OpenFile. It then checks the
 * RichTextBox text and formats and the window title. The helpers find controls by type and order
 * or by text, so they need exactly one RichTextBox, one Panel and one MenuStrip on the form. Each
 * test instance gets its own temp folder and saves the per-user theme file on construction, then
 * restores it in Dispose; test parallelism is switched off for the assembly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XenonPad.Tests
{
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A GUID formatted without hyphens makes the folder unique to this test instance, so
        /// Dispose can delete the whole tree.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xenonpad-tests-" + Guid.NewGuid().ToString("N"));

        // Every Form1 writes the real theme file: each test puts back what it found.
        private readonly string themeFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XenonPad", "user_theme.jar");
        /// <summary>
        /// The theme file's text from before the test, or null if there was none. Dispose treats
        /// null as "delete" rather than "rewrite".
        /// </summary>
        private readonly string themeFound;

        public Form1Tests()
        {
            Directory.CreateDirectory(dir);
            // Read before any Form1 exists, since creating one writes this file.
            themeFound = File.Exists(themeFile) ? File.ReadAllText(themeFile) : null;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            // Puts the theme file back exactly as the constructor found it, removing it if it did
            // not exist.
            if (themeFound == null)
                File.Delete(themeFile);
            else
                File.WriteAllText(themeFile, themeFound);
        }

        /// <summary>
        /// DoEvents runs queued window messages after Show, so the startup file, which the form
        /// opens when shown, is loaded before the test reads anything.
        /// </summary>
        private static Form1 Shown(string startupFile = null)
        {
            var form = new Form1 { CurrentFileForStartup = startupFile };
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Single throws if the form holds no RichTextBox or more than one.
        /// </summary>
        private static RichTextBox Rtb(Form1 form) => form.Controls.OfType<RichTextBox>().Single();

        /// <summary>
        /// The index counts only controls of type T inside the panel, in Controls order. So
        /// Tool&lt;ComboBox&gt;(form, 1) is the second combo box, whatever controls lie between.
        /// </summary>
        private static T Tool<T>(Form1 form, int index = 0) where T : Control =>
            form.Controls.OfType<Panel>().Single().Controls.OfType<T>().ElementAt(index);

        private static CheckBox Check(Form1 form, string text) =>
            form.Controls.OfType<Panel>().Single().Controls.OfType<CheckBox>().Single(c => c.Text == text);

        /// <summary>
        /// Matches the menu and item by exact Text. Cast requires every top-level item to be a
        /// ToolStripMenuItem, while OfType skips separators in the dropdown.
        /// </summary>
        private static ToolStripMenuItem Item(Form1 form, string menu, string item) =>
            form.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripMenuItem>().Single(m => m.Text == menu)
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item);

        private static void Click(Form1 form, string menu, string item) => Item(form, menu, item).PerformClick();

        private string WriteFile(string name, string content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// One Arial font at \fs24, which is 24 half-points or 12 pt, holding the text "Hello".
        /// </summary>
        private const string Rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs24 Hello}";

        [Fact]
        public void StartWithFileOpensItWhenShown()
        {
            using var form = Shown(WriteFile("start.rtf", Rtf));
            // TrimEnd allows for trailing whitespace the control may add after loading RTF.
            Assert.Equal("Hello", Rtb(form).Text.TrimEnd());
            Assert.Equal("XenonPad - start.rtf", form.Text);
        }

        [Fact]
        public void NewEmptiesTheTextAndExitCloses()
        {
            using var form = Shown();
            form.OpenFile(WriteFile("a.rtf", Rtf));
            Click(form, "File", "New");
            Assert.Equal("", Rtb(form).Text);
            Assert.Equal("XenonPad - Untitled", form.Text);
            Click(form, "File", "Exit");
            // Exit must dispose the form; the using block's later Dispose on it is harmless.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void SaveWritesAnOpenedRtfWithTheEdit()
        {
            string path = WriteFile("a.rtf", Rtf);
            // This form is disposed before reopening, so the second read sees only what Save wrote
            // to disk.
            using (var form = Shown())
            {
                form.OpenFile(path);
                Rtb(form).Text = "Hello world";
                Click(form, "File", "Save");
            }
            // An opened .rtf path must be saved back as RTF, not plain text.
            Assert.StartsWith(@"{\rtf", File.ReadAllText(path));
            using var reopened = Shown();
            reopened.OpenFile(path);
            Assert.Equal("Hello world", Rtb(reopened).Text.TrimEnd());
        }

        [Fact]
        public void SaveWritesAnOpenedXpfThatReopensWithItsFormats()
        {
            // Generic family names keep the fonts resolvable on whatever machine runs the test.
            string serif = FontFamily.GenericSerif.Name, sans = FontFamily.GenericSansSerif.Name;
            // Three two-character runs, each with its own style, colour, family and size.
            string path = WriteFile("a.xpf", "{\"Runs\":[" +
                "{\"Text\":\"Bo\",\"Bold\":true,\"Color\":\"#FF0000\",\"FontName\":\"" + serif + "\",\"FontSize\":16}," +
                "{\"Text\":\"It\",\"Italic\":true,\"Underline\":true,\"Color\":\"#0000FF\",\"FontName\":\"" + sans + "\",\"FontSize\":10}," +
                "{\"Text\":\"St\",\"Strikeout\":true,\"Color\":\"#008000\",\"FontName\":\"" + serif + "\",\"FontSize\":20}]}");
            using (var form = Shown())
            {
                form.OpenFile(path);
                Click(form, "File", "Save");
            }
            using var reopened = Shown();
            reopened.OpenFile(path);
            var rtb = Rtb(reopened);
            Assert.Equal("BoItSt", rtb.Text);
            var expected = new[]
            {
                (FontStyle.Bold, Color.Red, serif, 16f),
                (FontStyle.Italic | FontStyle.Underline, Color.Blue, sans, 10f),
                (FontStyle.Strikeout, Color.Green, serif, 20f),
            };
            // Characters 0 to 4 are checked, and i / 2 maps each to its run. For example, i = 3
            // gives run 1 ("It"), and i = 4 gives run 2 ("St").
            for (int i = 0; i < 5; i++)
            {
                rtb.Select(i, 1);
                var (style, color, family, size) = expected[i / 2];
                Assert.Equal(style, rtb.SelectionFont.Style);
                // Compared with ToArgb because a named Color such as Color.Red does not equal an
                // unnamed Color with the same ARGB value.
                Assert.Equal(color.ToArgb(), rtb.SelectionColor.ToArgb());
                Assert.Equal(family, rtb.SelectionFont.FontFamily.Name);
                Assert.Equal(size, rtb.SelectionFont.Size);
            }
        }

        [Fact]
        public void XpfRunsWithoutFontOrColourOpenInTheDefaults()
        {
            using var form = Shown();
            // The run has only Text, so every format must come from the defaults: 12 pt, black,
            // Arial.
            form.OpenFile(WriteFile("plain.xpf", "{\"Runs\":[{\"Text\":\"ab\"}]}"));
            var rtb = Rtb(form);
            rtb.Select(0, 1);
            Assert.Equal(12f, rtb.SelectionFont.Size);
            Assert.Equal(Color.Black.ToArgb(), rtb.SelectionColor.ToArgb());
            // Reads the family name through a real Font, so the check still holds where Arial is
            // substituted.
            Assert.Equal(new Font("Arial", 12).FontFamily.Name, rtb.SelectionFont.FontFamily.Name);
        }

        [Fact]
        public void ToolbarFormatsTheSelectionOrTheCaretAndFollowsTheSelection()
        {
            using var form = Shown();
            var rtb = Rtb(form);
            // The first combo box in the panel picks the font family, the second the size.
            var fonts = Tool<ComboBox>(form, 0);
            var sizes = Tool<ComboBox>(form, 1);
            string mono = FontFamily.GenericMonospace.Name;
            var all = FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout;
            rtb.Text = "abcdef";
            rtb.Select(3, 0);
            Check(form, "B").Checked = true; // at the caret: Mono keeps no caret format, but the text stays as it was
            Check(form, "B").Checked = false;

            // Selects "bc"; every style, the monospace family and size 20 are then applied to it.
            rtb.Select(1, 2);
            foreach (var style in new[] { "B", "I", "U", "S" })
                Check(form, style).Checked = true;
            fonts.SelectedItem = mono;
            sizes.SelectedItem = "20";
            // Read through a copy: under Mono, Select fires SelectionChanged before it sets the length.
            var copy = new RichTextBox { Rtf = rtb.Rtf };
            // Only indices 1 and 2 may carry the new formats; "a" and "d" must stay regular 12 pt
            // in the default family.
            for (int i = 0; i < 4; i++)
            {
                copy.Select(i, 1);
                bool selected = i == 1 || i == 2;
                Assert.Equal(selected ? all : FontStyle.Regular, copy.SelectionFont.Style);
                Assert.Equal(selected ? 20f : 12f, copy.SelectionFont.Size);
                Assert.Equal(selected, copy.SelectionFont.FontFamily.Name == mono);
            }

            // Selecting plain "ef" must update the toolbar to unchecked styles and size 12,
            // showing it follows the selection.
            rtb.Select(4, 2);
            Assert.False(Check(form, "S").Checked);
            Assert.Equal("12", sizes.SelectedItem);
            rtb.Select(1, 2);
            Assert.True(Check(form, "B").Checked && Check(form, "I").Checked && Check(form, "U").Checked && Check(form, "S").Checked);
            Assert.Equal("20", sizes.SelectedItem);
            Assert.Equal(mono, fonts.SelectedItem);
            rtb.Select(2, 2); // formatted "c" and plain "d" (the length is 2 already, for Mono): no font, both kept
            copy.Rtf = rtb.Rtf;
            // Selecting mixed text must not have flattened "c": it keeps all four styles and 20
            // pt.
            copy.Select(2, 1);
            Assert.Equal(all, copy.SelectionFont.Style);
            Assert.Equal(20f, copy.SelectionFont.Size);
        }

        [Fact]
        public void HighlightEndsTheSelectionOrChangesNothing()
        {
            using var form = Shown();
            var rtb = Rtb(form);
            // The first Button in the panel is the highlight control.
            var highlight = Tool<Button>(form);
            rtb.Text = "abcdef";
            rtb.Select(1, 2);
            highlight.PerformClick();
            // A click collapses the selection to its end: start 1 plus length 2 gives caret 3.
            Assert.Equal(3, rtb.SelectionStart);
            Assert.Equal(0, rtb.SelectionLength);
            // With an empty selection, a click must leave both the caret and the text unchanged.
            rtb.Select(5, 0);
            highlight.PerformClick();
            Assert.Equal(5, rtb.SelectionStart);
            Assert.Equal("abcdef", rtb.Text);
        }

        [Fact]
        public void OpeningAMissingFileLeavesTheDocumentAsItWas()
        {
            using var form = Shown();
            Rtb(form).Text = "keep";
            // The path does not exist; OpenFile must return without changing the text or the
            // title.
            form.OpenFile(Path.Combine(dir, "missing.rtf"));
            Assert.Equal("keep", Rtb(form).Text);
            Assert.Equal("XenonPad - Untitled", form.Text);
        }

        [Fact]
        public void ThemeIsAppliedAndRememberedForTheNextStart()
        {
            // Each tuple is the theme to click, the other theme whose item must be unchecked, and
            // the expected back and fore colours.
            foreach (var (theme, other, back, fore) in new[] { ("Light", "Dark", Color.White, Color.Black), ("Dark", "Light", Color.FromArgb(30, 30, 30), Color.White) })
            {
                using (var form = Shown())
                {
                    Click(form, "Themes", theme);
                    Assert.True(Item(form, "Themes", theme).Checked);
                    Assert.False(Item(form, "Themes", other).Checked);
                    Assert.Equal(back.ToArgb(), Rtb(form).BackColor.ToArgb());
                    Assert.Equal(fore, Rtb(form).ForeColor);
                }
                // A new form reads the theme file written by the last one, so the checked item
                // shows the saved choice.
                using var next = Shown();
                Assert.True(Item(next, "Themes", theme).Checked);
            }
            // An unknown theme name written straight to the file must make the next form fall back
            // to Dark.
            File.WriteAllText(themeFile, "{\"theme\":\"Blue\"}");
            using var fallback = Shown();
            Assert.True(Item(fallback, "Themes", "Dark").Checked);
        }
    }
}
