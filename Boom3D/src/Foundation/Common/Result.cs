using System;

namespace Foundation.Common
{
    /// <summary>
    /// The outcome of an operation: success, or a failure with an error code and message.
    /// </summary>
    public class Result
    {
        protected Result(bool isSuccess, Error error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public bool IsSuccess { get; }

        /// <summary>
        /// The failure's details; null on success.
        /// </summary>
        public Error Error { get; }

        public static Result Success() => new Result(true, null);

        public static Result Failure(int code, string message = null, Exception exception = null) =>
            new Result(false, new Error(code, message, exception));
    }

    /// <summary>
    /// A result that carries a value on success.
    /// </summary>
    public class Result<T> : Result
    {
        private Result(bool isSuccess, T value, Error error) : base(isSuccess, error)
        {
            Value = value;
        }

        public T Value { get; }

        public static Result<T> Success(T value) => new Result<T>(true, value, null);

        public static new Result<T> Failure(int code, string message = null, Exception exception = null) =>
            new Result<T>(false, default, new Error(code, message, exception));
    }

    public class Error
    {
        public Error(int code, string message, Exception exception)
        {
            Code = code;
            Message = message;
            Exception = exception;
        }

        public int Code { get; }

        public string Message { get; }

        public Exception Exception { get; }
    }
}
