/*
 * Shorthands for OneOf results whose second case is an ErrorResponse: the first case means
 * success, the second an error.
 */
using OneOf;

namespace Telbezo.Deploy;

public static class OneOfExtensions
{
    public static bool IsSuccess<T>(this OneOf<T, ErrorResponse> result) => result.IsT0;

    public static bool IsError<T>(this OneOf<T, ErrorResponse> result) => result.IsT1;

    public static T AsSuccess<T>(this OneOf<T, ErrorResponse> result) => result.AsT0;
}
