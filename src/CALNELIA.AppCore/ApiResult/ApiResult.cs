/*
 * Wraps an API response in a status code, a message and optional data. Success means the code
 * equals 200, which OK sets; Fail defaults to 500 and leaves Data at its default.
 */
namespace CALNELIA.AppCore.ApiResult;

/// <summary>接口返回结果</summary>
public class ApiResult<T>
{
    public int Code { get; set; }

    public string Message { get; set; } = string.Empty;

    public T? Data { get; set; }

    public bool IsSuccess() => Code == StatusCodes.Status200OK;

    public static ApiResult<T> OK(T? data = default) => new ApiResult<T>() { Code = StatusCodes.Status200OK, Message = "OK", Data = data };

    public static ApiResult<T> Fail(string message, int code = StatusCodes.Status500InternalServerError) => new ApiResult<T>() { Code = code, Message = message };
}
