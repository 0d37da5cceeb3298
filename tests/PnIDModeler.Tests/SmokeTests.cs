using System.IO;
using CloudService;
using PnIDModeler;
using PnIDModeler.Web;
using Xunit;

namespace PnIDModeler.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void ProjectsList()
        {
            using (CloudServer.Start(Path.Combine(Path.GetDirectoryName(typeof(SmokeTests).Assembly.Location), "cloud.json")))
            {
                var response = (GetProjectsListResponse)AdWebServices.CreateGetProjectsListRequest().GetResponse();
                Assert.Single(response.ProjectsList);
            }
        }
    }
}
