/*
 * Success or failure wrapper. Result.Success sets IsSuccess and Value, and Result.Failure leaves
 * IsSuccess false and sets Error. The internal constructor limits creation to this assembly.
 */
namespace CYRIBEX.TransitAgent.Common.Results;

public class Result<T>
{
    public bool IsSuccess { get; init; }
    public T Value { get; init; }
    public string Error { get; init; }

    internal Result()
    {
    }
}

public static class Result
{
    public static Result<T> Success<T>(T value) =>
        new()
        {
            IsSuccess = true,
            Value = value
        };

    public static Result<T> Failure<T>(string error) =>
        new()
        {
            IsSuccess = false,
            Error = error
        };
}
