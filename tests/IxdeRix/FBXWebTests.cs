/*
 * Checks how FBXWeb.Authenticate reports a sign-in refused with 401 and one with nothing
 * listening, and that UserDetails stays null in both cases.
 */
using IxdeRix;
using System;
using System.Text;
using Xunit;

namespace BradeVan.Tests
{
    public class FBXWebTests
    {
        [Fact]
        public void SignInRefusedByTheServiceIsReportedAsFailed()
        {
            using (var server = new IxdeRixTestServer(req => Tuple.Create(401, Encoding.UTF8.GetBytes("refused"))))
            {
                var web = new FBXWeb(server.Url + "api/", "user1", "token1");

                Assert.Equal(FBXWebResult.Failed, web.Authenticate());
                Assert.Null(web.UserDetails);
                // The user id and token go out as the id and at query parameters of userdetails
                // under the given base address.
                Assert.Equal("/api/userdetails?id=user1&at=token1", server.LastPathAndQuery);
            }
        }

        [Fact]
        public void SignInWithNoServiceIsReportedAsConnectionProblem()
        {
            // The port was just released, so the connection is refused.
            var web = new FBXWeb("http://127.0.0.1:" + IxdeRixTestServer.FreePortWithNoServer() + "/api/", "user1", "token1");

            Assert.Equal(FBXWebResult.ConnectionProblem, web.Authenticate());
            Assert.Null(web.UserDetails);
        }
    }
}
