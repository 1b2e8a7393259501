/*
 * Checks that SDataSystemUri splits an SData address into service, parenthesised predicate and the
 * method after $service, rebuilds its text when those parts change, and keeps them through
 * BuildLocalPath and copying.
 */
using Sage.Common.Syndication;
using Xunit;

namespace Sage.Common.Tests.Syndication
{
    public class UriSystemTests
    {
        /// <summary>
        /// The cases show that the $service marker matches regardless of case, a leading $service
        /// is taken as the service name, empty parentheses give a null predicate, and a bare sdata
        /// path gives an empty service, not null.
        /// </summary>
        [Theory]
        [InlineData("http://localhost:8080/sdata/myService('x')/$service/getStatus", "myService", "'x'", "getStatus")]
        [InlineData("http://localhost/sdata/app/$SERVICE/run", "app", null, "run")]
        [InlineData("http://localhost/sdata/$service/run", "$service", null, null)]
        [InlineData("http://localhost/sdata/app()/contracts", "app", null, null)]
        [InlineData("http://localhost/sdata", "", null, null)]
        public void ServicePartsAreReadFromTheUri(string text, string service, string predicate, string method)
        {
            SDataSystemUri uri = new SDataSystemUri(text);

            Assert.Equal(service, uri.Service);
            Assert.Equal(predicate, uri.ServicePredicate);
            Assert.Equal(method, uri.ServiceMethod);
            // Reading the parts must not alter the text, so each input comes back unchanged.
            Assert.Equal(text, uri.ToString());
        }

        [Fact]
        public void ChangedPartsRebuildTheUri()
        {
            SDataSystemUri uri = new SDataSystemUri("http://localhost:8080/sdata/myService('x')/$service/getStatus?format=xml");

            uri.Service = "other";
            uri.ServicePredicate = "'y'";
            uri.ServiceMethod = "run";
            Assert.Equal("http://localhost:8080/sdata/other('y')/$service/run?format=xml", uri.ToString());

            // Clearing the method drops both the $service marker and the method, but keeps the
            // predicate and the query string.
            uri.ServiceMethod = null;
            Assert.Equal("http://localhost:8080/sdata/other('y')?format=xml", uri.ToString());
        }

        [Fact]
        public void BuildLocalPathPointsAtThisMachine()
        {
            SDataSystemUri uri = new SDataSystemUri("https://remote:8443/other/app");

            // The expected text replaces the scheme, host, port and old path, so nothing of the
            // remote address is kept.
            uri.BuildLocalPath("myService", "$service", "getStatus");

            Assert.Equal("http://localhost/sdata/myService/$service/getStatus", uri.ToString());
            Assert.Equal("myService", uri.Service);
            Assert.Equal("getStatus", uri.ServiceMethod);
        }

        [Fact]
        public void CopyOfAReadUriHasTheSameParts()
        {
            SDataSystemUri uri = new SDataSystemUri("http://localhost/sdata/myService('x')/$service/getStatus");
            // The parts are read before copying, so the copy is checked against a source that is
            // already parsed.
            Assert.Equal("getStatus", uri.ServiceMethod);

            SDataSystemUri copy = new SDataSystemUri(uri);

            Assert.Equal(new[] { "myService", "'x'", "getStatus", uri.ToString() },
                new[] { copy.Service, copy.ServicePredicate, copy.ServiceMethod, copy.ToString() });
        }
    }
}
