/*
 * Checks that PrintHandler answers 404, on a hand-built HttpContext, when the query lacks a page
 * or a document, or gives a document that is not a number.
 */
using System.IO;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace CustomerPanel.Tests
{
    public class PrintRuleTests
    {
        [Theory]
        [InlineData("documentId=1")]
        [InlineData("pageId=2")]
        [InlineData("pageId=2&documentId=first")]
        public async Task WithoutAPageAndADocumentTheAnswerIs404(string query)
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/PrintHandler.axd", query), new HttpResponse(new StringWriter()));
            await new PrintHandler().ProcessRequestAsync(context);
            Assert.Equal(404, context.Response.StatusCode);
        }
    }
}
