using System;

namespace MiroMex.Utility
{
    /// <summary>
    /// 計算用
    /// </summary>
    public static class DecimalsUtility
    {
        /// <summary>
        /// パーセント計算に使用する固定値
        /// </summary>
        const int CalcValuePercent = 100;

        /// <summary>
        /// 基準値との計算値から割合を算出する
        /// </summary>
        /// <param name="baseValue">基準値</param>
        /// <param name="calcValue">計算値</param>
        /// <returns>パーセント</returns>
        public static double CalcPercent(this double baseValue, double calcValue)
        {
            // A zero or negative base would divide by zero or give a negative ratio, so any
            // non-positive input returns 0. For example, CalcPercent(200, 50) is 0.25 × 100 = 25.
            if (0 < baseValue && 0 < calcValue)
            {
                return (calcValue / baseValue).ToPercent();
            }
            return 0;
        }

        /// <summary>
        /// 値をパーセントにする
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>パーセント</returns>
        public static double ToPercent(this double value)
        {
            // A ratio of 0.125 becomes 12.5. No rounding or clamping is done, so values above 1
            // give more than 100.
            return value * CalcValuePercent;
        }

        /// <summary>
        /// 枚数計算（切り捨て指定）
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>切り捨てた整数値</returns>
        public static int ToIntFloor(this double value)
        {
            // Floor goes toward negative infinity, so 2.9 gives 2 and -2.1 gives -3. Values beyond
            // int range overflow in the cast.
            return (int)Math.Floor(value);
        }
    }
}
