/*
 * Wraps a single boolean outcome that defaults to false.
 */
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class OperationResultBoolean
    {
        public bool Result { get; set; } = false;

        /// <summary>
        /// Shared by every caller, so setting Result on it changes it for every holder.
        /// </summary>
        internal readonly static OperationResultBoolean True = new OperationResultBoolean()
        {
            Result = true
        };
    }
}
