/*
 * Drives the proofreading service client against a local HTTP server provided by a class fixture.
 * Every test runs against the fixture's address. The tests cover a synchronous check with offsets
 * and a saved JSON result, an asynchronous polish task polled for progress, and generating and
 * downloading a mistake spreadsheet. The last test points the client at a port with no service and
 * checks the failure answer. `AssertAt` checks that returned positions are character offsets into
 * the submitted text.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Quadalor_Common.Models;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.ExportExcelEntities;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes;
using Quadalor_Common.Models.Services.Entities.Correction;
using Xunit;

namespace TortaZa.Tests
{
    /// <summary>
    /// The service client against the stand-in of the proofreading service (stubs/ApiServer).
    /// </summary>
    public class ServiceTests : IClassFixture<ApiServerFixture>
    {
        private readonly ApiServerFixture server;

        public ServiceTests(ApiServerFixture server)
        {
            this.server = server;
            // The fixture's address is written into the shared settings for every test, because
            // the client reads the service address from there rather than taking it as an
            // argument.
            App.Setting.Systemd.ServiceAddress.Values = server.Address;
            // Retries are turned off for the whole class, including the test that expects the
            // connection to fail.
            Service.retryTime = 0;
        }

        [Fact]
        public async Task CorrectAnswersTheTableWordsAtTheirPositions()
        {
            // "按装" starts at offset 2, and "再接再励" is on the second line after "\n". The "，。" pair
            // is not expected among the checklist words.
            string text = "今天按装了新软件，。\n大家再接再励。";
            string jsonPath = Path.GetTempFileName();
            try
            {
                ApiResult result = await Service.CorrectAsync(text, "101", "", "task-1", "1/1", jsonPath, "报告.docx", "");

                CorrectBriefResult brief = Assert.IsType<CorrectBriefResult>(result);
                Assert.Equal(HttpStatusCode.OK, brief.code);
                Assert.Equal(new[] { "按装", "再接再励" }, brief.checklist.Select(x => x.Word));
                AssertAt(brief.checklist[0], text, "按装", "安装");
                AssertAt(brief.checklist[1], text, "再接再励", "再接再厉");
                // The context of a mistake is its own line, "大家再接再励。", not the whole submitted
                // text.
                Assert.Equal("大家再接再励。", brief.checklist[1].Context);
                // The result is appended to the JSON file, and the last line holds this call's two
                // checklist items.
                CorrectBriefResult saved = JsonConvert.DeserializeObject<CorrectBriefResult>(File.ReadAllLines(jsonPath).Last());
                Assert.Equal(2, saved.checklist.Count);
            }
            finally
            {
                File.Delete(jsonPath);
            }
        }

        [Fact]
        public async Task PolishTaskCompletesThroughProgressPolling()
        {
            string text = "这个方案非常的好。";

            CorrectBriefResult started = Assert.IsType<CorrectBriefResult>(await Service.PolishAsync(text, null));
            Assert.True(started.async);
            // While the task is running, the progress call answers a double. Once the task is
            // finished, it answers the finished result instead.
            object progress = await Service.GetPolishProgressAsync(started.task_id);
            Assert.IsType<double>(progress);
            // The loop polls at most ten more times and stops as soon as a result that is not a
            // double comes back.
            for (int i = 0; i < 10 && progress is double; i++)
            {
                progress = await Service.GetPolishProgressAsync(started.task_id);
            }

            CorrectBriefResult done = Assert.IsType<CorrectBriefResult>(progress);
            // In "这个方案非常的好。", the one mistake "非常的好" spans offsets 4 to 8 and is to be replaced by
            // "非常好".
            AssertAt(Assert.Single(done.checklist), text, "非常的好", "非常好");
        }

        [Fact]
        public async Task GeneratedSheetDownloadsWithOneRowPerItem()
        {
            ExportMistakeItem[] items =
            {
                new ExportMistakeItem { context = "今天按装了新软件。", word = "按装", page = "1", suggest = new[] { "安装" }, position = 2, type = new MistakeType { id = 10101, belongId = 101, name = "错别字" }, um_error_level = 1 },
                new ExportMistakeItem { context = "截止到今天。", word = "截止到", page = "2", suggest = new[] { "截至" }, position = 30, type = new MistakeType { id = 10201, belongId = 102, name = "词语搭配" }, um_error_level = 2 }
            };

            // The call returns the raw response text. `CheckResponse` then parses it into the
            // `ExcelResult` passed by ref.
            string origin = await Service.GenerateMistakeListExcel(items, "勘误表.xlsx");
            ExcelResult response = null;
            Service.CheckResponse(origin, ref response);

            Assert.Equal(200, response.code);
            Assert.StartsWith(server.Address + "/", response.data.file);
            byte[] bytes;
            using (WebClient client = new WebClient())
            {
                bytes = await client.DownloadDataTaskAsync(response.data.file);
            }
            ISheet sheet = new XSSFWorkbook(new MemoryStream(bytes)).GetSheetAt(0);
            // `LastRowNum` is zero-based and row 0 is the header, so two items give a last row
            // index of 2.
            Assert.Equal(items.Length, sheet.LastRowNum);
            for (int i = 0; i < items.Length; i++)
            {
                // Item i is expected in sheet row i + 1, in the order the items were sent.
                Assert.Contains(items[i].word, sheet.GetRow(i + 1).Cells.Select(x => x.StringCellValue));
            }
        }

        [Fact]
        public async Task CheckWithoutServiceAnswersTheFailure()
        {
            // `FreePort` gives a port on which nothing is listening, so the request cannot
            // connect.
            App.Setting.Systemd.ServiceAddress.Values = "http://127.0.0.1:" + ApiServerFixture.FreePort();

            ApiResult result = await Service.CorrectAsync("今天按装了新软件。", "", "", "task-4", "1/1", null, "报告.docx", "");

            Assert.NotEqual(HttpStatusCode.OK, result.code);
            // The failure still comes back as an `ApiResult` with a non-OK code and a failure
            // message, not as an exception.
            Assert.Contains("服务请求失败", result.GetMessage());
        }

        private static void AssertAt(CorrectionMistake mistake, string text, string word, string suggestion)
        {
            // `IndexOf` finds the first occurrence of the word, which the tests rely on because
            // each word appears only once in their text.
            Assert.Equal(text.IndexOf(word), mistake.PositionStart);
            Assert.Equal(text.IndexOf(word) + word.Length, mistake.PositionEnd);
            Assert.Equal(word, mistake.Word);
            Assert.Equal(suggestion, mistake.Suggestions[0].Suggestion);
        }
    }
}
