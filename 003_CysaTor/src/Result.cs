using System;
using System.Linq;

namespace CysaTor
{
    /// <summary>
    /// Represents the outcome of an operation that may succeed or fail.
    /// If the operation succeeds, the Value property should contain
    /// the return value. If the operation fails, the error string should
    /// contain a description of the error.
    /// Instances of this type are immutable.
    /// </summary>
    public class Result<T> : Result
    {
        /// <summary>
        /// Initializes a new instance of Result.
        /// </summary>
        protected internal Result(T value, bool success, string error)
            : base(success, error)
        {
            Value = value;
        }

        /// <summary>
        /// The value returned from a successful operation,
        /// or the default value if no value was returned.
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Performs the specified action if the operation succeeded.
        /// </summary>
        public Result OnSuccess(Action<T> action)
        {
            // A failure passes through unchanged and the action is skipped.
            if (IsFailure)
            {
                return this;
            }

            action(Value);
            return Result.Ok();
        }

        /// <summary>
        /// Performs the specified function if the operation succeeded.
        /// </summary>
        public Result<T> OnSuccess(Func<T> func)
        {
            if (IsFailure)
            {
                // The failure is rewrapped so its error carries into the new Result<T>.
                return Result.Fail<T>(ErrorMessage);
            }

            // func runs only on success, and its return value becomes the new Value.
            return Result.Ok(func());
        }

        /// <summary>
        /// Performs the specified function if the operation succeeded.
        /// </summary>
        public Result<T> OnSuccess(Func<Result<T>> func)
        {
            if (IsFailure)
            {
                return Result.Fail<T>(ErrorMessage);
            }

            // func's own Result is returned as is, so it may itself be a failure.
            return func();
        }

        /// <summary>
        /// Performs the specified function if the operation succeeded.
        /// </summary>
        public Result OnSuccess(Func<T, Result> func)
        {
            if (IsFailure)
            {
                // The failure is returned as a plain Result, and func is not called.
                return this;
            }

            return func(Value);
        }

        /// <summary>
        /// Calls a function, passing either the value if the operation succeeded,
        /// or the error message if the operation failed.
        /// </summary>
        public T OnBoth(Func<Result, T> func)
        {
            // func always runs, on success and on failure alike, so it must check IsFailure
            // itself.
            return func(this);
        }
    }

    /// <summary>
    /// The outcome of an operation that returns no value: success, or failure with an error
    /// message. Instances of this type are immutable.
    /// </summary>
    public class Result
    {
        protected Result(bool success, string error)
        {
            IsSuccess = success;
            ErrorMessage = error;
        }

        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        /// <summary>
        /// The description of the error, or null on success.
        /// </summary>
        public string ErrorMessage { get; }

        public static Result Ok() => new Result(true, null);

        public static Result Fail(string message) => new Result(false, message);

        public static Result<T> Ok<T>(T value) => new Result<T>(value, true, null);

        public static Result<T> Fail<T>(string message) => new Result<T>(default(T), false, message);
    }
}
