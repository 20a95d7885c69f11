/*
 * Result codes for requests. The positive values use HTTP status numbers, and None is zero. The
 * two negative values cannot come from HTTP; they mark the login-state and offline results.
 */
namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// 请求结果代码
    /// </summary>
    public enum RequestResultCode
    {
        None = 0,
        OK = 200,
        Created = 201,
        Accepted = 202,
        NoContent = 204,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        NotAllowed = 405,
        ErrorVersion = 417,
        ErrorParam = 414,
        ErrorServer = 500,
        NotImplemented = 501,
        Unavailable = 503,
        ErrorLoginState = -100,
        Offline = -200
    }
}
