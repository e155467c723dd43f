using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quadalor_Common.Models;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.ExportExcelEntities;
using Quadalor_Common.Models.Services.Entities.Correction;
using Serilog;

namespace TortaZa
{
    /// <summary>
    /// The client of the proofreading service: JSON over HTTP to the address in the settings. A
    /// request that fails is tried again up to MaxRetry times in all (retryTime counts them), and
    /// is then answered with the code and message of the failure.
    /// </summary>
    public static class Service
    {
        public const int MaxRetry = 3;

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        /// <summary>
        /// Failed tries since the counter was last reset.
        /// </summary>
        public static int retryTime = 0;

        /// <summary>
        /// The signed-in user; null until a login sets it.
        /// </summary>
        public static UserInfo LoginedUser { get; set; }

        private static string Address => App.Setting.Systemd.ServiceAddress.Values.TrimEnd('/');

        /// <summary>
        /// Posts the body and answers the service's JSON, or, once the tries are used up, the JSON
        /// of an ApiResult that says what failed.
        /// </summary>
        private static async Task<string> PostAsync(string path, object body)
        {
            while (true)
            {
                try
                {
                    StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.PostAsync(Address + path, content).ConfigureAwait(false))
                    {
                        string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            return json;
                        }
                        throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    Log.Warning(ex, "Request {0} failed.", path);
                    if (++retryTime >= MaxRetry)
                    {
                        return JsonConvert.SerializeObject(new ApiResult { code = HttpStatusCode.ServiceUnavailable, message = $"服务请求失败：{ex.Message}" });
                    }
                    await Task.Delay(200 * retryTime).ConfigureAwait(false);
                }
            }
        }

        private static async Task<CorrectBriefResult> CheckAsync(string path, object body, string jsonPath = null)
        {
            string json = await PostAsync(path, body).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(jsonPath))
            {
                File.AppendAllText(jsonPath, json + Environment.NewLine);
            }
            return JsonConvert.DeserializeObject<CorrectBriefResult>(json);
        }

        public static async Task<ApiResult> CorrectAsync(string text, string ability, string thesaurus, string taskId, string index, string jsonPath, string fullName, string minimal)
        {
            return await CheckAsync("/api/correct", new { text, ability, thesaurus, task_id = taskId, index, file_name = Path.GetFileName(fullName), minimal }, jsonPath).ConfigureAwait(false);
        }

        public static async Task<ApiResult> PhoneticCorrectAsync(string text)
        {
            return await CheckAsync("/api/phonetic", new { text }).ConfigureAwait(false);
        }

        public static async Task<List<CorrectionMistake>> FormatCorrectAsync(string text, string ability)
        {
            return (await CheckAsync("/api/format", new { text, ability }).ConfigureAwait(false)).checklist;
        }

        public static async Task<List<CorrectionMistake>> FormulaPictureCorrectAsync(PictureFormulaCorrectionRequestEntity entity)
        {
            return (await CheckAsync("/api/formula", entity).ConfigureAwait(false)).checklist;
        }

        /// <summary>
        /// Starts a polish task; the answer carries its id (async) or the result.
        /// </summary>
        public static async Task<ApiResult> PolishAsync(string text, string jsonPath)
        {
            return await CheckAsync("/api/polish", new { text }, jsonPath).ConfigureAwait(false);
        }

        /// <summary>
        /// The task's progress (a number) while it runs, its result when it is done, null when it
        /// failed.
        /// </summary>
        public static async Task<object> GetPolishProgressAsync(string taskId)
        {
            JObject answer = JObject.Parse(await PostAsync("/api/polish/progress", new { task_id = taskId }).ConfigureAwait(false));
            if (answer.Value<int>("code") != (int)HttpStatusCode.OK)
            {
                return null;
            }
            JToken progress = answer["progress"];
            if (progress != null && progress.Type != JTokenType.Null)
            {
                return progress.Value<double>();
            }
            return answer.ToObject<CorrectBriefResult>();
        }

        public static async Task StopPolishAsync(string taskId)
        {
            await PostAsync("/api/polish/stop", new { task_id = taskId }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the error to the service; answers the id it was filed under.
        /// </summary>
        public static async Task<string> UploadErrLogAsync(string message, Exception exception)
        {
            JObject answer = JObject.Parse(await PostAsync("/api/errlog", new { message, detail = exception?.ToString() }).ConfigureAwait(false));
            return answer.Value<string>("id") ?? string.Empty;
        }

        /// <summary>
        /// Has the service write the mistake list into a sheet named fileName; answers its JSON,
        /// which CheckResponse reads.
        /// </summary>
        public static Task<string> GenerateMistakeListExcel(ExportMistakeItem[] items, string fileName)
        {
            return PostAsync("/api/excel", new { items, file_name = fileName });
        }

        /// <summary>
        /// Reads the service's answer; response stays null when it is not of that form.
        /// </summary>
        public static void CheckResponse<T>(string origin, ref T response) where T : class
        {
            try
            {
                response = JsonConvert.DeserializeObject<T>(origin);
            }
            catch (JsonException ex)
            {
                Log.Error(ex, "Unreadable answer: {0}", origin);
                response = null;
            }
        }

        /// <summary>
        /// Starts the local proofreading service that the settings name, unless it runs already.
        /// </summary>
        public static void StartLocalCorrectServer()
        {
            string program = App.Setting.Systemd.LocalServer.Values;
            if (string.IsNullOrEmpty(program) || Process.GetProcessesByName(Path.GetFileNameWithoutExtension(program)).Any())
            {
                return;
            }
            Process.Start(new ProcessStartInfo(program) { UseShellExecute = false, CreateNoWindow = true });
        }
    }
}
