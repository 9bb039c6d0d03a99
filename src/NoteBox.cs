/*
 * A multiline RichTextBox with a right-click menu for editing, bold and italic, bulleted and
 * numbered lists and a time stamp, whose Text property reads and writes a small HTML subset
 * instead of plain text. Reading walks every character through the selection and emits b and i
 * tags where the font changes. Writing clears the box and feeds the markup to the recursive Parse,
 * which appends text and switches bold or italic as tags open and close. The list commands and the
 * Return key edit line prefixes through private line helpers that count '\n' in base.Text.
 * GetHTML, the Return-key renumbering and the list commands set the static _Paint flag to false
 * first and back to true after, which holds back WM_PAINT and SelectionChanged in between.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using EldeTec.Forms;

namespace EldeTec
{
    public class NoteBox : RichTextBox
    {
    	const short WM_PAINT = 0x000f;		// Windows message to paint the window
    	
    	/// <summary>
    	/// Static, so while one NoteBox has it off, painting and SelectionChanged are also held
    	/// back in every other NoteBox until it is set back to true.
    	/// </summary>
    	public static bool _Paint = true;	// controls whether or not we will allow painting

    	/// <summary>
    	/// Kept as fields so the Opening handler can enable and check them each time the menu is
    	/// shown.
    	/// </summary>
    	ToolStripMenuItem cut,
    		copy,
    		paste,
    		undo,
    		selectAll,
    		timeDate,
    		boldMenuItem,
    		italicMenuItem,
    		numberedListMenuItem,
    		bulletListMenuItem;
    	
    	/// <summary>
    	/// Four spaces written per list level by Parse and before new list items; the list commands
    	/// treat content indented by more than this as already indented and add only the marker.
    	/// </summary>
    	const string LEADER = "    ";

        ContextMenuStrip menu;

        /// <summary>
        /// Builds the context menu in groups split by separators, wires each item to its handler
        /// and hooks Opening so item states are refreshed before each display.
        /// </summary>
        public NoteBox()
        {
            undo = new ToolStripMenuItem("&Undo");
            selectAll = new ToolStripMenuItem("Select &All");
            timeDate = new ToolStripMenuItem("Time/&Date", Properties.Resources.Time);

            cut = new ToolStripMenuItem("Cu&t", Properties.Resources.Cut);
            copy = new ToolStripMenuItem("&Copy", Properties.Resources.Copy);
            paste = new ToolStripMenuItem("&Paste", Properties.Resources.Paste);

            boldMenuItem = new ToolStripMenuItem("&Bold", Properties.Resources.boldhs);
            italicMenuItem = new ToolStripMenuItem("&Italic", Properties.Resources.ItalicHS);
            numberedListMenuItem = new ToolStripMenuItem("&Ordered List", Properties.Resources.List_NumberedHS);
            bulletListMenuItem = new ToolStripMenuItem("Bullet &List", Properties.Resources.List_BulletsHS);

            menu = new ContextMenuStrip();

            menu.Items.Add(undo);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(cut);
            menu.Items.Add(copy);
            menu.Items.Add(paste);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(boldMenuItem);
            menu.Items.Add(italicMenuItem);
            menu.Items.Add(numberedListMenuItem);
            menu.Items.Add(bulletListMenuItem);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(selectAll);
            menu.Items.Add(timeDate);

            this.ContextMenuStrip = menu;

			cut.Click += new EventHandler(cut_Click);
			copy.Click += new EventHandler(copy_Click);
			paste.Click += new EventHandler(paste_Click);
			undo.Click += new EventHandler(undo_Click);
			selectAll.Click += new EventHandler(selectAll_Click);
            timeDate.Click += new EventHandler(timeDate_Click);

			boldMenuItem.Click += new EventHandler(boldMenuItem_Click);
			italicMenuItem.Click += new EventHandler(italicMenuItem_Click);
			numberedListMenuItem.Click += new EventHandler(numberedListMenuItem_Click);
			bulletListMenuItem.Click += new EventHandler(bulletListMenuItem_Click);

            menu.Opening += new System.ComponentModel.CancelEventHandler(opening);

            this.Multiline = true;
        }

		void bulletListMenuItem_Click(object sender, EventArgs e)
		{
			StartBulletedList();
		}
		
		void numberedListMenuItem_Click(object sender, EventArgs e)
		{
			StartNumberedList();
		}

		void italicMenuItem_Click(object sender, EventArgs e)
		{
			ToggleItalic();
		}
		
		void boldMenuItem_Click(object sender, EventArgs e)
		{
			ToggleBold();
		}

        void paste_Click(object sender, EventArgs e)
        {
            Paste();
        }

        void copy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        void cut_Click(object sender, EventArgs e)
        {
            Cut();
        }
        
        /// <summary>
        /// Builds a new font from the current family and size with bold flipped and italic kept.
        /// SelectionFont is null when the selection spans more than one font, and then nothing
        /// changes; ToggleItalic works the same way for italic.
        /// </summary>
        public void ToggleBold() 
	    {
		    if (SelectionFont != null) 
		    {
			    Font cur = SelectionFont;
			    FontStyle style;
			    if (cur.Bold) 
			    {
				    style = cur.Italic ? FontStyle.Italic : FontStyle.Regular;
			    } 
			    else 
			    {
				    style = cur.Italic ? (FontStyle.Italic | FontStyle.Bold) : FontStyle.Bold;
			    }
			    SelectionFont = new Font(cur.FontFamily, cur.Size, style);
		    }
	    }

        /// <summary>
        /// Sets rather than toggles and does nothing when the font already matches, so Parse can
        /// call it with the wanted state whenever a tag opens or closes; Italic(bool) is the same
        /// for italic.
        /// </summary>
        public void Bold(bool bold) 
	    {
		    Font f = SelectionFont;
		    if (f != null && f.Bold != bold) 
		    {
			    FontStyle style = SelectionFont.Italic ? FontStyle.Italic : FontStyle.Regular;
			    if (bold) 
			    {
				    style |= FontStyle.Bold;
			    }
			    SelectionFont = new Font(f.FontFamily, f.Size, style);
		    }
	    }

        public void Italic(bool italic) 
	    {
		    Font f = SelectionFont;
		    if (f != null && f.Italic != italic) 
		    {
			    FontStyle style = SelectionFont.Bold ? FontStyle.Bold : FontStyle.Regular;
			    if (italic) 
			    {
				    style |= FontStyle.Italic;
			    }
			    SelectionFont = new Font(f.FontFamily, f.Size, style);
		    }
	    }
        
		public void ToggleItalic() 
	    {
		    if (SelectionFont != null) {
			    Font cur = SelectionFont;
			    FontStyle style;
			    if (SelectionFont.Italic) {
				    style = SelectionFont.Bold ? FontStyle.Bold : FontStyle.Regular;
			    } else {
				    style = SelectionFont.Bold ? (FontStyle.Italic | FontStyle.Bold) : FontStyle.Italic;
			    }
			    SelectionFont = new Font(cur.FontFamily, cur.Size, style);
		    }
	    }

        /// <summary>
        /// Withheld while _Paint is false, so the per-character Select calls in GetHTML and the
        /// list edits raise no SelectionChanged events.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            if (_Paint)
                base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Undo is enabled only when there is something to undo, Select All only for non-empty
        /// text, and Bold/Italic are checked from the selection font, left unchecked when the
        /// selection mixes fonts.
        /// </summary>
        void opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            undo.Enabled = CanUndo;
            selectAll.Enabled = TextLength > 0;

            boldMenuItem.Checked = SelectionFont != null && SelectionFont.Bold;
            italicMenuItem.Checked = SelectionFont != null && SelectionFont.Italic;
        }

        /// <summary>
        /// Replaces the selection, or inserts at the caret, the short time, a space and the short
        /// date in the current culture's formats.
        /// </summary>
        void timeDate_Click(object sender, EventArgs e)
        {
            SelectedText = DateTime.Now.ToShortTimeString() + " " + DateTime.Now.ToShortDateString();
        }

        void selectAll_Click(object sender, EventArgs e)
        {
            SelectAll();
        }

        void undo_Click(object sender, EventArgs e)
        {
            Undo();
        }

	    /// <summary>
	    /// Gets/sets contents as html text.
	    /// </summary>
	    public string Text 
	    {
            // Reading rebuilds markup from the formatting of each character and writing replaces
            // the whole content, so code in this class that needs the raw characters uses
            // base.Text instead.
            get { return GetHTML(); }
            set { PutHTML(value); }
        }

#region HTML Support
        /**
		 * Gets contents in HTML formatted string
		 */
	    private string GetHTML() 
	    {
            // Hold the style of the previous character, so tags are written only where the style
            // changes.
            bool bold = false;
            bool italic = false;

            // The caller's selection is saved because the loop selects each character in turn; it
            // is restored before returning.
            int selectionStart = SelectionStart;
            int selectionLength = SelectionLength;

			// Painting and SelectionChanged stay off while the selection jumps one character at a
			// time.
			_Paint = false;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < base.Text.Length; ++i) 
            {
                // Selecting one character makes SelectionFont report that character's font.
                Select(i, 1);
                char ch = base.Text[i];

                // Tab, newline, carriage return and the ranges 0x20–0xD7FF and 0xE000–0xFFFD are
                // kept; anything else, including each half of a surrogate pair, becomes '.', so
                // one character outside the Basic Multilingual Plane turns into two dots.
                if (ch == '\t' || ch == '\n' || ch == '\r' ||
                    (ch >= 0x20 && ch <= 0xD7FF) ||
                    (ch >= 0xE000 && ch <= 0xFFFD)) 
                {
                }
                else
                {
                    ch = '.';
                }

                // A null SelectionFont falls back to the control's own Font.
                Font selFont = SelectionFont;
                if (selFont == null) 
                {
                    selFont = Font;
                }

                // Opening tags are written b before i and closing tags i before b: "a" in bold
                // followed by "b" in bold italic gives <b>a<i>b</i></b> once the tags still open
                // after the loop are closed.
                if (selFont.Bold && !bold) 
                {
                    sb.Append("<b>");
                }
                if (selFont.Italic && !italic) 
                {
                    sb.Append("<i>");
                }
                if (italic && !selFont.Italic) 
                {
                    sb.Append("</i>");
                }
                if (bold && !selFont.Bold) 
                {
                    sb.Append("</b>");
                }

                bold = selFont.Bold;
                italic = selFont.Italic;

                sb.Append(ch);
            }

            // Styles still on after the last character are closed here, italic first.
            if (italic) 
            {
                sb.Append("</i>");
            }
            if (bold) 
            {
                sb.Append("</b>");
            }

            SelectionStart = selectionStart;
            SelectionLength = selectionLength;

			_Paint = true;

            return sb.ToString();
        }
        
	    /// <summary>
	    /// Recursive reader of the markup: plain text is appended at the end of the box, and an
	    /// opening b, i, ul, ol or li tag makes it call itself from just past the '&gt;' with that
	    /// tag as startTag. The matching closing tag makes the inner call return the index just
	    /// after it, and the outer call resumes there; -1 means the input ran out and stops each
	    /// caller's loop in turn. Example: "a&lt;b&gt;c&lt;/b&gt;d" appends "a", the inner call
	    /// appends "c" and returns 9, and the outer call appends "d".
	    /// </summary>
	    int Parse(string html, int startIndex, string startTag, bool startBold, bool startItalic, int startIndent, int startLineCount) 
	    {
		    if (string.IsNullOrEmpty(html))
		    {
			    return -1;
		    }

		    bool bold = startBold;
		    bool italic = startItalic;
		    int indent = startIndent;
		    int lineCount = startLineCount;

		    // Each pass copies the text before the next '<', then handles the tag that starts
		    // there.
		    int firstTagIndex = html.IndexOf('<', startIndex);
		    while (startIndex >= 0 && firstTagIndex >= 0) 
		    {
			    string nonTagStr = html.Substring(startIndex, firstTagIndex - startIndex);
			    AppendText(nonTagStr);
			    int nextTagCloseIndex = html.IndexOf('>', firstTagIndex);
			    if (nextTagCloseIndex > firstTagIndex + 1) 
			    {
				    string tag = html.Substring(firstTagIndex + 1, nextTagCloseIndex - firstTagIndex - 1);
				    if (tag.ToLowerInvariant().StartsWith("a href=")) 
				    {
					    // The address is read from firstTagIndex + 9 up to the next double quote,
					    // which matches the form <a href=" with one space and a double quote.
					    int strIdx = firstTagIndex + 9;
					    int endIdx = html.IndexOf('"', strIdx);
					    string href = html.Substring(strIdx, endIdx - strIdx);
					    AppendText(href);

					    // Parsing resumes after the next "a>" in either case, so the link's inner
					    // text is dropped and only the address is shown; a link never closed ends
					    // the text.
					    int linkEnd = html.IndexOf("a>", strIdx, StringComparison.OrdinalIgnoreCase);
					    startIndex = linkEnd < 0 ? -1 : linkEnd + 2;
				    } 
				    else 
				    {
					    // Names match only all-lower or all-upper, so mixed case such as "Li", or
					    // a tag with attributes, falls to default.
					    switch (tag) 
					    {
						    case "b":
						    case "B":
							    // Bold is switched on before recursing so the inner text is
							    // appended in bold, and off again once the inner call has returned
							    // at the closing tag.
							    Bold(true);
							    bold = true;
							    int newIndex1 = Parse(html, nextTagCloseIndex+1, "b", bold, italic, indent, lineCount);
							    bold = false;
							    Bold(bold);
							    startIndex = newIndex1;
							    break;
						    case "i":
						    case "I":
							    Italic(true);
							    italic = true;
							    int newIndex2 = Parse(html, nextTagCloseIndex+1, "i", bold, italic, indent, lineCount);
							    italic = false;
							    Italic(italic);
							    startIndex = newIndex2;
							    break;
						    case "/b":
						    case "/B":
							    // A closing b inside the call that opened it ends that call; any
							    // other one just turns bold off and scanning continues.
							    if (startTag == "b") 
							    {
								    return nextTagCloseIndex+1;
							    }
							    Bold(false);
							    bold = false;
							    startIndex = nextTagCloseIndex+1;
							    break;
						    case "/i":
						    case "/I":
							    if (startTag == "i") 
							    {
								    return nextTagCloseIndex+1;
							    }
							    Italic(false);
							    italic = false;
							    startIndex = nextTagCloseIndex+1;
							    break;
						    // A list starts on a new line and its entries are one level deeper; a
						    // line break follows the closing tag unless the input ended inside the
						    // list. "<ul><li>x</li></ul>" gives "\r\n\r\n    • x\r\n".
						    case "ul":
						    case "UL":
							    AppendText("\r\n");
							    int newIndex3 = Parse(html, nextTagCloseIndex+1, "ul", bold, italic, indent+1, lineCount);
							    startIndex = newIndex3;
							    if (newIndex3 < 0) 
							    {
								    break;
							    }
							    AppendText("\r\n");
							    break;
						    case "/ul":
						    case "/UL":
							    if (startTag == "ul") 
							    {
								    return nextTagCloseIndex+1;
							    }
							    // An entry left open ends with its list, which reads the tag again.
							    if (startTag == "li") 
							    {
								    return firstTagIndex;
							    }
							    startIndex = nextTagCloseIndex+1;
							    break;
						    case "ol":
						    case "OL":
							    AppendText("\r\n");
							    int newIndex4 = Parse(html, nextTagCloseIndex+1, "ol", bold, italic, indent+1, lineCount);
							    startIndex = newIndex4;
							    if (newIndex4 < 0) 
							    {
								    break;
							    }
							    AppendText("\r\n");
							    break;
						    case "/ol":
						    case "/OL":
							    if (startTag == "ol") 
							    {
								    return nextTagCloseIndex+1;
							    }
							    if (startTag == "li") 
							    {
								    return firstTagIndex;
							    }
							    startIndex = nextTagCloseIndex+1;
							    break;
						    case "li":
						    case "LI":
							    // An entry left open ends where the next one starts.
							    if (startTag == "li") 
							    {
								    return firstTagIndex;
							    }
							    // Each entry starts a new line with one LEADER per level; inside
							    // ul it gets "• ", otherwise the counter of the calling level is
							    // raised and written, so an ol at the top numbers its entries 1.,
							    // 2., 3. The entry's body is parsed one level deeper with startTag
							    // "li".
							    AppendText("\r\n");
							    for (int i = 0; i < indent; ++i) 
							    {
								    AppendText(LEADER);
							    }
							    if (startTag == "ul") 
							    {
								    AppendText("• ");
							    } 
							    else 
							    {
								    AppendText((++lineCount).ToString());
								    AppendText(". ");
							    }
							    startIndex = Parse(html, nextTagCloseIndex+1, "li", bold, italic, indent+1, lineCount);
							    break;
						    case "/li":
						    case "/LI":
							    if (startTag == "li") 
							    {
								    return nextTagCloseIndex+1;
							    }
							    startIndex = nextTagCloseIndex+1;
							    break;
						    // Unknown tags are not dropped: only '<' is written here, and the rest
						    // of the tag, '>' included, is copied as text on the next pass.
						    default:
							    AppendText("<");
							    startIndex = firstTagIndex + 1;
							    break;
					    }
				    }
			    } 
			    else 
			    {
				    // Reached for "<>" or a '<' with no later '>', since then nextTagCloseIndex is
				    // at most firstTagIndex + 1; the '<' is written as text and scanning resumes
				    // one character later.
				    AppendText("<");
				    startIndex = firstTagIndex + 1;
			    }

			    // Once the position is -1 or past the end, no further '<' is searched and the loop
			    // ends.
			    if (startIndex >= 0 && startIndex < html.Length) 
			    {
				    firstTagIndex = html.IndexOf('<', startIndex);
			    } 
			    else 
			    {
				    firstTagIndex = -1;
			    }
		    }
		    // Text after the last tag is copied, unless an inner call has already consumed the
		    // input.
		    if (startIndex >= 0 && startIndex < html.Length) 
		    {
			    AppendText(html.Substring(startIndex));
		    }

		    return -1;
	    }

	    public void PutHTML(string html) 
	    {
		    // Replaces the whole content; AddHTML appends instead. Under Mono, styles given
		    // before the box has its window are lost when it gets one, so it gets one first.
		    if (!IsHandleCreated)
			    CreateHandle();
		    Clear();
		    AddHTML(html);
	    }

	    public void AddHTML(string html) 
	    {
		    if (string.IsNullOrEmpty(html)) 
		    {
			    return;
		    }

		    // Parsing starts outside any tag, with no style, no indent and the counter at zero;
		    // the returned index is not needed.
		    Parse(html, 0, "", false, false, 0, 0);
	    }

	    public static string HTML2RTF(string html) 
	    {
		    return html;
	    }

	    /// <summary>
	    /// '&amp;' is replaced first so the '&amp;' of the entities added afterward is not escaped
	    /// again: "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
	    /// </summary>
	    private static string Escape(string st) 
	    {
		    st = st.Replace("&", "&amp;");
		    st = st.Replace("<", "&lt;");
		    st = st.Replace(">", "&gt;");

		    return st;
	    }

	    /// <summary>
	    /// Turns a restricted RTF string into HTML inside pre: text between control words is
	    /// escaped and copied, a backslash before '{', '}' or '\' yields that character, and cf, fs
	    /// and par are consumed without output; any other control word throws ArgumentException
	    /// naming it and the text before it. Example: "hi\par there" gives
	    /// "&lt;html&gt;&lt;pre&gt;&lt;span color=black&gt;hithere&lt;/pre&gt;&lt;/html&gt;".
	    /// </summary>
	    public static string RTF2HTML(string rtf) 
	    {
		    StringBuilder buff = new StringBuilder();
		    buff.Append("<html><pre>");
		    buff.Append("<span color=black>");

		    int pos = 0;
		    while (pos < rtf.Length) 
		    {
			    // The lazy pattern matches from pos up to and including the next backslash; with
			    // no backslash left the Length is 0, the loop stops and the rest is escaped after
			    // it.
			    Regex re = new Regex(@"(.*?)\\", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			    Match mm = re.Match(rtf, pos);
			    if (mm.Length == 0) 
			    {
				    break;
			    }
			    string plainText = mm.Groups[1].ToString();
			    buff.Append(Escape(plainText));
			    // pos now points at the character after the backslash.
			    pos += mm.Length;
			    char c = rtf[pos];
			    switch (c) 
			    {
                    case '{':
                    case '}':
                    case '\\':
                        buff.Append(c);
                        pos++;
                        continue;
			    }
			    // A control word right after the backslash is letters followed by an optional
			    // number and an optional space, such as "fs20 ".
			    re = new Regex(@"\G([\{a-z]+)([0-9]*) ?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			    mm = re.Match(rtf, pos);
			    string cmd = mm.Groups[1].ToString();
			    string arg = mm.Groups[2].ToString();
                // Only cf, fs and par are accepted, and the whole match, including any trailing
                // space, is skipped.
                if (cmd == "cf" || cmd == "fs" || cmd == "par")
                {

                }
                else
                {
                    throw new ArgumentException("Unrecognized control word '" + cmd + arg +
                                                "'after:" + plainText);
                }
			    pos += mm.Length;
		    }
		    buff.Append(Escape(rtf.Substring(pos)));

		    buff.Append("</pre></html>");
		    return buff.ToString();
	    }

        /// <summary>
        /// While _Paint is false WM_PAINT is answered with a zero result without calling the base
        /// handler, so the window is not redrawn during batch edits; every other message goes to
        /// the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
        	if (m.Msg == WM_PAINT) 
        	{
        		// paint
        		if (_Paint) 
        		{
	        		base.WndProc(ref m);
        		}
        		else 
        		{
        			m.Result = IntPtr.Zero;
        		}
        	} 
        	else 
        	{
				base.WndProc(ref m);
        	}
        }
#endregion

		/// <summary>
		/// Set by OnPreviewKeyDown after it has inserted a list line break itself, and read by the
		/// next key press.
		/// </summary>
		bool killReturn;
		
		/// <summary>
		/// When the key press right after such an insertion is the Return character, it is marked
		/// handled and a Backspace keystroke is queued with SendKeys; the flag is cleared on every
		/// key press, so only that one press is affected.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (killReturn && e.KeyChar == '\r') {
				SendKeys.Send("{BACKSPACE}");
				e.Handled = true;
			}
			
			killReturn = false;
			
			base.OnKeyPress(e);
		}
		
		/// <summary>
		/// Logical line of the caret: 0 for empty or single-line text, and -1 when the current
		/// line's first character index lies outside the text.
		/// </summary>
		int GetCurrentLineIndex()
		{
			if (TextLength <= 0)
				return 0;
			
			if (Lines.Length <= 1)
				return 0;
				
			int cur = GetFirstCharIndexOfCurrentLine();
			
			if (cur < 0 || cur >= TextLength)
				return -1;
					
			return GetLogicalLineFromCharIndex(cur);			
		}
		
		/// <summary>
		/// Text of the caret's line taken from Lines, or an empty string when the text is empty or
		/// the line cannot be located.
		/// </summary>
		string GetCurrentLine()
		{
			if (TextLength <= 0)
				return string.Empty;

			// With a single line the whole content is the current line.
			if (Lines.Length <= 1)
				return base.Text;
				
			int cur = GetFirstCharIndexOfCurrentLine();
			
			if (cur < 0 || cur >= TextLength)
				return string.Empty;
					
			int line = GetLogicalLineFromCharIndex(cur);
			if (line < 0 || line >= Lines.Length)
				return string.Empty;
				
			return Lines[line];
		}
		
		/// <summary>
		/// True when the first non-whitespace character is '•', so indented bullets count too.
		/// </summary>
		bool IsBulleted(string line)
		{
			if (string.IsNullOrEmpty(line))
				return false;
	
			string str = line.Trim();
			
			if (string.IsNullOrEmpty(str))
				return false;  

			return str[0] == '•';
		}
		
		/// <summary>
		/// Number before the first '.' of the trimmed line, or -1: "  3. item" gives 3, while ".5"
		/// and "abc. x" give -1. int.TryParse also takes a sign, so "-2. x" gives -2, which
		/// OnPreviewKeyDown rejects by requiring a positive value.
		/// </summary>
		int LineNumber(string line)
		{
			string str = line.Trim();
			int idx = str.IndexOf('.');
			
			if (idx < 1)
				return -1; 
				
			int number;
			
			if (!int.TryParse(str.Substring(0, idx), out number))
				return -1;

			return number;
		}
		
		/// <summary>
		/// Leading spaces and tabs of the line, used so the next numbered entry is indented like
		/// the current one.
		/// </summary>
		string GetIndent(string line)
		{
			int len = line.Length - line.TrimStart(" \t".ToCharArray()).Length;
			
			if (len > 0)
				return line.Substring(0, len);
				
			return "";
		}
		
		/// <summary>
		/// Index of the first character that is not a space or tab, or -1 for an empty or blank
		/// line: "    • x" gives 4.
		/// </summary>
		int ContentStart(string line)
		{
			int contentLen = line.TrimStart(" \t".ToCharArray()).Length;
			
			if (contentLen < 1)
				return -1;
				
			return line.Length - contentLen;
		}
		
		/// <summary>
		/// On Return in a list line, inserts the next entry's line break and prefix itself, marks
		/// the key as not an input key and sets killReturn; other keys, and Return in plain lines,
		/// reach the base handler. With no text at all it returns before the base handler is
		/// called.
		/// </summary>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			if (TextLength <= 0)
				return;
			
			if (e.KeyCode == Keys.Return)
			{
				string line = GetCurrentLine();
				
				if (IsBulleted(line))
				{
					// The new line copies everything before the bullet, so it keeps the same
					// indent.
					int bulletIdx = line.IndexOf('•');
					StringBuilder sb = new StringBuilder("\r\n");
					if (bulletIdx > 0)
						sb.Append(line.Substring(0, bulletIdx));
					sb.Append("• ");
					SelectedText = sb.ToString();
					
					e.IsInputKey = false;
					killReturn = true;
					return;
				}
				
				// A line whose text before its first '.' is a positive number continues with the
				// same indent and the next number.
				int number = LineNumber(line);
				if (number > 0)
				{
					StringBuilder sb = new StringBuilder("\r\n");
					sb.Append(GetIndent(line));
					sb.Append(++number);
					sb.Append(". ");
					SelectedText = sb.ToString();
					
					// Following lines that now repeat the inserted number are renumbered until one
					// does not match. Example: lines "1. a" and "2. b" with the caret after "a":
					// "2. " is inserted, the old "2. b" equals 2 and becomes "3. b", and the loop
					// stops at the end.
					if (TextLength > 0 && GetCurrentLineIndex() >= 0)
					{
						_Paint = false;
						
						int selStart = SelectionStart;
						for (int i = GetCurrentLineIndex() + 1; i < Lines.Length; i++)
						{
							if (LineNumber(Lines[i]) != number)
								break;
							
							// The first digit and the first '.' are searched from the line start
							// in base.Text, and the digits up to the dot are replaced.
							int lineStart = GetFirstCharIndexFromLogicalLine(i);
							int dotIdx = base.Text.IndexOf('.', lineStart);
							int digitIdx = base.Text.IndexOfAny("0123456789".ToCharArray(), lineStart);
							Select(digitIdx, dotIdx - digitIdx);
							SelectedText = (++number).ToString();
						}
						SelectionStart = selStart;
						
						_Paint = true;
					}
					
					e.IsInputKey = false;
					killReturn = true;
					return;
				}
			}
			
			base.OnPreviewKeyDown(e);
		}
		
		/// <summary>
		/// With no content it writes two blank lines and one indented bullet. If the first
		/// non-empty selected line starts with '•', bullets are removed from every selected line;
		/// if it starts with digits, the numbers are stripped and bullets put in their place;
		/// otherwise two blank lines are inserted above and each selected line gets a bullet.
		/// </summary>
		public void StartBulletedList()
		{
			if (string.IsNullOrEmpty(Text))
			{
				Text = "\r\n\r\n" + LEADER + "• ";
				return;
			}
			
			// First and last logical lines touched by the selection.
			int index = GetLogicalLineFromCharIndex(SelectionStart); 
			int lastIndex = GetLogicalLineFromCharIndex(SelectionStart + SelectionLength);

			// Empty lines at the start of the selection are skipped, but index never passes
			// lastIndex.
			for (int i = index; i < lastIndex; i++)
			{
				if (!string.IsNullOrEmpty(Lines[i]))
					break;
				index++;
			}

			bool startNew = true;
			
			string line = Lines[index];
			
			bool handled = false;
			
			if (!string.IsNullOrEmpty(line))
			{
				int curIdx = ContentStart(line);
				
				if (curIdx >= 0)
				{
					
					if (line.Substring(curIdx, 1) == "•")
					{
						_Paint = false;
						
						handled = true;
						
						for (int i = index; i <= lastIndex; i++)
						{
							if (!string.IsNullOrEmpty(Lines[i]) && (curIdx = ContentStart(Lines[i])) >= 0)
							{
								// "• " is removed when the bullet is followed by a space,
								// otherwise just the bullet.
								if (Lines[i].Substring(curIdx).StartsWith("• ", StringComparison.Ordinal))
								{
									Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 2);
									SelectedText = "";
								}
								else if (Lines[i].Substring(curIdx, 1) == "•")
								{
									Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 1);
									SelectedText = "";
								}
							}	
						}
						
						_Paint = true;
					}		
					else
					{
						int num;
						// Each selected line loses its leading digits and then a '.' right after
						// them; startNew is cleared so no blank lines go in before the bullets.
						// Example: "    1. item" becomes "     item", and the step below inserts
						// "• " at index 5.
						if (NumericLength(line.Substring(curIdx)) >= 1)
						{
							startNew = false;
							
							_Paint = false;
							
							for (int i = index; i <= lastIndex; i++)
							{
								if (!string.IsNullOrEmpty(Lines[i]) && (curIdx = ContentStart(Lines[i])) >= 0)
								{
									if ((num = NumericLength(Lines[i].Substring(curIdx))) >= 1)
									{
										Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, num);
										SelectedText = "";
										
										Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 1);
										
										if (SelectedText == ".")
											SelectedText = "";
									}
								}
							}
							
							_Paint = true;
						}
					}
				}
			}
			
			if (!handled)
			{
				_Paint = false;
				
				// A new list is set apart from the text above by two blank lines inserted at the
				// start of its first line, which moves every selected line down by two.
				if (startNew)
				{
					Select(GetFirstCharIndexFromLogicalLine(index), 0);
					SelectedText = "\r\n\r\n";

					lastIndex += 2;
					index += 2;
				}

				// Content indented more than LEADER gets only "• ", less or equal gets LEADER + "•
				// ", and a blank line is replaced by LEADER + "• ": "x" becomes "    • x", while
				// "x" indented by six spaces becomes "      • x".
				for (int i = index; i <= lastIndex; i++) 
				{
					int curIdx = ContentStart(Lines[i]);
					if (curIdx >= 0)
					{
						Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 0);
						SelectedText = curIdx > LEADER.Length ? "• " : LEADER + "• ";
					}
					else
					{
						Select(GetFirstCharIndexFromLogicalLine(i), Lines[i].Length);
						SelectedText = LEADER + "• ";
					}
					SelectionLength = 0; 
				}
				
				_Paint = true;
			}
		}
		
		/// <summary>
		/// Length of the run of ASCII digits at the start of str: "12. a" gives 2, "a1" gives 0.
		/// </summary>
		int NumericLength(string str)
		{
			const string numbers = "0123456789";
			
			for (int i = 0; i < str.Length; i++)
			{
				if (numbers.IndexOf(str[i]) < 0)
					return i;
			}
			
			return str.Length;
		}
		
		/// <summary>
		/// Counterpart of StartBulletedList: a first line starting with digits turns numbering off
		/// for the selected lines, a bulleted first line has its bullets replaced by numbers
		/// without extra blank lines, and other text gets two blank lines above and numbers from 1.
		/// </summary>
		public void StartNumberedList()
		{
			if (string.IsNullOrEmpty(Text))
			{
				Text = "\r\n\r\n" + LEADER + "1. ";
				return;
			}
			
			int index = GetLogicalLineFromCharIndex(SelectionStart); 
			int lastIndex = GetLogicalLineFromCharIndex(SelectionStart + SelectionLength);
		
			for (int i = index; i < lastIndex; i++)
			{
				if (!string.IsNullOrEmpty(Lines[i]))
					break;
				index++;
			}
			
			bool startNew = true;
			
			string line = Lines[index];
			
			bool handled = false;
			
			if (!string.IsNullOrEmpty(line))
			{
				int curIdx = ContentStart(line);
				
				if (curIdx >= 0)
				{
					int num;
					
					if (NumericLength(line.Substring(curIdx)) >= 1)
					{
						handled = true;
						
						_Paint = false;
						
						for (int i = index; i <= lastIndex; i++)
						{
							curIdx = ContentStart(Lines[i]);
							
							if (curIdx >= 0)
							{
								if ((num = NumericLength(Lines[i].Substring(curIdx))) >= 1)
								{
									Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, num);
									SelectedText = "";
									
									Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 1);
									
									if (SelectedText == ".")
										SelectedText = "";
								}
							}
						}
						
						_Paint = true;
					}
					
					else if (line.Substring(curIdx, 1) == "•")
					{
						startNew = false;
						
						_Paint = false;
						
						for (int i = index; i <= lastIndex; i++)
						{
							if (string.IsNullOrEmpty(Lines[i]) || (curIdx = ContentStart(Lines[i])) < 0)
								continue;
							if (Lines[i].Substring(curIdx).StartsWith("• ", StringComparison.Ordinal))
							{
								Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 2);
								SelectedText = "";
							}
							else if (Lines[i].Substring(curIdx, 1) == "•")
							{
								Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 1);
								SelectedText = "";
							}
						}
						
						_Paint = true;
					}				
				}
			}
			
			if (!handled)
			{
				_Paint = false;
				
				if (startNew)
				{
					Select(GetFirstCharIndexFromLogicalLine(index), 0);
					SelectedText = "\r\n\r\n";
	
					lastIndex += 2;
					index += 2;
				}

				// Numbers run from 1 over every line in the range, blank lines included, which are
				// replaced by LEADER and their number.
				int val = 1;
				for (int i = index; i <= lastIndex; i++) 
				{
					int curIdx = ContentStart(Lines[i]);
					if (curIdx >= 0) {
						Select(GetFirstCharIndexFromLogicalLine(i) + curIdx, 0);
						SelectedText = (curIdx > LEADER.Length) ? val + ". " : LEADER + val + ". ";
					}
					else {
						Select(GetFirstCharIndexFromLogicalLine(i), Lines[i].Length);
						SelectedText = LEADER + val + ". ";
					}
					// Clear selection  
					this.SelectionLength = 0; 
					val++;
				}
				
				_Paint = true;
			}
		}

		/// <summary>
		/// The link text is passed to Process.Start; any exception is shown with its message
		/// through MessageForm, and the base handler still runs afterward.
		/// </summary>
		protected override void OnLinkClicked(LinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(e.LinkText);
			}
			catch (Exception x)
			{
				MessageForm.Show(x.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
			}
			
			base.OnLinkClicked(e);
		}
		
		/// <summary>
		/// Counts the '\n' characters in base.Text before index c, so wrapped display lines do not
		/// count and a newline belongs to the line it ends: in "ab\ncd", c = 2 gives 0 and c = 4
		/// gives 1.
		/// </summary>
		int GetLogicalLineFromCharIndex(int c)
		{
			if (c <= 0)
				return 0;
			
			int lineStart = 0;
			int lineCount = 0;

			int newlineIndex = base.Text.IndexOf('\n', lineStart);
			while (newlineIndex >= 0) 
			{
				if (newlineIndex >= c)
					return (lineCount);
				lineStart = newlineIndex + 1;
				lineCount++;
				newlineIndex = base.Text.IndexOf('\n', lineStart);
			}
			return (lineCount);
		}
		
		/// <summary>
		/// Index just after the i-th '\n': in "ab\ncd\nef", i = 2 gives 6, and i = 0 gives 0.
		/// </summary>
		int GetFirstCharIndexFromLogicalLine(int i)
		{
			if (i == 0)
				return 0;
			
			int lineStart = 0;
			int lineCount = 0;

			int newlineIndex = base.Text.IndexOf('\n', lineStart);
			while (newlineIndex >= 0) 
			{
				lineCount++;
				
				lineStart = newlineIndex + 1;
				if (lineCount == i)
					return lineStart;
				
				newlineIndex = base.Text.IndexOf('\n', lineStart);
			}
			return (lineCount);
		}
    }
}
