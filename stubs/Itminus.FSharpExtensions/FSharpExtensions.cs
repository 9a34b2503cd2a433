// Stand-in for the Itminus.FSharpExtensions package, which NuGet does not serve here: only the
// members that FenbeRen.One calls, written from those calls. Results chained through a Task stop
// at the first error and carry it on.
using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Itminus.FSharpExtensions
{
    public static class FSharpResultFactory
    {
        public static FSharpResult<T, TErr> ToOkResult<T, TErr>(T value) => FSharpResult<T, TErr>.NewOk(value);

        public static FSharpResult<T, TErr> ToErrResult<T, TErr>(this TErr err) => FSharpResult<T, TErr>.NewError(err);
    }

    public static class FSharpResultTaskExtensions
    {
        public static Task<FSharpResult<T, TErr>> ToTask<T, TErr>(this FSharpResult<T, TErr> result) => Task.FromResult(result);

        /// <summary>
        /// Ok with the given value once the task is done.
        /// </summary>
        public static async Task<FSharpResult<T, TErr>> WithOkResult<T, TErr>(this Task task, T value)
        {
            await task;
            return FSharpResult<T, TErr>.NewOk(value);
        }

        public static async Task<FSharpResult<U, TErr>> Select<T, TErr, U>(this Task<FSharpResult<T, TErr>> source, Func<T, U> selector)
        {
            var result = await source;
            return result.IsOk
                ? FSharpResult<U, TErr>.NewOk(selector(result.ResultValue))
                : FSharpResult<U, TErr>.NewError(result.ErrorValue);
        }

        public static async Task<FSharpResult<R, TErr>> SelectMany<T, TErr, U, R>(this Task<FSharpResult<T, TErr>> source, Func<T, Task<FSharpResult<U, TErr>>> binder, Func<T, U, R> projector)
        {
            var first = await source;
            if (first.IsError)
            {
                return FSharpResult<R, TErr>.NewError(first.ErrorValue);
            }
            var second = await binder(first.ResultValue);
            return second.IsOk
                ? FSharpResult<R, TErr>.NewOk(projector(first.ResultValue, second.ResultValue))
                : FSharpResult<R, TErr>.NewError(second.ErrorValue);
        }
    }

    public static class MapNullableToResultExtensions
    {
        /// <summary>
        /// Ok with the task's value, or the error that the factory makes when the value is null.
        /// </summary>
        public static async Task<FSharpResult<T, TErr>> MapNullableToResult<T, TErr>(this Task<T?> source, Func<TErr> errorFactory) where T : class
        {
            var value = await source;
            return value != null ? FSharpResult<T, TErr>.NewOk(value) : FSharpResult<T, TErr>.NewError(errorFactory());
        }

        public static Task<FSharpResult<T, TErr>> MapNullableToResult<T, TErr>(this Task<T?> source, TErr error) where T : class =>
            source.MapNullableToResult(() => error);
    }
}
