// Stand-in of the remote proofreading service, for development and tests: writes the exported
// mistake list into an .xlsx sheet with NPOI.
using System.Text.Json.Serialization;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ApiServer
{
    /// <summary>
    /// One row of the list, as the add-in's ExportMistakeItem posts it.
    /// </summary>
    public class ExportItem
    {
        public string Context { get; set; }

        public string Word { get; set; }

        public string Page { get; set; }

        public string[] Suggest { get; set; }

        [JsonPropertyName("handle_status")]
        public int HandleStatus { get; set; }

        public int Position { get; set; }

        public MistakeType Type { get; set; }

        [JsonPropertyName("um_error_level")]
        public int ErrorLevel { get; set; }
    }

    public static class MistakeSheet
    {
        private static readonly string[] Header = { "序号", "上下文", "错误内容", "修改建议", "页码", "错误类型", "错误级别", "位置", "处理状态" };

        private static readonly string[] Levels = { "", "高", "中", "低", "自定义", "风险" };

        private static readonly string[] Statuses = { "未处理", "已修改", "已忽略" };

        /// <summary>
        /// Writes a header row and one row per item into a new workbook at the path.
        /// </summary>
        public static void Write(IReadOnlyList<ExportItem> items, string path)
        {
            using XSSFWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("勘误表");
            WriteRow(sheet.CreateRow(0), Header);
            for (int i = 0; i < items.Count; i++)
            {
                ExportItem item = items[i];
                WriteRow(sheet.CreateRow(i + 1), new[]
                {
                    (i + 1).ToString(),
                    item.Context,
                    item.Word,
                    string.Join("、", item.Suggest ?? Array.Empty<string>()),
                    item.Page,
                    item.Type?.Name,
                    Name(Levels, item.ErrorLevel),
                    item.Position.ToString(),
                    Name(Statuses, item.HandleStatus)
                });
            }
            int[] widths = { 6, 60, 16, 16, 6, 12, 8, 8, 10 };
            for (int i = 0; i < widths.Length; i++)
            {
                sheet.SetColumnWidth(i, widths[i] * 256);
            }
            using FileStream stream = File.Create(path);
            workbook.Write(stream);
        }

        private static void WriteRow(IRow row, string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                row.CreateCell(i).SetCellValue(values[i] ?? "");
            }
        }

        private static string Name(string[] names, int value)
        {
            return value >= 0 && value < names.Length ? names[value] : value.ToString();
        }
    }
}
