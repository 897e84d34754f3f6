/*
 * Picks the UI language and maps fixed display strings to translated ones through two static
 * lookup tables. get caches Config.LANGUAGE on its first call, and japanese, english and getFolder
 * read through it. translateText first normalises the input and handles tab-separated parts and a
 * newline fallback. It then looks up the exact string in textTable_, which is bucketed by length,
 * and falls back to softlabelTable_. While a table is null, its lookups return the input
 * unchanged.
 */
using System;

using mySystem;
using mySystem.common;
using mySystem.util;

namespace mySystem.util
{
    public class Language
    {
        public static readonly int JAPANESE = 0;
        public static readonly int ENGLISH = 1;

        /// <summary>
        /// 外字変換 softlabel部
        /// [n][0]は変換前文字列, [n][1]は変換後文字列
        /// </summary>
        protected static string[][] softlabelTable_ = null;
        
        /// <summary>
        /// Indexed first by string length, then by entry; each entry holds the source at [0] and
        /// the translation at [1]. A null bucket means no entries of that length.
        /// </summary>
        protected static string[][][] textTable_ = null;
        
        /// <summary>
        /// 決定外国語
        /// </summary>
        protected static int language_ = -1;

        /// <summary>
        /// Indexed by the JAPANESE and ENGLISH values, so getFolder throws IndexOutOfRangeException
        /// for any other language value.
        /// </summary>
        protected static readonly string[] FOLDERS = { "Japanese.lproj", "English.lproj" };

        /// <summary>
        /// 決定外国語の取得
        /// @return 決定外国語
        /// </summary>
        public static int get()
        {
            // -1 marks the language as not yet read; after the first call, the cached value is
            // returned without reading Config again.
            if (language_ != -1)
            {
                return language_;
            }
            else
            {
                language_ = Config.LANGUAGE;
                return language_;
            }
        }
        
        public static bool japanese()
        {
            return get() == JAPANESE;
        }
        
        public static bool english()
        {
            return get() == ENGLISH;
        }

        public static string translateSoftLabel(string softlabel)
        {
            if (softlabelTable_ == null)
            {
                return softlabel;
            }

            string trimedSoftLabel = softlabel;
            // Uses a linear, exact, case-sensitive match, and the first matching row wins.
            for (int idx = 0; idx < softlabelTable_.Length; idx++)
            {
                if (trimedSoftLabel.Equals(softlabelTable_[idx][0]))
                {
                    return softlabelTable_[idx][1];
                }
            }
            return softlabel;
        }

        public static string translateText(string text)
        {
            return translateText(text, true);
        }

        public static string translateText(string text, bool tabCheck)
        {
            // Backslashes become ¥ before any lookup, so table keys must use ¥. A string
            // containing the backspace character U+0008 skips translation: every occurrence of it
            // is removed and the rest is returned as it is.
            text = StringUtil.replace(text, "\\", "¥");
            if (text.IndexOf('\u0008') != -1)
            {
                text = StringUtil.replace(text, "\u0008", string.Empty);
                return text;
            }       
            if (textTable_ == null)
            {
                return text;
            }
            
            if (text.Contains("\t"))
            {
                if (tabCheck)
                {
                    // Each tab-separated piece is translated on its own and rejoined with tabs, so
                    // "A", tab, "B" becomes the translation of "A", a tab, then the translation of
                    // "B".
                    string[] strs = StringUtil.split(text, "\t");
                    text = string.Empty;
                    for (int i = 0; i < strs.Length; i++)
                    {
                        if (i != 0)
                        {
                            text += "\t";
                        }
                        text += _translateText(strs[i]);
                    }
                    return text;
                }
                else
                {
                    // Here the whole string is looked up with each tab written as a backslash
                    // followed by t, so table keys take that form and are one character longer per
                    // tab.
                    string trim2 = _translateText(StringUtil.replace(text, "\t", "\\t"));
                    return StringUtil.replace(trim2, "\\t", "\t");
                }
            }

            string trimed = text;
            string translated = _translateText(text);

            // Strings compare by value, so an entry that maps a string to itself counts as no
            // translation and leads to the <br> retry.
            if (translated != text)
            {
                return translated;
            }
            else
            {
                // 改行を<br>に置換して翻訳を試みる
                text = StringUtil.replace(text, "\n", "<br>");
                translated = _translateText(text);
                if (translated != text)
                {
                    return translated;
                }
                // trimed holds the text after the ¥ replacement but before the <br> replacement,
                // so a failed retry returns the newlines, not <br>.
                return trimed;
            }
        }

        private static string _translateText(string text)
        {
            string trimedText = text;
            int length = trimedText.Length;
            // Example: "OK" has length 2 and is searched only in textTable_[2]. When that length
            // has no bucket, the text is returned without trying the soft-label table.
            if (textTable_.Length <= length || textTable_[length] == null)
            {
                return text;
            }
            for (int idx = 0; idx < textTable_[length].Length; idx++)
            {
                if (trimedText.Equals(textTable_[length][idx][0]))
                {
                    return textTable_[length][idx][1];
                }
            }
            // Reached only when the length bucket exists but holds no match.
            text = translateSoftLabel(text);
            return text;
        }

        public static string getFolder(int language)
        {
            return FOLDERS[language];
        }

        public static string getFolder()
        {
            return FOLDERS[get()];
        }
    }
}
