using System;
using System.Collections.Specialized;

namespace Jam.Utils
{
    /// <summary>
    /// How a pattern is matched against the lines of a StringCollectionEx.
    /// </summary>
    public enum StringCollectionExPatternType
    {
        /// <summary>Plain text that a line starts with.</summary>
        None
    }

    /// <summary>
    /// A string collection that reads and writes its lines as one text.
    /// </summary>
    public class StringCollectionEx : StringCollection
    {
        #region Fields

        private static readonly string[] cLineBreaks = { "\r\n", "\n", "\r" };
        private bool m_AllowDuplicates = true;

        #endregion

        #region Constructors

        public StringCollectionEx()
        {
        }

        /// <summary>
        /// Holds the lines of the text (null gives no line).
        /// </summary>
        public StringCollectionEx(string pText)
        {
            Text = pText;
        }

        public StringCollectionEx(string pText, StringSplitOptions pOptions)
        {
            TextStringSplitOptions = pOptions;
            Text = pText;
        }

        public StringCollectionEx(string[] pItems)
        {
            foreach (var lItem in pItems)
                Add(lItem);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether an item that is already held is added again.
        /// </summary>
        public bool AllowDuplicates
        {
            get { return m_AllowDuplicates; }
            set { m_AllowDuplicates = value; }
        }

        /// <summary>
        /// Whether items are stored in lower case.
        /// </summary>
        public bool ConvertToLower { get; set; }

        /// <summary>
        /// How the text is split into lines when it is set.
        /// </summary>
        public StringSplitOptions TextStringSplitOptions { get; set; }

        /// <summary>
        /// The lines joined by line breaks; setting it replaces the content with its lines.
        /// </summary>
        public string Text
        {
            get { return ToString(); }
            set
            {
                Clear();
                if (value == null)
                    return;
                foreach (var lLine in value.Split(cLineBreaks, TextStringSplitOptions))
                    Add(lLine);
            }
        }

        #endregion

        #region Methods

        public new int Add(string pValue)
        {
            if (ConvertToLower && pValue != null)
                pValue = pValue.ToLowerInvariant();
            if (!m_AllowDuplicates && Contains(pValue))
                return IndexOf(pValue);
            return base.Add(pValue);
        }

        public new void AddRange(string[] pValues)
        {
            foreach (var lValue in pValues)
                Add(lValue);
        }

        public StringCollectionEx FindAll(string pPattern, StringCollectionExPatternType pPatternType)
        {
            var lResult = new StringCollectionEx();
            foreach (var lLine in this)
            {
                if (Matches(lLine, pPattern, pPatternType))
                    lResult.Add(lLine);
            }
            return lResult;
        }

        /// <summary>
        /// Removes every line that matches the pattern.
        /// </summary>
        public void Remove(string pPattern, StringCollectionExPatternType pPatternType)
        {
            for (var i = Count - 1; i >= 0; i--)
            {
                if (Matches(this[i], pPattern, pPatternType))
                    RemoveAt(i);
            }
        }

        public void ReplaceInLines(string pOldValue, string pNewValue, bool pTrim = false)
        {
            for (var i = 0; i < Count; i++)
            {
                var lLine = this[i].Replace(pOldValue, pNewValue);
                this[i] = pTrim ? lLine.Trim() : lLine;
            }
        }

        public void Sort()
        {
            var lItems = ToArray();
            Array.Sort(lItems, StringComparer.Ordinal);
            Clear();
            base.AddRange(lItems);
        }

        public string[] ToArray()
        {
            var lItems = new string[Count];
            CopyTo(lItems, 0);
            return lItems;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool pTrimLines)
        {
            var lItems = ToArray();
            if (pTrimLines)
            {
                for (var i = 0; i < lItems.Length; i++)
                    lItems[i] = lItems[i].Trim();
            }
            return string.Join(Environment.NewLine, lItems);
        }

        private static bool Matches(string pLine, string pPattern, StringCollectionExPatternType pPatternType)
        {
            return pLine != null && pLine.StartsWith(pPattern, StringComparison.Ordinal);
        }

        #endregion
    }
}
