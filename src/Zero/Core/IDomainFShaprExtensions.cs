using System.Threading.Tasks;
using Itminus.FSharpExtensions;
using Microsoft.FSharp.Core;

namespace FenbeRen.Zero.Core
{
    public static class IDomainFShaprExtensions
    {
        public static FSharpResult<T, IDomainErr> ZOk<T>(this T value) => FSharpResult<T, IDomainErr>.NewOk(value);

        public static FSharpResult<T, IDomainErr> ZErr<T>(this IDomainErr err) => FSharpResult<T, IDomainErr>.NewError(err);

        /// <summary>
        /// Ok with the given value once the task is done.
        /// </summary>
        public static Task<FSharpResult<T, IDomainErr>> ZOkWith<T>(this Task task, T value) =>
            task.WithOkResult<T, IDomainErr>(value);

        /// <summary>
        /// Ok with the task's value, or a DummyErr with the given code and message when it is null.
        /// </summary>
        public static Task<FSharpResult<T, IDomainErr>> ZCheckNotNull<T>(this Task<T?> task, string code, string message) where T : class =>
            task.MapNullableToResult<T, IDomainErr>(() => new DummyErr(code, message));
    }
}
