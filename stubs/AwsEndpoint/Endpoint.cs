// Stand-in for an AWS endpoint that takes Signature Version 4 requests (API Gateway's execute-api by
// default). It recomputes each request's signature with its own key pair, region and service, answers
// 403 with a message when anything differs, else 200 echoing "METHOD PATH?QUERY BODY".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AwsEndpoint
{
    /// <summary>
    /// Main takes the listen prefix, key and secret from its arguments, with eu-west-1 and
    /// execute-api as the default region and service. Serve reads each whole body, lets Check judge
    /// the signature, then writes the refusal or the echo.
    /// </summary>
    public static class Endpoint
    {
        public static async Task Main(string[] args)
        {
            await Serve(args[0], args[1], args[2], args.Length > 3 ? args[3] : "eu-west-1", args.Length > 4 ? args[4] : "execute-api");
        }

        /// <summary>
        /// Starts listening on prefix before it returns, then answers each request in turn.
        /// </summary>
        public static async Task Serve(string prefix, string key, string secret, string region, string service)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            while (true)
            {
                var context = await listener.GetContextAsync();
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                string error = Check(context.Request, body.ToArray(), key, secret, region, service);
                context.Response.StatusCode = (error == null) ? 200 : 403;
                string answer = error ?? $"{context.Request.HttpMethod} {context.Request.RawUrl} {Encoding.UTF8.GetString(body.ToArray())}";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
                context.Response.Close();
            }
        }

        /// <summary>
        /// Returns why the request's signature is refused, or null when it is the one this endpoint computes.
        /// </summary>
        private static string Check(HttpListenerRequest request, byte[] body, string key, string secret, string region, string service)
        {
            var authorization = Regex.Match(request.Headers["Authorization"] ?? string.Empty,
                @"^AWS4-HMAC-SHA256 Credential=([^/]*)/(\d{8})/([^/]*)/([^/]*)/aws4_request, ?SignedHeaders=([^,]*), ?Signature=(\w+)$");
            if (!authorization.Success) { return "Missing or malformed Authorization header"; }
            if (authorization.Groups[1].Value != key) { return "Unknown access key " + authorization.Groups[1].Value; }
            if (authorization.Groups[3].Value != region || authorization.Groups[4].Value != service)
            {
                return $"Credential scope must name {region}/{service}";
            }

            // Real AWS refuses an X-Amz-Date more than about fifteen minutes from its clock. This
            // stub never looks at the time, nor checks that the scope's date matches X-Amz-Date.
            string date = authorization.Groups[2].Value;
            string signedHeaders = authorization.Groups[5].Value;
            string[] target = request.RawUrl.Split('?', 2);
            var queryPairs = (target.Length > 1 ? target[1] : string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Contains('=') ? pair : pair + "=").OrderBy(pair => pair, StringComparer.Ordinal);
            string canonicalHeaders = string.Concat(signedHeaders.Split(';').Select(name => $"{name}:{request.Headers[name]?.Trim()}\n"));
            string canonicalRequest = string.Join("\n", request.HttpMethod, target[0], string.Join("&", queryPairs),
                canonicalHeaders, signedHeaders, Convert.ToHexStringLower(SHA256.HashData(body)));

            string scope = $"{date}/{region}/{service}/aws4_request";
            string stringToSign = string.Join("\n", "AWS4-HMAC-SHA256", request.Headers["X-Amz-Date"], scope,
                Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(canonicalRequest))));
            byte[] signingKey = Encoding.UTF8.GetBytes("AWS4" + secret);
            foreach (string part in new[] { date, region, service, "aws4_request" })
            {
                signingKey = HMACSHA256.HashData(signingKey, Encoding.UTF8.GetBytes(part));
            }
            string signature = Convert.ToHexStringLower(HMACSHA256.HashData(signingKey, Encoding.UTF8.GetBytes(stringToSign)));
            return (signature == authorization.Groups[6].Value) ? null : "The request signature does not match the one computed with this endpoint's secret";
        }
    }
}
