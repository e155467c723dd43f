/*
 * Answer shapes of the service: ApiResult pairs a status with a message, ExcelResult wraps a file,
 * and UserInfo holds a version.
 */
using System.Net;
using Quadalor_Common.Definitions;

namespace Quadalor_Common.Models
{
    /// <summary>
    /// The envelope of every answer of the service.
    /// </summary>
    public class ApiResult
    {
        public HttpStatusCode code { get; set; }

        public string message { get; set; }

        public string GetMessage()
        {
            // A null or empty message gives a fallback failure text that shows the numeric status,
            // e.g. NotFound shows 404.
            return string.IsNullOrEmpty(message) ? $"服务请求失败（{(int)code}）" : message;
        }
    }

    public class ExcelResult
    {
        public int code { get; set; }

        public string message { get; set; }

        public ExcelFile data { get; set; }
    }

    public class ExcelFile
    {
        public string file { get; set; }
    }

    public class UserInfo
    {
        public UserTypeEnum Version { get; set; }
    }
}
