namespace CALNELIA.AppCore.ApiResult;

/// <summary>接口返回结果</summary>
public class ApiResult<T>
{
    public int Code { get; set; }

    public string Message { get; set; } = string.Empty;

    public T? Data { get; set; }

    public bool IsSuccess() => Code == 200;

    public static ApiResult<T> OK(T? data = default) => new ApiResult<T>() { Code = 200, Message = "OK", Data = data };

    public static ApiResult<T> Fail(string message, int code = 500) => new ApiResult<T>() { Code = code, Message = message };
}
