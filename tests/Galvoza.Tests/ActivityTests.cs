using System.Activities;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Galvoza.AWS;
using Xunit;

namespace Galvoza.Tests
{
    /// <summary>
    /// Runs the activities through WorkflowInvoker against the endpoint stand-in on a free loopback port.
    /// </summary>
    public class ActivityTests
    {
        /// <summary>
        /// The static initializer runs once, so every test shares one listener, and the prefix ends
        /// in a slash so that Url plus a path forms a full address.
        /// </summary>
        private static readonly string Url = StartEndpoint();

        private static string StartEndpoint()
        {
            // Port 0 makes the OS pick a free loopback port, and the probe is stopped so that
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            // Serve adds the prefix and calls Start before its first await, so requests are
            // accepted once this returns; the discarded task keeps answering for the rest of the
            // test run.
            _ = AwsEndpoint.Endpoint.Serve(prefix, "AKIDEXAMPLE", "mysecret", "eu-west-1", "execute-api");
            return prefix;
        }

        /// <summary>
        /// Indexing throws KeyNotFoundException if an activity left either OutArgument unset,
        /// because WorkflowInvoker only returns properties that received a value.
        /// </summary>
        private static (HttpStatusCode, object) Run(CodeActivity activity)
        {
            var outputs = WorkflowInvoker.Invoke(activity);
            return (((HttpResponseMessage)outputs["Response"]).StatusCode, outputs["Content"]);
        }

        [Fact]
        public void GetWithRegionAndServiceUnboundIsSignedForTheDefaults()
        {
            // Region and Service are never set, and the endpoint answers 200 only for a
            // eu-west-1/execute-api scope, so success shows those are the defaults; the expected
            // text ends in a space because the echo appends the empty GET body.
            var get = new AWSGetActivity { Url = Url + "prod/items?id=7", Key = "AKIDEXAMPLE", SecretKey = "mysecret",
                Response = new OutArgument<HttpResponseMessage>(), Content = new OutArgument<string>() };
            Assert.Equal((HttpStatusCode.OK, "GET /prod/items?id=7 "), Run(get));
        }

        [Fact]
        public void PostSignsAndSendsItsBody()
        {
            var post = new AWSPostActivity { Url = Url + "prod/items", Key = "AKIDEXAMPLE", SecretKey = "mysecret", InContent = "{\"name\":\"pen\"}",
                Response = new OutArgument<HttpResponseMessage>(), Content = new OutArgument<string>() };
            Assert.Equal((HttpStatusCode.OK, "POST /prod/items {\"name\":\"pen\"}"), Run(post));
        }

        [Fact]
        public void WrongSecretReturns403WithTheEndpointsMessage()
        {
            // The key and scope are right, so Check gets as far as the final comparison and its
            // mismatch message comes back as Content.
            var get = new AWSGetActivity { Url = Url + "prod/items", Key = "AKIDEXAMPLE", SecretKey = "wrong",
                Response = new OutArgument<HttpResponseMessage>(), Content = new OutArgument<string>() };
            var (status, content) = Run(get);
            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Contains("signature does not match", (string)content);
        }

        [Fact]
        public void EmptyRegionFallsBackToTheDefaultInBothActivities()
        {
            // An empty Region, and not only an unbound one, must still sign for eu-west-1, or the
            // endpoint would refuse the scope with 403.
            var get = new AWSGetActivity { Url = Url, Key = "AKIDEXAMPLE", SecretKey = "mysecret", Region = "",
                Response = new OutArgument<HttpResponseMessage>(), Content = new OutArgument<string>() };
            var post = new AWSPostActivity { Url = Url, Key = "AKIDEXAMPLE", SecretKey = "mysecret", Region = "",
                Response = new OutArgument<HttpResponseMessage>(), Content = new OutArgument<string>() };
            Assert.Equal(HttpStatusCode.OK, Run(get).Item1);
            Assert.Equal(HttpStatusCode.OK, Run(post).Item1);
        }
    }
}
