/*
 * Lets the user pick a font from the installed families, the styles each family supports and a
 * fixed list of sizes, showing the result in a sample control. The caller sets SelectedFont before
 * showing the form, or else the form's own Font is used. On load the lists are filled to match
 * that font, and the change handlers are attached only afterwards so that filling does not rebuild
 * the font. Each later change builds a new Font from the three lists and hands it to the sample,
 * and a family change first refreshes the style list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.Forms
{
    public class FontForm : Form
    {
        private UserControls.PropertiesFormHeader _header;
        private PropertyControl _fontFamilyList;
        private UserControls.FontSampleControl _sample;
        private PropertyControl _fontSizeList;
        private PropertyControl _fontStyleList;
        private System.Drawing.Text.InstalledFontCollection _installedFontCollection;
        private List<FontStyle> _availableFontStyles;
        private List<FontStyle> _allFontStyles;
        private Font _selectedFont;
        /// <summary>
        /// Sizes offered, in points. PopulateSizes rounds the starting size to one of these.
        /// </summary>
        private static float[] _sizes = new float[]
        { 
            8.0f, 9.0f, 10.0f, 11.0f, 
            12.0f, 14.0f, 16.0f, 18.0f, 
            20.0f, 22.0f, 24.0f, 26.0f, 
            28.0f, 30.0f 
        };

        # region Properties

        /// <summary>
        /// The setter also updates the sample. The constructor creates _sample, so callers may set
        /// this before the form loads.
        /// </summary>
        public Font SelectedFont
        {
            get { return _selectedFont; }
            set
            {
                _selectedFont = value;
                _sample.SelectedFont = _selectedFont;
            }
        }

        # endregion

        # region Construction and Setup

        public FontForm()
        {
            InitializeComponent();
            this.AutoScroll = true;
            AddControls();
            // Created once here and disposed in Dispose.
            _installedFontCollection = new System.Drawing.Text.InstalledFontCollection();

            // Every FontStyle enum value, which PopulateStylesFor filters per family.
            Array allStyles = Enum.GetValues(typeof(FontStyle));
            _allFontStyles = new List<FontStyle>();
            foreach (Object o in allStyles)
                _allFontStyles.Add((FontStyle)o);

            SetUpAutoScale();
        }

        /// <summary>
        /// Replaces the designer's scale base of 16 by 31 with 13 by 25, and the client size with
        /// 500 by 420. Font scaling then works from the ratio of the current font to this base.
        /// </summary>
        private void SetUpAutoScale()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(13, 25);
            this.ClientSize = new Size(500, 420);
            this.ResumeLayout();
        }

        /// <summary>
        /// Add order fixes the stacking order DoLayout uses. The 5-pixel label leaves a gap at the
        /// bottom, and the form height starts as the sum of the control heights.
        /// </summary>
        private void AddControls()
        {
            this.SuspendLayout();

            _header = new UserControls.PropertiesFormHeader();
            _header.Title = "Change Font";
            this.Controls.Add(_header);
            _sample = new UserControls.FontSampleControl();
            _sample.LabelText = "Sample";
            _sample.Title = "This is a sample, which you can change.";
            this.Controls.Add(_sample);

            _fontFamilyList = new PropertyControl();
            _fontFamilyList.Title = "Font";
            this.Controls.Add(_fontFamilyList);

            _fontStyleList = new PropertyControl();
            _fontStyleList.Title = "Style";
            this.Controls.Add(_fontStyleList);

            _fontSizeList = new PropertyControl();
            _fontSizeList.Title = "Size";
            this.Controls.Add(_fontSizeList);

            Label padding = new Label();
            padding.Height = 5;
            this.Controls.Add(padding);


            this.Height = _header.Height + _sample.Height +
                _fontFamilyList.Height + _fontStyleList.Height +
                _fontSizeList.Height + padding.Height;

            this.ResumeLayout();
        }

        /// <summary>
        /// After SetFontsIn, the header is given App.Font directly, and both happen before
        /// Populate.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            App.SetFontsIn(this, App.Font, _header);
            _header.Font = App.Font;
            Populate();

            this.CancelButton = _header.CancelButton;

            // Handlers attach only after Populate has set the initial selections.
            _fontFamilyList.SelectedValueChanged +=
                new EventHandler(_fontFamilyList_SelectedValueChanged);
            _fontStyleList.SelectedValueChanged +=
                new EventHandler(_fontStyleList_SelectedValueChanged);
            _fontSizeList.SelectedValueChanged +=
                new EventHandler(_fontSizeList_SelectedValueChanged);
        }

        private void _fontSizeList_SelectedValueChanged(object sender, EventArgs e)
        {
            this.SelectedFont = MakeSelectedFont();
        }

        private void _fontStyleList_SelectedValueChanged(object sender, EventArgs e)
        {
            this.SelectedFont = MakeSelectedFont();
        }

        private void _fontFamilyList_SelectedValueChanged(object sender, EventArgs e)
        {
            FontFamily ff = GetSelectedFamily();

            PopulateStylesFor(ff);

            this.SelectedFont = MakeSelectedFont();
        }

        /// <summary>
        /// Looks the chosen name up among the installed families. If none matches, the current
        /// font's family is kept.
        /// </summary>
        private FontFamily GetSelectedFamily()
        {
            string fontFamilyName = (string)_fontFamilyList.SelectedItem;
            foreach (FontFamily ff in _installedFontCollection.Families)
                if (ff.Name == fontFamilyName)
                    return ff;
            return this.SelectedFont.FontFamily;
        }

        private void _header_Cancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void _header_Save(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        # endregion

        # region Layout

        /// <summary>
        /// The first control keeps its own Top, and each later one goes below the previous one with
        /// 10 pixels between them. Widths are the client width less 10. Example: a header at 0 with
        /// height 60 puts the next control at 70. The first control is left out of the tab order.
        /// </summary>
        private void DoLayout()
        {
            if (this.Controls.Count == 0)
                return;

            int PADDING = 10;
            int tabIndex = 0;
            int top = this.Controls[0].Top;

            this.SuspendLayout();
            for (int i = 0; i < this.Controls.Count; i++)
            {
                Control c = this.Controls[i];
                c.Width = this.ClientSize.Width - 10;
                if (i > 0)
                {
                    c.Top = top;
                    c.TabStop = true;
                    c.TabIndex = tabIndex++;
                }
                c.Visible = true;
                top += c.Height + PADDING;
            }
            this.ResumeLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        # endregion

        # region Populate

        private void Populate()
        {
            _header.Save += _header_Save;
            _header.Cancel += _header_Cancel;

            // A null SelectedFont falls back to the form's Font as it stands after OnLoad has set
            // fonts.
            if (this.SelectedFont == null)
                this.SelectedFont = this.Font;

            this._sample.SelectedFont = this.SelectedFont;

            PopulateFontFamilies();
            PopulateStylesFor(this.SelectedFont.FontFamily);
            PopulateSizes();
        }

        private void PopulateFontFamilies()
        {
            if (_installedFontCollection == null)
                return;

            if (_fontFamilyList == null)
                return;

            FontFamily[] families = _installedFontCollection.Families;
            List<string> list = new List<string>();
            foreach (FontFamily ff in families)
                list.Add(ff.Name);

            _fontFamilyList.Items = list;
            if (this.SelectedFont != null)
            {
                _fontFamilyList.SelectedItem = this.SelectedFont.FontFamily.Name;
            }
        }

        /// <summary>
        /// Keeps the FontStyle values this family supports, in enum order.
        /// </summary>
        private void PopulateStylesFor(FontFamily ff)
        {
            _availableFontStyles = new List<FontStyle>();

            foreach (FontStyle style in _allFontStyles)
                if (ff.IsStyleAvailable(style))
                    _availableFontStyles.Add(style);

            _fontStyleList.Items = _availableFontStyles;
            // A style the family lacks gives way to the first style it has.
            _fontStyleList.SelectedItem = ff.IsStyleAvailable(this.SelectedFont.Style) ? this.SelectedFont.Style : _availableFontStyles[0];
        }

        /// <summary>
        /// Picks the first listed size at or above the font's size, or the largest size for
        /// anything over 30. Example: 13 pt gives 14, 8.25 gives 9 and 36 gives 30.
        /// </summary>
        private void PopulateSizes()
        {
            _fontSizeList.Items = _sizes;
            float nearestSize = this.SelectedFont.SizeInPoints;
            if (nearestSize > _sizes[_sizes.Length - 1])
            {
                nearestSize = _sizes[_sizes.Length - 1];
            }
            else
            {
                for (int i = 0; i < _sizes.Length; i++)
                {
                    if (_sizes[i] >= nearestSize)
                    {
                        nearestSize = _sizes[i];
                        break;
                    }
                }
            }

            _fontSizeList.SelectedItem = nearestSize;
        }

        /// <summary>
        /// The casts need the lists to hold a FontStyle and a float. A new Font is built on each
        /// call.
        /// </summary>
        private Font MakeSelectedFont()
        {
            FontFamily ff = GetSelectedFamily();
            FontStyle style = (FontStyle) this._fontStyleList.SelectedItem;
            float size = (float) this._fontSizeList.SelectedItem;

            return new Font(ff, size, style);
        }

        # endregion

        #region Designer Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            // Releases the font collection created in the constructor.
            if (disposing && (_installedFontCollection != null))
                _installedFontCollection.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FontForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(741, 581);
            this.ControlBox = false;
            this.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.Name = "FontForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Font";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
