/*
 * Maps free-text aliases to results of type T and answers prefix lookups. Add normalizes an alias
 * string into lower-case keys and gives one shared value, stamped with an insertion counter, to
 * every key. Search returns the results of all keys that start with the normalized query. Keys are
 * held both in a list, which is sorted case-insensitively only when a binary search or ToString
 * needs it, and in a dictionary that merges repeated keys during Add. Search finds the contiguous
 * block of keys sharing the query as a prefix with two binary searches, then returns its values in
 * insertion order, counting each Add once.
 */
using System;
using System.Collections.Generic;


namespace OLToolbox.Layers
{
    public class SearchAliases<T>
    {
        const string MODULENAME = "SearchAliases";
        private static JaldaRel.IO.Log Log { get { return Globals.Log; } }

        /// <summary>
        /// One key and every value registered under it; Add calls that name the same key append to
        /// the same Values list.
        /// </summary>
        private class CPair
        {
            public string Key { get; private set; } //lower case
            public List<CValue> Values { get; private set; } //multiple values per aliases

            /// <summary>
            /// Keys arrive already normalized from BuildList, so a blank key is not expected here;
            /// one would throw ArgumentException.
            /// </summary>
            public CPair(string key, CValue value)
            {
                if (string.IsNullOrWhiteSpace(key))
                    throw new ArgumentException();
                this.Key = key;
                this.Values = new List<CValue>();
                this.Values.Add(value);
            }

            public override string ToString()
            {
                // Pads the key to 50 columns, then lists the values after "//", separated by
                // commas.
                string s = string.Format("{0,-50}//", Key);
                for (int i = 0; i < Values.Count; i++)
                    s += string.Format("{0}{1}", i == 0 ? string.Empty : ", ", Values[i].ToString());
                return s;
            }

            /// <summary>
            /// Case-insensitive culture comparison, the ordering that BinarySearch assumes; the
            /// list sort and the search comparisons must stay matched.
            /// </summary>
            public static int Cmp(CPair x, CPair y)
            {
                return string.Compare(x.Key, y.Key, true);
            }
        }

        /// <summary>
        /// One result from one Add call; the same instance goes into every pair that call produces,
        /// which lets Search drop repeats by reference.
        /// </summary>
        private class CValue
        {
            public T Result { get; private set; }
            public int Order { get; private set; }
            //int iOrder is used to keep elements ordered by the original aliases order
            public CValue(int iOrder, T oResult)
            {
                this.Result = oResult;
                this.Order = iOrder;
            }
            public override string ToString()
            {
                return Result.ToString();
            }
            /// <summary>
            /// Equality follows Result only, while Search deduplicates by reference, so two Add
            /// calls with equal results both appear in a search.
            /// </summary>
            public override bool Equals(object obj)
            {
                var o = obj as CValue;
                if (o == null)
                    return false;
                return object.Equals(this.Result, o.Result);
            }
            public override int GetHashCode()
            {
                return this.Result.GetHashCode();
            }
            /// <summary>
            /// Orders come from a counter starting at 0, so a positive difference means x was added
            /// later.
            /// </summary>
            public static int CmpByOrder(CValue x, CValue y)
            {
                return x.Order - y.Order;
            }
            /// <summary>
            /// Case-insensitive comparison of Result.ToString(), used by EnsureSorted for the order
            /// inside a pair; Search re-sorts its values by CmpByOrder anyway.
            /// </summary>
            public static int CmpByDisplayName(CValue x, CValue y)
            {
                return string.Compare(x.ToString(), y.ToString(), true);
            }

        }
        /// <summary>
        /// Every pair; it is sorted by key only while m_bSorted is true, and binary search
        /// positions index into it.
        /// </summary>
        List<CPair> m_pairs;
        /// <summary>
        /// The same pairs, keyed by their exact lower-case key, so Add can find an existing pair
        /// without the list being sorted.
        /// </summary>
        Dictionary<string, CPair> m_key2pair;

        /// <summary>
        /// Next insertion stamp; it advances once per Add that yields at least one key.
        /// </summary>
        int m_iOrder;
        /// <summary>
        /// Cleared by every key added and set by EnsureSorted, so a run of Add calls costs a single
        /// sort.
        /// </summary>
        bool m_bSorted;

        public SearchAliases()
        {
            m_pairs = new List<CPair>();
            m_key2pair = new Dictionary<string, CPair>();
            m_iOrder = 0;
            m_bSorted = false;
        }

        /// <summary>
        /// Add an element pair (aliases, result) to the SearchAliases = {pairs[list]}, 
        /// Parameter:
        ///   aliases can be a list of keys separated by white spaces, or \t, \r or \n; see "NMAEMETYHJH-20170202"
        ///   result is case sensitive.
        /// </summary>
        /// <param name="aliases">aliases || a list of keys separated by white spaces, or \t, \r or \n; see "NMAEMETYHJH-20170202" || </param>
        /// <param name="result"></param>
        public void Add(string aliases, T result)
        {
            List<string> keylist = null;
            int iKeyCount;

            // BuildList returns null when no usable key remains; then nothing is stored and the
            // order counter is not advanced.
            keylist = BuildList(aliases);
            iKeyCount = (keylist == null) ? 0 : keylist.Count;

            if (iKeyCount <= 0)
                return;

            int iKeyIndex;
            string sKey;
            CPair pair;
            // One value object shared by all keys of this call; for example, "sister team, crew"
            // yields keys "crew" and "sister team", both pointing at it.
            var value = new CValue(m_iOrder++, result);
            for (iKeyIndex = 0; iKeyIndex < iKeyCount; iKeyIndex++)
            {
                sKey = keylist[iKeyIndex];
                pair = null;
                m_bSorted = false;
                if (m_key2pair.TryGetValue(sKey, out pair))
                {
                    pair.Values.Add(value);
                }
                else
                {
                    pair = new CPair(sKey, value);
                    m_pairs.Add(pair);
                    m_key2pair[sKey] = pair;
                }
            }

        }

        /// <summary>
        /// Sorts pairs by key and each pair's values by display name, but only if a key was added
        /// since the last sort.
        /// </summary>
        private void EnsureSorted()
        {
            if (m_bSorted)
                return;

            //sorting
            //1. pairs
            m_pairs.Sort(CPair.Cmp);
            //2. values in pair
            foreach (var pair in m_pairs)
                pair.Values.Sort(CValue.CmpByDisplayName);

            m_bSorted = true;
            return;
        }


        public override string ToString()
        {
            string s = "SearchItems\r\n{";

            // Sorting first makes the dump list keys alphabetically.
            EnsureSorted();
            foreach (var item in m_pairs)
                s += "\r\n\t" + item.ToString();

            s += "\n}";
            return s;
        }


        #region public List<T> Search(string text)
        /// <summary>
        /// Returns the results of every key that starts with the normalized text, in insertion
        /// order; it returns null when nothing is stored, the text is empty or no key matches, so a
        /// non-null result is never empty.
        /// </summary>
        public List<T> Search(string text, bool? pbOutput2Debug = null)
        {
            List<T> oResult = null;
            List<CValue> oValues = null;
            int iValueCount;
            bool bOutput2Debug = false;

            if (pbOutput2Debug.HasValue)
                bOutput2Debug = pbOutput2Debug.Value;
            else
                bOutput2Debug = false;

            if (m_pairs.Count == 0)
                return null;

            // Normalized the same way as the keys, so case, tabs, line breaks and repeated spaces
            // do not affect matching.
            text = NormalizeAlias(text);
            if (string.IsNullOrEmpty(text))
                return null;

            // Search for results

            //Part-I: Search first, FIND-1:First:
            int indexFirst, indexLast;
            int cmp;

            // The first pass finds the text itself or the slot where it would sit; the first key
            // that has the text as a prefix is either at that index or just after it.
            BinarySearch(text, 0, m_pairs.Count - 1, out indexFirst, out cmp);
            if (indexFirst < 0)
            {
                Log.Assert(false, MODULENAME + ".Search", "145");
                return null;
            }

            // The loop ended on a larger key, which is then the only candidate for the first
            // prefix match.
            if (cmp < 0)
            {
                //COMMAND:-1: text < m_pair[indexMe] 
                if (!m_pairs[indexFirst].Key.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    return oResult;
            }
            else if (cmp > 0)
            {
                //COMMAND:-2: text > m_pair[indexMe]
                indexFirst++;
                // The text sorts after every key, so nothing can match.
                if (indexFirst >= m_pairs.Count)
                    return oResult;

                if (!m_pairs[indexFirst].Key.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    return oResult;
            }

            //Part-II: FIND-2:Last:
            if (indexFirst + 1 == m_pairs.Count)
                indexLast = indexFirst;
            else
            {
                int cmp2 = -1;
                // The second pass treats keys that start with the text as smaller than it, so it
                // stops at the border after the prefix block. With keys sister, sister team, team
                // and text "sis", it probes "sister team" (prefix, go right) and then "team"
                // (larger), so indexLast is 2 and is stepped back to 1.
                BinarySearch(text, indexFirst + 1, m_pairs.Count - 1, out indexLast, out cmp2, true);
                // A zero comparison cannot come from this mode, because a key equal to the text
                // also starts with it.
                if (indexLast < 0 || cmp2 == 0)
                {
                    Log.Assert(false, MODULENAME + ".Search", "174");
                    return null;
                }
                // A negative result means the final probe lies past the block; otherwise the probe
                // is kept only if it still starts with the text.
                if (cmp2 < 0)
                    indexLast--;
                else
                {
                    //TRAP
                    if (!m_pairs[indexLast].Key.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                        indexLast = indexLast - 1;
                }
            }

            // Part-III: Building result pipe

            oValues = new List<CValue>();
            // A value shared by several keys in the block is collected several times here.
            for (int i = indexFirst; i <= indexLast; i++)
                oValues.AddRange(m_pairs[i].Values);

            iValueCount = oValues.Count;
            if (iValueCount > 1)
            {
                // Sorting by the insertion stamp restores Add order and puts copies of one shared
                // value next to each other, since each stamp belongs to a single value object.
                oValues.Sort(CValue.CmpByOrder);

                // Walking backwards keeps the remaining indexes valid while the later copy is
                // removed.
                for (int i = iValueCount - 2; i >= 0; i--)
                {
                    if (object.ReferenceEquals(oValues[i], oValues[i + 1]))
                        oValues.RemoveAt(i + 1);
                }
            }
            if (oValues.Count > 0)
            {
                oResult = new List<T>();
                for (int i = 0; i < oValues.Count; i++)
                    oResult.Add(oValues[i].Result);

                if (bOutput2Debug)
                { //do nothing, now
                    string sLog = string.Format("Search results for \"{0}\":", text);
                    for (int m = indexFirst; m <= indexLast; m++)
                        sLog += "\r\n\t" + m_pairs[m].ToString();
                }
            }

            return oResult;
        }
        #endregion

        #region Alias Building Area

        #region BinarySearch

        /// <summary>
        /// Binary Search for the matching aliases.
        /// </summary>
        /// <param name="value">aliases in which may exist NormalSeparator or upper cases</param>
        /// <param name="indexLo">lower index about where to start.</param>
        /// <param name="indexHi">high index about where to stop.</param>
        /// <param name="indexMe">core.</param>
        /// <param name="bSearch4Last"></param>
        /// <returns></returns>
        void BinarySearch(string value, int indexLo, int indexHi, out int indexMe, out int cmp, bool bSearch4Last = false)
        {
            // Sorting is required first, because the halving below assumes ascending
            // case-insensitive keys.
            EnsureSorted();

            indexMe = -1;
            cmp = -1;

            // On a miss, indexMe and cmp describe the last probe rather than an insertion point;
            // callers use the sign of cmp to decide whether the match lies at indexMe or after it.
            while (indexLo <= indexHi)
            {
                //Ensure: indexLo <= indexMe <= indexHi;

                indexMe = indexLo + ((indexHi - indexLo) >> 1);
                string sKey = m_pairs[indexMe].Key;
                if (!bSearch4Last)
                    cmp = string.Compare(value, m_pairs[indexMe].Key, true);
                else
                {
                    // A prefix match counts as smaller than the text, so the search keeps moving
                    // right past all of them.
                    if (sKey.StartsWith(value, StringComparison.OrdinalIgnoreCase))
                        cmp = 1;
                    else
                        cmp = string.Compare(value, m_pairs[indexMe].Key, true);
                    Log.Assert(cmp != 0, MODULENAME, "220");
                }

                if (cmp == 0)
                    break;

                if (cmp > 0)
                    indexLo = indexMe + 1;
                else
                    indexHi = indexMe - 1;
            }

            return;
        }

        #endregion

        #region NormalizeAlias
        static char[] AliasSeparators = "\t\r\n".ToCharArray();

        /// <summary>
        /// Turns null into an empty string and tabs and line breaks into spaces, collapses runs of
        /// spaces, then trims and lower-cases; "  Sister\r\n\tTeam " becomes "sister team".
        /// </summary>
        static string NormalizeAlias(string value)
        {
            if (value == null)
                return string.Empty;

            if (value.IndexOfAny(AliasSeparators) >= 0)
            {
                value = value.Replace("\r\n", " ");
                value = value.Replace("\r", " ");
                value = value.Replace("\n", " ");
                value = value.Replace("\t", " ");
            }

            // Repeated passes are needed because one Replace turns four spaces into two, not one.
            while (value.IndexOf("  ") >= 0)
            {
                value = value.Replace("  ", " ");
            }

            value = value.Trim().ToLower();
            return value;
        }
        #endregion

        #region BuildList
        /// <summary>
        /// Turns an alias string into Add's keys: the items separated by comma or semicolon plus
        /// every trailing word run of multi-word items, sorted, with duplicates and whole-word
        /// prefixes removed; null when none remain.
        /// </summary>
        static List<string> BuildList(string sItemList)
        {
            //NMAEMETYHJH-20170202
            char[] seperatorWords = " ".ToCharArray();
            string[] words = null;
            string[] items = null;

            List<string> resultList = null;
            int itemCount;
            int i;
            string item;

            sItemList = NormalizeAlias(sItemList);

            if (string.IsNullOrEmpty(sItemList))
                return null;

            // RemoveEmptyEntries drops the empty parts between adjacent separators, as in "a,,b".
            items = sItemList.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            itemCount = (items == null ? 0 : items.Length);
            resultList = new List<string>();
            for (i = 0; i < itemCount; i++)
            {
                item = (items[i] ?? string.Empty).Trim();
                if (item.Length == 0)
                    continue;

                resultList.Add(item);

                //NEW:NMAEMETYHJH-20170202 - (add item split result list)
                if (item.IndexOf(' ') >= 0)
                {
                    //fr:() sister-team
                    //    aft:() team
                    //    aft:() sister

                    words = item.Split(seperatorWords, StringSplitOptions.RemoveEmptyEntries);
                    int iWordCount = words == null ? 0 : words.Length;
                    string s4find = string.Empty;
                    int iInsertAt = resultList.Count;
                    // Builds suffixes from the last word backwards, inserting each one at the same
                    // index so longer ones come first: "a b c" adds "b c", then "c".
                    for (int iWord = iWordCount - 1; iWord >= 1; iWord--)
                    {
                        s4find = words[iWord] + (s4find.Length == 0 ? string.Empty : " " + s4find);
                        resultList.Insert(iInsertAt, s4find);
                    }
                }
            }

            // After sorting, equal keys and keys that extend one another by whole words sit next
            // to each other, which the neighbour pass below relies on.
            if (resultList.Count > 1)
                resultList.Sort(); //ensure that there are not 2 elements with the same primary key.

            int iIndex, iStep;
            iIndex = 0;
            iStep = 1;
            // A single pass over neighbours; after a removal the index stays put, so the next
            // element is compared with the one that was kept.
            while (iIndex < resultList.Count - 1)
            {
                iStep = 1;
                string e1, e2;
                e1 = resultList[iIndex];
                e2 = resultList[iIndex + 1];

                if (e1.Length == e2.Length)
                {
                    //Remove same inserts
                    if (string.Compare(e1, e2, true) == 0)
                    {
                        resultList.RemoveAt(iIndex);
                        iStep = 0;
                    }
                }
                else if (e1.Length < e2.Length)
                {
                    // A whole-word prefix is dropped because Search matches by prefix anyway: from
                    // "sister" and "sister team" only "sister team" is kept, and a search for
                    // "sister" still finds it, whereas "sis" and "sister" both stay.
                    if (e2.StartsWith(e1, StringComparison.OrdinalIgnoreCase) && e2[e1.Length] == ' ')
                    {
                        resultList.RemoveAt(iIndex);
                        iStep = 0;
                    }
                }
                else
                {
                    Log.Assert(!e1.StartsWith(e2, StringComparison.OrdinalIgnoreCase), MODULENAME + ".BuildList", "ValidSort");
                }

                iIndex += iStep;
            }

            return resultList.Count == 0 ? null : resultList;
        } 
        #endregion

        #endregion

    } //[Class]

}
