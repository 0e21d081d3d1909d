/*
 * The outcome of an operation that reports failure instead of throwing: whether it succeeded, and
 * the error or success message that goes with it.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Ergebnis einer Operation.
    /// </summary>
    public class Result
    {
        public bool OpSucceeded { get; set; }
        public string ErrMsg { get; set; }
        public string SuccessMsg { get; set; }

        public Result(bool opSucceeded, string errMsg)
        {
            this.OpSucceeded = opSucceeded;
            this.ErrMsg = errMsg;
            this.SuccessMsg = string.Empty;
        }
    }
}
