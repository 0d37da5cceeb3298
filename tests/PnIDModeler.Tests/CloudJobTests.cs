using PnIDModeler.Web;
using Xunit;

namespace PnIDModeler.Tests
{
    public class CloudJobTests
    {
        [Fact]
        public void ProjectsList()
        {
            using (TestCloud.Start())
            {
                var response = (GetProjectsListResponse)AdWebServices.CreateGetProjectsListRequest().GetResponse();
                Assert.Single(response.ProjectsList);
            }
        }
    }
}
