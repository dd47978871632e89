/*
 * Parses "key = value" lines into a string map and returns translations by key. It also paints
 * that map as an aligned listing. Assigning UnparsedTexts rebuilds the map through
 * m_lstUnparsed_Parse, which strips surrounding quotes and expands backslash escapes with
 * sprintf2. The indexer, GetDictionary and OnPaint all read the resulting map. The background
 * turns red when the last parse failed. The control starts hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace JaldaRel.IO
{
    

    internal sealed class LangControl : Control
    {
        #region Properties and Variables

        /// <summary>
        /// Raw lines as last assigned. Editing this list in place does not reparse; only assigning
        /// UnparsedTexts does.
        /// </summary>
        private List<string> m_lstUnparsed;
        /// <summary>
        /// Parsed key-to-value map, replaced by a new instance on every parse.
        /// </summary>
        private Dictionary<string, string> m_map;
        /// <summary>
        /// Length of the longest key, used by OnPaint to pad keys so the '=' signs line up.
        /// </summary>
        private int m_chKeyMax;

        /// <summary>
        /// Scroll offset counted in character cells, not pixels; (0,0) draws at the plain 2,2
        /// margin.
        /// </summary>
        private Point m_TextOffset = new Point(0, 0);

        #endregion

        #region Constructor

        public LangControl()
        {
            InitializeComponent();

            m_lstUnparsed = new List<string>();
            m_map = new Dictionary<string, string>();

            Visible = false;

            Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            ResumeLayout(false);
        }

        #endregion

        #region Methods

        [EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
        typeof(System.Drawing.Design.UITypeEditor))]
        public List<string> UnparsedTexts
        {
            get { return m_lstUnparsed; }
            // Assigning reparses at once, so the map always matches the last assigned list. A null
            // list throws inside the parser's try, which leaves an empty map and a red background.
            set
            {
                m_lstUnparsed = value;
                m_lstUnparsed_Parse();
            }
        }

        /// <summary>
        /// Each non-blank line is split at its first '=', and both sides are trimmed. A quoted
        /// value then loses its quotes before escapes are expanded, so '  Title = "A\tB" ' yields
        /// key Title with A, tab, B. A line without '=', or a repeated key, throws; the catch logs
        /// it and sets the background red, keeping the entries parsed before that line.
        /// </summary>
        private void m_lstUnparsed_Parse()
        {
            m_map = new Dictionary<string, string>();
            m_chKeyMax = 0;
            try
            {
                foreach (string sItem in m_lstUnparsed)
                {
                    if (sItem.Trim().Length > 0)
                    {
                        int eq = sItem.IndexOf('=');
                        string key = sItem.Substring(0, eq).Trim();
                        string val = sItem.Substring(eq + 1).Trim();
                        // Quotes are stripped only when both ends carry one and there are at least
                        // two characters, so a lone '"' stays as written.
                        if (val.Length >= 2 && val[0] == '"' && val[val.Length - 1] == '"')
                        {
                            val = val.Substring(1, val.Length - 2);
                        }
                        val = sprintf2(val);
                        m_map.Add(key, val);
                        if (key.Length > m_chKeyMax)
                        {
                            m_chKeyMax = key.Length;
                        }
                    }
                }
                BackColor = Color.White;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[ERR] in CLangControl.m_lstUnparsed_Parse : " + ex.ToString());
                BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Expands escapes case-insensitively: \\ becomes one backslash, \n becomes CR LF, \t a tab
        /// and \" a quote. Unknown escapes are kept and traced. The search resumes after the
        /// inserted text, so a, two backslashes, n gives a, backslash, n rather than a newline. A
        /// trailing lone backslash is left alone.
        /// </summary>
        private static string sprintf2(string strFormat)
        {
            string str = strFormat;

            try
            {
                int idxBSl = str.IndexOf('\\');
                while (idxBSl != -1 && (idxBSl + 1< str.Length))
                {
                    char c = str[idxBSl + 1];
                    string strRep;

                    switch (Char.ToLower(c))
                    {
                        case '\\': strRep = @"\"; break;
                        case 'n': strRep = "\r\n"; break;
                        case 't': strRep = "\t"; break;
                        case '"': strRep = @""""; break;
                        default:
                            Trace.WriteLine("ERROR: Invalid format specificator '\\" + c + "'", strFormat);
                            strRep = "\\" +c;
                            break;
                    }
                    str = str.Substring(0, idxBSl) + strRep + str.Substring(idxBSl + 2);
                    idxBSl = str.IndexOf('\\', idxBSl + strRep.Length);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[ERR] in CLangControl.sprintf2 : " + ex.ToString());
            }

            return str;
        }

        /// <summary>
        /// Returns the translation, or the key itself when there is no entry, so an untranslated
        /// key still shows text.
        /// </summary>
        public string this[string key]
        {
            get
            {
                try
                {
                    return m_map[key];
                }
                catch (KeyNotFoundException)
                {
                    return key;
                }
            }
        }

        /// <summary>
        /// Hands out the live map, not a copy. A later parse swaps in a new map that an earlier
        /// reference will not see.
        /// </summary>
        public Dictionary<string, string> GetDictionary()
        {
            return m_map;
        }

        /// <summary>
        /// With no entries, this draws Name. Otherwise it draws one padded 'key = "value"' line per
        /// entry. A nonzero offset moves the origin by cells measured on "X": offset (1,2) shifts
        /// left one character width and up two line heights. The inset border is drawn in both
        /// cases.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (m_map.Count == 0)
                {
                    e.Graphics.DrawString(Name, Font, Brushes.Black, new PointF(2, 2));
                }
                else
                {
                    string strOut = null;

                    PointF pf;
                    if (m_TextOffset.X == 0 && m_TextOffset.Y == 0)
                    {
                        pf = new PointF(2, 2);
                    }
                    else
                    {
                        SizeF sz = e.Graphics.MeasureString("X", Font);
                        pf = new PointF(2 - sz.Width * m_TextOffset.X, 2 - sz.Height * m_TextOffset.Y);
                    }

                    string sItem;
                    foreach (string key in m_map.Keys)
                    {
                        sItem = key;
                        if (key.Length < m_chKeyMax)
                        {
                            sItem = key.PadRight(m_chKeyMax, ' ');
                        }
                        sItem += " = \"" + m_map[key] + "\"";
                        if (strOut == null)
                        {
                            strOut = sItem;
                        }
                        else
                        {
                            strOut += "\n" + sItem;
                        }
                    }
                    e.Graphics.DrawString(strOut, Font, Brushes.Black, pf);
                }
                {
                    Rectangle rect = ClientRectangle;
                    rect.Inflate(-1, -1);
                    e.Graphics.DrawRectangle(Pens.Black, rect);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[ERR] in CLangControl.OnPaint : " + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Setting the offset repaints through Invalidate.
        /// </summary>
        public Point TextOffset
        {
            set 
            {
                m_TextOffset = value;
                Invalidate();
            }
            get { return m_TextOffset; }
        }
    }
}
