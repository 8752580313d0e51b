/*
 * Converts any value to an int and returns 0 when the value cannot be read as one.
 */
namespace ZoomLa.Common
{
    public static class DataConverter
    {
        /// <summary>
        /// 转为整数，不能转换时为0
        /// </summary>
        public static int CLng(object input)
        {
            int result;
            // For example, "42" gives 42, while null becomes an empty string and gives 0, and
            // "12.5" or "abc" also give 0.
            int.TryParse(System.Convert.ToString(input), out result);
            return result;
        }
    }
}
