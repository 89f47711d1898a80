/*
 * OperationResult stands for a result with no payload, with Empty as a shared instance.
 * OperationResult<T> wraps a payload, and both From methods build the same wrapper.
 */
namespace MIROVIA.DataAccess
{
    public class OperationResult
    {
        internal static readonly OperationResult Empty = new OperationResult();

        public static OperationResult<T> From<T>(T data)
        {
            return new OperationResult<T> { Result = data };
        }
    }

    public class OperationResult<T>
    {
        public T Result { get; set; }

        public static OperationResult<T> From(T data)
        {
            return new OperationResult<T> { Result = data };
        }
    }
}
