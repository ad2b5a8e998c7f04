/*
 * A single-window rich text editor lays out a menu, a formatting toolbar and a RichTextBox at
 * fixed pixel sizes. Toolbar changes flow through ApplyFontAccordingToState into the editor's
 * selection font. Selection changes flow back through SyncControlsWithCurrentSelection, so the
 * toolbar mirrors the text under the caret. Documents are saved as RTF by the control itself, or
 * as .xpf, a JSON list of runs gathered by selecting each character in turn; the extension of
 * currentFile decides which format Save writes. The chosen theme is kept as a small JSON object in
 * the user's application data folder and reapplied when the form is constructed.
 */
using System.Text.Json;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace XenonPad
{
    /// <summary>
    /// One stored character with its formatting; SaveXpfFile writes one per character, so Text
    /// normally holds a single character, and Color is an HTML colour string produced by
    /// ColorTranslator.
    /// </summary>
    public class TextRun
    {
        public string Text { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
        public string Color { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
    }

    /// <summary>
    /// Root object written to and read from .xpf JSON; Runs starts as an empty list rather than
    /// null.
    /// </summary>
    public class Document
    {
        public List<TextRun> Runs { get; set; } = new();
    }

    public class Form1 : Form
    {
        /// <summary>
        /// Theme settings file under the per-user application data folder; SaveThemeToFile creates
        /// the XenonPad directory when it is missing.
        /// </summary>
        private readonly string themeFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XenonPad", "user_theme.jar");

        private MenuStrip menuStrip;
        private Panel topPanel;
        private ComboBox cmbFonts, cmbSize;
        private CheckBox chkBold, chkItalic, chkUnderline, chkStrikeout;
        private Button btnHighlight;
        private RichTextBox rtb;
        /// <summary>
        /// Path of the open document, or null while untitled; SaveFile_Click falls back to Save As
        /// on null and otherwise picks the format from this path's extension.
        /// </summary>
        private string currentFile = null;

        private ToolStripMenuItem darkThemeItem, lightThemeItem;
        /// <summary>
        /// Name last passed to ApplyTheme; OpenFile reads it to reset the editor's text colour
        /// after loading.
        /// </summary>
        private string currentTheme;
        /// <summary>
        /// Set by Program.Main before the form runs, then consumed once in OnShown.
        /// </summary>
        internal string CurrentFileForStartup = null;

        /// <summary>
        /// Fixed client width and editor height; the window cannot be resized, so InitializeAll
        /// positions everything from these two numbers.
        /// </summary>
        private const int RichWidth = 1037;
        private const int RichHeight = 652;

        /// <summary>
        /// Controls must exist before LoadSavedTheme runs, because ApplyTheme recolours the panel,
        /// editor and toolbar controls directly.
        /// </summary>
        public Form1()
        {
            InitializeAll();
            LoadSavedTheme();
        }

        private void InitializeAll()
        {
            this.Text = "XenonPad - Untitled";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ShowIcon = false;
            this.MaximizeBox = false;

            menuStrip = new MenuStrip();
            var fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("New", null, NewFile_Click));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Open...", null, OpenFile_Click));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save", null, SaveFile_Click) { ShortcutKeys = Keys.Control | Keys.S });
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save As...", null, SaveFileAs_Click) { ShortcutKeys = Keys.Control | Keys.Shift | Keys.S });
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Open .xpf", null, OpenXpfFile_Click));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save .xpf", null, SaveXpfFile_Click));
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Exit", null, (s, e) => this.Close()));
            menuStrip.Items.Add(fileMenu);

            var themeMenu = new ToolStripMenuItem("Themes");
            // Dark starts checked; ApplyTheme keeps the two check marks in step afterwards.
            darkThemeItem = new ToolStripMenuItem("Dark", null, (s, e) => ApplyTheme("Dark")) { Checked = true };
            lightThemeItem = new ToolStripMenuItem("Light", null, (s, e) => ApplyTheme("Light")) { Checked = false };
            themeMenu.DropDownItems.Add(darkThemeItem);
            themeMenu.DropDownItems.Add(lightThemeItem);
            menuStrip.Items.Add(themeMenu);

            this.Controls.Add(menuStrip);

            // Dock is None so the panel can be placed by hand directly below the menu further
            // down.
            topPanel = new Panel { Height = 40, Dock = DockStyle.None, BackColor = Color.LightGray };
            this.Controls.Add(topPanel);

            cmbFonts = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, Left = 8, Top = 8 };
            // Lists every installed font family; SyncControlsWithCurrentSelection only selects a
            // name that is found in this list.
            cmbFonts.Items.AddRange(FontFamily.Families.Select(f => f.Name).ToArray());
            cmbFonts.SelectedIndexChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(cmbFonts);

            cmbSize = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60, Left = cmbFonts.Right + 8, Top = 8 };
            // Sizes are stored as strings, and selection sync compares against these exact
            // strings.
            cmbSize.Items.AddRange(new object[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "24", "28", "32" });
            cmbSize.SelectedIndexChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(cmbSize);

            int styleTop = 8;
            chkBold = CreateSmallCheckBox("B", cmbSize.Right + 8, styleTop, FontStyle.Bold);
            chkBold.CheckedChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(chkBold);

            chkItalic = CreateSmallCheckBox("I", chkBold.Right + 6, styleTop, FontStyle.Italic);
            chkItalic.CheckedChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(chkItalic);

            chkUnderline = CreateSmallCheckBox("U", chkItalic.Right + 6, styleTop, FontStyle.Underline);
            chkUnderline.CheckedChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(chkUnderline);

            chkStrikeout = CreateSmallCheckBox("S", chkUnderline.Right + 6, styleTop, FontStyle.Strikeout);
            chkStrikeout.CheckedChanged += (s, e) => ApplyFontAccordingToState();
            topPanel.Controls.Add(chkStrikeout);

            btnHighlight = new Button { Text = "Highlight", Width = 80, Height = 24, Left = chkStrikeout.Right + 12, Top = 7 };
            btnHighlight.Click += BtnHighlight_Click;
            topPanel.Controls.Add(btnHighlight);

            // Left and Top set here are overwritten by the layout steps below, once the menu
            // height is known.
            rtb = new RichTextBox
            {
                Width = RichWidth,
                Height = RichHeight,
                Left = 0,
                Top = 0,
                Font = new Font("Arial", 12)
            };
            rtb.SelectionChanged += Rtb_SelectionChanged;
            rtb.MouseUp += (s, e) => SyncControlsWithCurrentSelection();
            // Layout is stacked from the menu height: the panel sits under the menu, and the
            // editor sits under the panel. The client area fits all three; for example, a menu 24
            // pixels high gives 24 + 40 + 652 = 716.
            int menuH = menuStrip.Height;
            topPanel.Left = 0;
            topPanel.Top = menuH;
            topPanel.Width = RichWidth;
            rtb.Left = 0;
            rtb.Top = menuH + topPanel.Height;
            this.ClientSize = new Size(RichWidth, menuH + topPanel.Height + RichHeight);
            this.Controls.Add(rtb);

            // Setting the first item fires SelectedIndexChanged, so the caret font takes the first
            // listed family at the editor's base size of 12, because no size is selected yet.
            if (cmbFonts.Items.Count > 0)
                cmbFonts.SelectedIndex = 0;
            // A size of 12 formats as "12", which matches a list entry; this also fires the
            // handler again with the size now chosen.
            cmbSize.SelectedItem = rtb.Font.Size.ToString();
        }

        /// <summary>
        /// Builds a fixed 40 by 24 toggle whose label is drawn in the style it controls, for
        /// example "B" in bold.
        /// </summary>
        private CheckBox CreateSmallCheckBox(string text, int left, int top, FontStyle stylePreview)
        {
            var cb = new CheckBox
            {
                Text = text,
                Left = left,
                Top = top,
                Width = 40,
                Height = 24,
                AutoSize = false,
                Font = new Font("Arial", 10, stylePreview),
            };
            cb.TextAlign = ContentAlignment.MiddleCenter;
            return cb;
        }

        /// <summary>
        /// Shared handler for every toolbar control. With text selected it restyles the selection;
        /// otherwise it sets the font that typing at the caret will use. It returns early if the
        /// editor has not been created yet.
        /// </summary>
        private void ApplyFontAccordingToState()
        {
            if (rtb == null) return;
            if (rtb.SelectionLength > 0)
                ApplyFontToSelection();
            else
                ApplyFontForCaret();
        }

        /// <summary>
        /// Combines the font box, the size box and the four check boxes into one Font. If creating
        /// the font by the chosen name throws, the editor's own family is used with the same size
        /// and style.
        /// </summary>
        private void ApplyFontToSelection()
        {
            string fontName = cmbFonts.SelectedItem?.ToString() ?? rtb.Font.FontFamily.Name;
            // "14" parses to 14; with nothing selected the item is null, TryParse fails and the
            // editor's base size is used.
            float fontSize = float.TryParse(cmbSize.SelectedItem?.ToString(), out var sz) ? sz : rtb.Font.Size;
            FontStyle style = FontStyle.Regular;
            if (chkBold.Checked) style |= FontStyle.Bold;
            if (chkItalic.Checked) style |= FontStyle.Italic;
            if (chkUnderline.Checked) style |= FontStyle.Underline;
            if (chkStrikeout.Checked) style |= FontStyle.Strikeout;

            try
            {
                rtb.SelectionFont = new Font(fontName, fontSize, style);
            }
            catch
            {
                rtb.SelectionFont = new Font(rtb.Font.FontFamily, fontSize, style);
            }
        }

        /// <summary>
        /// Builds the same font as ApplyFontToSelection; with a zero-length selection,
        /// SelectionFont sets the formatting for the text typed next at the caret.
        /// </summary>
        private void ApplyFontForCaret()
        {
            string fontName = cmbFonts.SelectedItem?.ToString() ?? rtb.Font.FontFamily.Name;
            float fontSize = float.TryParse(cmbSize.SelectedItem?.ToString(), out var sz) ? sz : rtb.Font.Size;
            FontStyle style = FontStyle.Regular;
            if (chkBold.Checked) style |= FontStyle.Bold;
            if (chkItalic.Checked) style |= FontStyle.Italic;
            if (chkUnderline.Checked) style |= FontStyle.Underline;
            if (chkStrikeout.Checked) style |= FontStyle.Strikeout;

            try
            {
                rtb.SelectionFont = new Font(fontName, fontSize, style);
            }
            catch
            {
                rtb.SelectionFont = new Font(rtb.Font.FontFamily, fontSize, style);
            }
        }

        /// <summary>
        /// Paints the selected text's background blue and collapses the selection to its end. It
        /// then sets a transparent background at that empty selection, which applies to text typed
        /// next. With nothing selected it does nothing. For example, selecting 5 characters from
        /// position 10 highlights positions 10 to 14 and leaves the caret at 15.
        /// </summary>
        private void BtnHighlight_Click(object sender, EventArgs e)
        {
            if (rtb.SelectionLength > 0)
            {
                rtb.SelectionBackColor = Color.Blue;
                int newCaretPos = rtb.SelectionStart + rtb.SelectionLength;
                rtb.SelectionStart = newCaretPos;
                rtb.SelectionLength = 0;
                rtb.SelectionBackColor = Color.Transparent;
                rtb.SelectionStart = newCaretPos;
                rtb.Focus();
            }
        }

        /// <summary>
        /// Copies the font under the selection back into the toolbar. SelectionFont is null when
        /// the selection mixes fonts, and the controls are then left unchanged. Each assignment
        /// that changes a control fires its handler, so ApplyFontAccordingToState runs with the
        /// controls updated so far; by the last assignment all of them match the font.
        /// </summary>
        private void SyncControlsWithCurrentSelection()
        {
            var font = rtb.SelectionFont;
            if (font != null)
            {
                if (cmbFonts.Items.Contains(font.FontFamily.Name))
                    cmbFonts.SelectedItem = font.FontFamily.Name;
                // The size is truncated for lookup, so 10.5 looks up "10", which is in the list
                // and gets selected.
                string sizeStr = ((int)font.Size).ToString();
                if (cmbSize.Items.Contains(sizeStr))
                    cmbSize.SelectedItem = sizeStr;
                else
                    cmbSize.Text = font.Size.ToString();
                chkBold.Checked = font.Bold;
                chkItalic.Checked = font.Italic;
                chkUnderline.Checked = font.Underline;
                chkStrikeout.Checked = font.Strikeout;
            }
        }

        /// <summary>
        /// Runs on every caret or selection move: it syncs the toolbar, and with no selection it
        /// reapplies the toolbar font at the caret.
        /// </summary>
        private void Rtb_SelectionChanged(object sender, EventArgs e)
        {
            SyncControlsWithCurrentSelection();
            if (rtb.SelectionLength == 0)
                ApplyFontForCaret();
        }

        /// <summary>
        /// Clears the text and forgets the path, so the next Save goes through Save As.
        /// </summary>
        private void NewFile_Click(object sender, EventArgs e)
        {
            rtb.Clear();
            currentFile = null;
            this.Text = "XenonPad - Untitled";
        }

        /// <summary>
        /// Only .rtf is offered here; .xpf files have their own menu item.
        /// </summary>
        private void OpenFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Rich Text Format (*.rtf)|*.rtf";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    OpenFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// The extension is lower-cased, so ".XPF" also saves as JSON runs; any other extension is
        /// written as RTF.
        /// </summary>
        private void SaveFile_Click(object sender, EventArgs e)
        {
            if (currentFile == null)
            {
                SaveFileAs_Click(sender, e);
                return;
            }
            string ext = Path.GetExtension(currentFile).ToLower();
            try
            {
                if (ext == ".xpf")
                {
                    SaveXpfFile(currentFile);
                }
                else
                {
                    rtb.SaveFile(currentFile, RichTextBoxStreamType.RichText);
                }
                this.Text = "XenonPad - " + Path.GetFileName(currentFile);
            }
            catch
            {
                MessageBox.Show("Cannot save file.");
            }
        }

        /// <summary>
        /// Offers .xpf as the default extension, or .rtf. currentFile is assigned before writing,
        /// so it holds the new path whether or not the write succeeds.
        /// </summary>
        private void SaveFileAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "XenonPad File (*.xpf)|*.xpf|Rich Text Format (*.rtf)|*.rtf";
                sfd.DefaultExt = "xpf";
                sfd.AddExtension = true;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    currentFile = sfd.FileName;
                    string ext = Path.GetExtension(currentFile).ToLower();
                    try
                    {
                        if (ext == ".xpf")
                        {
                            SaveXpfFile(currentFile);
                        }
                        else
                        {
                            rtb.SaveFile(currentFile, RichTextBoxStreamType.RichText);
                        }
                        this.Text = "XenonPad - " + Path.GetFileName(currentFile);
                    }
                    catch
                    {
                        MessageBox.Show("Cannot save file.");
                    }
                }
            }
        }

        /// <summary>
        /// Used by the menu and by OnShown. It returns silently for a missing path and rejects
        /// extensions other than .rtf and .xpf. After a load it sets the editor's ForeColor to the
        /// theme's text colour. An exception from LoadFile is reported with its message and leaves
        /// currentFile and the title unchanged, while LoadXpfFile reports its own errors.
        /// </summary>
        public void OpenFile(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            string ext = Path.GetExtension(filePath).ToLower();
            try
            {
                if (ext == ".rtf")
                {
                    rtb.LoadFile(filePath, RichTextBoxStreamType.RichText);
                }
                else if (ext == ".xpf")
                {
                    LoadXpfFile(filePath);
                }
                else
                {
                    MessageBox.Show("Unsupported file type.");
                    return;
                }
                currentFile = filePath;
                this.Text = "XenonPad - " + Path.GetFileName(currentFile);
                if (currentTheme == "Dark")
                    rtb.ForeColor = Color.White;
                else
                    rtb.ForeColor = Color.Black;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot open file: " + ex.Message);
            }
        }

        /// <summary>
        /// Always asks for a path, even when a file is already open; SaveXpfFile then makes that
        /// path current.
        /// </summary>
        private void SaveXpfFile_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "XenonPad File (*.xpf)|*.xpf";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    SaveXpfFile(sfd.FileName);
                }
            }
        }

        /// <summary>
        /// Loads through LoadXpfFile directly, which sets currentFile and the title itself but does
        /// not reset the text colour for the theme, as OpenFile does.
        /// </summary>
        private void OpenXpfFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "XenonPad File (*.xpf)|*.xpf";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    LoadXpfFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Walks the editor one character at a time, selecting each to read its font and colour, so
        /// the file holds one run per character and adjacent runs are never merged. Ten bold
        /// characters give ten runs, each with Bold true. Each Select raises SelectionChanged, so
        /// the toolbar follows every character as it is read, and the last character stays selected
        /// afterwards.
        /// </summary>
        private void SaveXpfFile(string path)
        {
            var doc = new Document();
            for (int i = 0; i < rtb.TextLength; i++)
            {
                rtb.Select(i, 1);
                // When SelectionFont is null, the editor's base font stands in.
                var font = rtb.SelectionFont ?? rtb.Font;
                doc.Runs.Add(new TextRun
                {
                    Text = rtb.SelectedText,
                    Bold = font.Bold,
                    Italic = font.Italic,
                    Underline = font.Underline,
                    Strikeout = font.Strikeout,
                    Color = ColorTranslator.ToHtml(rtb.SelectionColor),
                    FontName = font.FontFamily.Name,
                    FontSize = font.Size
                });
            }
            try
            {
                // On a serialization or write failure a message is shown, and currentFile keeps
                // its previous value.
                var json = JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(path, json, Encoding.UTF8);
                currentFile = path;
                this.Text = "XenonPad - " + Path.GetFileName(currentFile);
            }
            catch
            {
                MessageBox.Show("Cannot save .xpf file.");
            }
        }

        /// <summary>
        /// Rebuilds the editor from runs after clearing it. A missing font name falls back to
        /// Arial, a size of 0 or less to 12, and a missing colour to black. A malformed file, a
        /// null document or a bad colour string ends in one error message, possibly after some runs
        /// were already appended.
        /// </summary>
        private void LoadXpfFile(string path)
        {
            if (!File.Exists(path)) return;
            try
            {
                var json = File.ReadAllText(path, Encoding.UTF8);
                var doc = JsonSerializer.Deserialize<Document>(json);
                rtb.Clear();
                foreach (var run in doc.Runs)
                {
                    // Moving the caret to the end raises SelectionChanged, which first applies the
                    // toolbar's font there; the run's font is set afterwards, so the run's own
                    // formatting wins.
                    rtb.SelectionStart = rtb.TextLength;
                    rtb.SelectionLength = 0;
                    var style = FontStyle.Regular;
                    if (run.Bold) style |= FontStyle.Bold;
                    if (run.Italic) style |= FontStyle.Italic;
                    if (run.Underline) style |= FontStyle.Underline;
                    if (run.Strikeout) style |= FontStyle.Strikeout;
                    rtb.SelectionFont = new Font(run.FontName ?? "Arial", run.FontSize > 0 ? run.FontSize : 12, style);
                    rtb.SelectionColor = ColorTranslator.FromHtml(run.Color ?? "#000000");
                    // The appended text takes the font and colour just set at the insertion point.
                    rtb.AppendText(run.Text);
                }
                currentFile = path;
                this.Text = "XenonPad - " + Path.GetFileName(currentFile);
            }
            catch
            {
                MessageBox.Show("Cannot open .xpf file.");
            }
        }

        /// <summary>
        /// Recolours the form, the panel, the editor and the toolbar labels for "Dark" or "Light",
        /// and updates the menu checks. Any other name changes no colours, but it is still stored
        /// and saved.
        /// </summary>
        private void ApplyTheme(string theme)
        {
            if (theme == "Dark")
            {
                this.BackColor = Color.FromArgb(45, 45, 48);
                topPanel.BackColor = Color.FromArgb(28, 28, 28);
                rtb.BackColor = Color.FromArgb(30, 30, 30);
                rtb.ForeColor = Color.White;
                chkBold.ForeColor = chkItalic.ForeColor = chkUnderline.ForeColor = chkStrikeout.ForeColor = btnHighlight.ForeColor = Color.White;

                darkThemeItem.Checked = true;
                lightThemeItem.Checked = false;
            }
            else if (theme == "Light")
            {
                this.BackColor = SystemColors.Control;
                topPanel.BackColor = SystemColors.ControlLight;
                rtb.BackColor = Color.White;
                rtb.ForeColor = Color.Black;
                chkBold.ForeColor = chkItalic.ForeColor = chkUnderline.ForeColor = chkStrikeout.ForeColor = btnHighlight.ForeColor = Color.Black;

                darkThemeItem.Checked = false;
                lightThemeItem.Checked = true;
            }
            currentTheme = theme;
            // Saving on every call means the startup call from LoadSavedTheme also rewrites the
            // file.
            SaveThemeToFile(theme);
        }

        /// <summary>
        /// Writes JSON such as {"theme":"Dark"}, creating the folder if needed; any failure is
        /// ignored, so switching themes still works without the file.
        /// </summary>
        private void SaveThemeToFile(string theme)
        {
            try
            {
                string dir = Path.GetDirectoryName(themeFilePath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(themeFilePath, JsonSerializer.Serialize(new { theme }));
            }
            catch { /*ignore errors*/ }
        }

        /// <summary>
        /// Applies "Light" only when the file says exactly that. A missing file, a missing
        /// property, any other value, or any read or parse error, including a non-string value,
        /// gives "Dark".
        /// </summary>
        private void LoadSavedTheme()
        {
            try
            {
                if (File.Exists(themeFilePath))
                {
                    var json = File.ReadAllText(themeFilePath);
                    var root = JsonSerializer.Deserialize<JsonElement>(json);
                    if (root.TryGetProperty("theme", out var themeValue))
                    {
                        string savedTheme = themeValue.GetString();
                        ApplyTheme(savedTheme == "Light" ? "Light" : "Dark");
                        return;
                    }
                }
                ApplyTheme("Dark");
            }
            catch
            {
                ApplyTheme("Dark");
            }
        }
        /// <summary>
        /// Runs once the form is first displayed, so any message from OpenFile appears over the
        /// visible window; the startup path is cleared after one use.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!string.IsNullOrEmpty(CurrentFileForStartup) && File.Exists(CurrentFileForStartup))
            {
                OpenFile(CurrentFileForStartup);
                CurrentFileForStartup = null;
            }
        }
    }
}
