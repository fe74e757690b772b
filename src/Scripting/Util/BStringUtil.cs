/*
 * Holds string helpers; the one here trims text to a byte budget.
 */
namespace PelbeRio
{
    public static class BStringUtil
    {
        /// <summary>
        /// 按字节数限制字符串（非ASCII字符算2个字节），超出时截断并返回true
        /// </summary>
        public static bool CheckStringByteLimit(string content, int limit, out string result)
        {
            int count = 0;
            for (int i = 0; i < content.Length; i++)
            {
                // Each UTF-16 unit is counted, and the unit that overflows is left out: "ab中" with
                // limit 3 counts 1, 2, then 4, giving "ab" and true.
                count += content[i] < 128 ? 1 : 2;
                if (count > limit)
                {
                    result = content.Substring(0, i);
                    return true;
                }
            }
            result = content;
            return false;
        }
    }
}
