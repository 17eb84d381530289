// Stand-in for TextMesh Pro (TMPro): texts hold their text; textInfo and overflow come from a rough
// layout estimate (rich-text tags stripped, fixed advance and line height per font size). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        /// <summary>Index of the character in the source text.</summary>
        public int index;
        public bool isVisible;
        public int lineNumber;
        public TMP_FontAsset fontAsset;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Estimates: an average glyph is half the font size wide, a line 1.2 font sizes tall.
        private const float AdvancePerSize = 0.5f, LinePerSize = 1.2f;

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_isRichText = true;

        [NonSerialized] private TMP_TextInfo m_TextInfo;
        [NonSerialized] private int m_FirstOverflow = -1;
        [NonSerialized] private string m_LaidOutKey;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        public void SetText(string text) { this.text = text; }
        public void ForceMeshUpdate() { Layout(); }

        /// <summary>
        /// Reading this lays the text out again whenever text, size, rect or flags changed, unlike
        /// TMP, which returns the info from the last mesh generation until ForceMeshUpdate or a
        /// canvas update.
        /// </summary>
        public TMP_TextInfo textInfo { get { Layout(); return m_TextInfo; } }
        /// <summary>The characterInfo index of the first character below the rect's bottom, -1 when all fit.</summary>
        public int firstOverflowCharacterIndex { get { Layout(); return m_FirstOverflow; } }

        /// <summary>Characters after tags are stripped, each with its source index; "br" tags break lines.</summary>
        private List<TMP_CharacterInfo> ParseCharacters()
        {
            List<TMP_CharacterInfo> list = new List<TMP_CharacterInfo>();
            string s = m_text ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '<' && m_isRichText)
                {
                    int end = s.IndexOf('>', i + 1);
                    int next = s.IndexOf('<', i + 1);
                    if (end > i + 1 && (next < 0 || next > end) && IsTag(s.Substring(i + 1, end - i - 1)))
                    {
                        string tag = s.Substring(i + 1, end - i - 1).Trim().ToLowerInvariant();
                        if (tag == "br") list.Add(new TMP_CharacterInfo { character = '\n', index = i, fontAsset = m_fontAsset });
                        i = end;
                        continue;
                    }
                }
                list.Add(new TMP_CharacterInfo { character = ch, index = i, isVisible = !char.IsWhiteSpace(ch), fontAsset = m_fontAsset });
            }
            return list;
        }

        /// <summary>
        /// Any body that starts with a letter or '#' counts as a tag and is dropped, unlike TMP,
        /// which shows unrecognised tags as plain text.
        /// </summary>
        private static bool IsTag(string body)
        {
            string b = body.Trim();
            if (b.StartsWith("/")) b = b.Substring(1);
            if (b.Length == 0) return body.Trim() == "/";
            return char.IsLetter(b[0]) || b[0] == '#';
        }

        private void Layout()
        {
            RectTransform rt = rectTransform;
            Rect r = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            string key = m_text + "\u0001" + m_fontSize + "\u0001" + r.width + "\u0001" + r.height + "\u0001" + m_enableWordWrapping + m_isRichText;
            if (m_TextInfo != null && key == m_LaidOutKey) return;
            m_LaidOutKey = key;

            List<TMP_CharacterInfo> chars = ParseCharacters();
            float advance = m_fontSize * AdvancePerSize, lineHeight = m_fontSize * LinePerSize;
            bool wrap = m_enableWordWrapping && r.width > 0f;
            int line = 0;
            float x = 0f;
            for (int i = 0; i < chars.Count; i++)
            {
                TMP_CharacterInfo ci = chars[i];
                if (ci.character == '\n') { ci.lineNumber = line; chars[i] = ci; line++; x = 0f; continue; }
                if (wrap && ci.isVisible && x > 0f && (i == 0 || !chars[i - 1].isVisible))
                {
                    // A word starts: it moves to the next line when it does not fit on this one.
                    int end = i;
                    while (end < chars.Count && chars[end].isVisible) end++;
                    float wordWidth = (end - i) * advance;
                    if (x + wordWidth > r.width + 0.01f && wordWidth <= r.width) { line++; x = 0f; }
                }
                if (wrap && ci.isVisible && x > 0f && x + advance > r.width + 0.01f) { line++; x = 0f; }
                ci.lineNumber = line;
                chars[i] = ci;
                x += advance;
            }

            m_FirstOverflow = -1;
            if (r.height > 0f)
            {
                for (int i = 0; i < chars.Count; i++)
                {
                    if ((chars[i].lineNumber + 1) * lineHeight > r.height + 0.01f && !char.IsWhiteSpace(chars[i].character)) { m_FirstOverflow = i; break; }
                }
            }
            if (m_TextInfo == null) m_TextInfo = new TMP_TextInfo();
            m_TextInfo.characterInfo = chars.ToArray();
            m_TextInfo.characterCount = chars.Count;
            m_TextInfo.lineCount = chars.Count == 0 ? 0 : chars[chars.Count - 1].lineNumber + 1;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
