namespace PelbeRio
{
    /// <summary>
    /// WordNodeMap 的键值对
    /// </summary>
    public struct WordNodeKeyValue
    {
        public string key;
        public WordNode value;
    }
}
