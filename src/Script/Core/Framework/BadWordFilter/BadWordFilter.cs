/*
 * Builds a character trie of sensitive words from a text asset and scans strings against it,
 * either to detect a match or to mask the matched characters with '*'. LoadBadWords must run
 * before Check or Filter; until then the root is null and both report nothing found. Each WordNode
 * keeps its children in a WordNodeMap, a flat array keyed by one-character strings that is
 * searched linearly and grown by one slot per new key. Matching runs on a lowercased copy while
 * output is copied from the original text, so matching ignores case but unmatched text keeps its
 * casing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// DFA算法实现敏感词过滤
    /// </summary>
    public static class BadWordFilter
    {
        static string BadWordFilePath = "badwords";
        /// <summary>
        /// Words in the file are separated by commas or the enumeration comma.
        /// </summary>
        static char[] SplitChars = new char[] { ',', '、' };
        static char ReplaceChar = '*';

        /// <summary>
        /// Root of the trie. It stays null until the first call to LoadBadWords.
        /// </summary>
        static WordNode RootWordNode = null;


        /// <summary>
        /// Reloading clears the existing trie first, so the file's words replace any earlier ones.
        /// If the asset is missing or empty, the trie is left empty.
        /// </summary>
        public static void LoadBadWords(string badWordFilePath = null)
        {
            if (RootWordNode == null)
            {
                RootWordNode = new WordNode();
            }
            else
            {
                RootWordNode.Reset();
            }
            // A null argument falls back to the default asset path.
            TextAsset textAsset = BMonoSingleton<ResMgr>.I.LoadAssetSyncNotCache(badWordFilePath ?? BadWordFilePath) as TextAsset;
            if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
            {
                return;
            }
            String[] words = textAsset.text.Split(SplitChars, StringSplitOptions.RemoveEmptyEntries);
            if (words == null)
            {
                return;
            }
            foreach (var word in words)
            {
                // Only spaces are trimmed, so tabs or line breaks next to a separator stay part of
                // the word.
                string w = word.TrimStart(' ').TrimEnd(' ');
                if (!string.IsNullOrEmpty(w))
                {
                    InsertNode(RootWordNode, w);
                }
            }
        }

        /// <summary>
        /// Walks or creates one child per leading character, then recurses on the remainder; the
        /// node for the last character gets endTag 1. For "abc" this creates or reuses the path
        /// a→b→c and marks c.
        /// </summary>
        private static void InsertNode(WordNode node, String content)
        {
            if (node == null)
            {
                BLog.Log("the root node is null!");
                return;
            }
            String key = content.Substring(0, 1);
            WordNode childNode = FindNode(node, key);
            if (childNode == null)
            {
                //字符节点不存在，插入新节点
                childNode = new WordNode();
                node.wordNodes[key] = childNode;
            }
            key = content.Substring(1);
            if (string.IsNullOrEmpty(key))
            {
                childNode.endTag = 1;
                return;
            }
            InsertNode(childNode, key);
        }
        /// <summary>
        /// Returns the child for a one-character key, or null when no such child exists.
        /// </summary>
        private static WordNode FindNode(WordNode node, String content)
        {
            if (node == null)
            {
                BLog.LogError("node is null !!!!   node is null !!!!   node is null !!!!   node is null !!!!");
                return null;
            }
            WordNode temp;
            node.wordNodes.TryGetValue(content, out temp);
            return temp;
        }

        /// <summary>
        /// 检查文本是否包含敏感词
        /// </summary>
        public static bool Check(string content)
        {
            // Returns at the first complete match without building any output.
            return CheckAndFilter(ref content, true);
        }
        /// <summary>
        /// 过滤文本
        /// </summary>
        public static string Filter(string content)
        {
            // Returns the input unchanged when nothing matches, because content is only reassigned
            // on a hit.
            CheckAndFilter(ref content, false);
            return content;
        }

        /// <summary>
        /// Walks the trie one character at a time, with replaceStartIndex marking where a partial
        /// match began. When the walk fails mid-match, the first character of that span is emitted
        /// and scanning restarts just after it. A match is taken as soon as a node with endTag 1 is
        /// reached, so with the words "ab" and "abc" loaded, the input "abc" becomes "**c". With
        /// only "abc" loaded, "xabd" fails at 'd', emits 'a', rescans 'b' and 'd' from the root and
        /// comes back unchanged.
        /// </summary>
        private static bool CheckAndFilter(ref string content, bool checkOnly)
        {
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }
            if (RootWordNode == null)
            {
                return false;
            }
            // Lowercasing makes matching case-insensitive. Positions found in tmp are used to copy
            // characters from content.
            string tmp = content.ToLower();
            WordNode curNode = RootWordNode;
            StringBuilder builder = new StringBuilder();
            List<string> badWords = new List<string>();

            char[] datas = tmp.ToCharArray();
            int replaceStartIndex = -1;
            bool hasFound = false;
            for (int i = 0; i < datas.Length; i++)
            {
                curNode = FindNode(curNode, datas[i].ToString());
                if (curNode == null)
                {
                    curNode = RootWordNode;
                    if (replaceStartIndex > -1)
                    {
                        builder.Append(content[replaceStartIndex]);
                        // The loop's i++ then resumes at the character after the failed span's
                        // start, so words beginning there can still be found.
                        i = replaceStartIndex;
                        replaceStartIndex = -1;
                    }
                    else
                    {
                        string word = content.Substring(i, 1);
                        builder.Append(word);
                    }
                    continue;
                }
                // This node is a prefix of a word but not a whole word yet, so the code records
                // where the prefix began and keeps walking.
                if (curNode.endTag != 1)
                {
                    if (replaceStartIndex == -1)
                    {
                        replaceStartIndex = i;
                    }
                    continue;
                }
                hasFound = true;
                if (checkOnly == true)
                {
                    return true;
                }
                if (replaceStartIndex == -1)
                {
                    replaceStartIndex = i;
                }
                // Example: a match that starts at 2 and ends at 4 masks 4 - 2 + 1 = 3 characters.
                int length = i - replaceStartIndex + 1;
                string badW = content.Substring(replaceStartIndex, length);
                badWords.Add(badW);
                for (int j = 0; j < length; j++)
                {
                    builder.Append(ReplaceChar);
                }
                replaceStartIndex = -1;
                // Matching restarts from the root at the next character, so masked spans never
                // overlap.
                curNode = RootWordNode;
            }
            // Text left in an unfinished partial match at the end of the input is copied
            // unchanged.
            if (replaceStartIndex > -1)
            {
                string word = content.Substring(replaceStartIndex);
                builder.Append(word);
                replaceStartIndex = -1;
            }
            if (hasFound)
            {
                content = builder.ToString();
            }
            return hasFound;
        }
    }


    /// <summary>
    /// One trie node. endTag 1 means the path from the root to this node spells a complete word. A
    /// node can also have children, which makes it a prefix of longer words too.
    /// </summary>
    public sealed class WordNode
    {
        //结束标记 1结束标记有效 0结束标记无效
        public int endTag = 0;
        //子节点
        public WordNodeMap wordNodes = new WordNodeMap();
        public WordNode()
        {
            Reset();
        }
        /// <summary>
        /// Drops the children by nulling the map's array; the old subtree is not reset node by
        /// node.
        /// </summary>
        public void Reset()
        {
            this.endTag = 0;
            this.wordNodes.Clear();
        }
        public void Dispose()
        {
            this.Reset();
        }
    }


    /// <summary>
    /// Maps one-character keys to child nodes using a plain array of pairs. Lookups scan that array
    /// linearly.
    /// </summary>
    public sealed class WordNodeMap
    {
        public WordNodeKeyValue[] wordNodes;
        public WordNode this[string key]
        {
            get
            {
                if (this.wordNodes == null)
                {
                    return null;
                }
                for (int i = 0; i < wordNodes.Length; i++)
                {
                    if (wordNodes[i].key == key)
                    {
                        return wordNodes[i].value;
                    }
                }
                return null;
            }
            // An existing key has its value replaced. A new key reallocates the array one slot
            // larger and copies the old entries over.
            set
            {
                if (wordNodes == null)
                {
                    this.wordNodes = new WordNodeKeyValue[1];
                    this.wordNodes[0] = new WordNodeKeyValue()
                    {
                        key = key,
                        value = value
                    };
                    return;
                }
                bool hasPut = false;
                for (int i = 0; i < wordNodes.Length; ++i)
                {
                    if (wordNodes[i].key == key)
                    {
                        wordNodes[i].value = value;
                        hasPut = true;
                    }
                }
                if (!hasPut)
                {
                    WordNodeKeyValue[] wordNodes = new WordNodeKeyValue[this.wordNodes.Length + 1];
                    Array.Copy(this.wordNodes, wordNodes, this.wordNodes.Length);
                    wordNodes[this.wordNodes.Length] = new WordNodeKeyValue()
                    {
                        key = key,
                        value = value
                    };
                    this.wordNodes = wordNodes;
                }
            }
        }
        /// <summary>
        /// Uses the same linear scan as the indexer but also reports whether the key was present.
        /// </summary>
        public bool TryGetValue(string key, out WordNode value)
        {
            value = null;
            if (wordNodes == null)
            {
                return false;
            }
            for (int i = 0; i < wordNodes.Length; i++)
            {
                if (wordNodes[i].key == key)
                {
                    value = wordNodes[i].value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Nulling the array empties the map; the getter and TryGetValue treat null as having no
        /// entries.
        /// </summary>
        public void Clear()
        {
            this.wordNodes = null;
        }
    }
}
