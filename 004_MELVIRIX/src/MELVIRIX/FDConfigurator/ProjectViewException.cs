/*
 * Exception type carrying only a caller-supplied message, with no inner exception.
 */
using System;

namespace MELVIRIX.FDConfigurator
{
    /// <summary>
    /// 例外クラス（メッセージを受け取るもの）
    /// </summary>
    public class ProjectViewException : Exception
    {
        public ProjectViewException(string message)
            : base(message)
        {
        }
    }
}
