using Microsoft.Office.Interop.Word;
using TortaZa.Model.HostApplications;
using Xunit;

namespace TortaZa.Tests
{
    public class FlowTests
    {
        [Fact]
        public void ExportedPageIsTheOneTheMistakeStandsOn()
        {
            Document document = new Document("pages.docx", "第一页\f第二页按装");

            Assert.Equal(1, DocumentAssembly.GetIndexPageNumber(document.Range(0, 3)));
            Assert.Equal(2, DocumentAssembly.GetIndexPageNumber(document.Range(7, 9)));
        }
    }
}
