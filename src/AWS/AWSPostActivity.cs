/*
 * Workflow activity that sends one HTTP POST with a string body and outputs the response message
 * and its body text. Execute gathers its inputs with the same defaults as the GET activity, wraps
 * the body in StringContent, and blocks through AsyncHelper.RunSync, first on the request and then
 * on reading the response.
 */
using Amazon.Runtime;
using System.Activities;
using System.ComponentModel;

using System.Net.Http;

namespace Galvoza.AWS
{
    [Category(Strings.CATEGORY)]
    [DisplayName(Strings.ACTIVITY_POST_NAME)]
    public class AWSPostActivity : CodeActivity
    {

        [Category(Strings.CATEGORY_INPUT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> Url
        { get; set; }

        [Category(Strings.CATEGORY_INPUT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> Key
        { get; set; }

        [Category(Strings.CATEGORY_INPUT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> SecretKey
        { get; set; }


        [Category(Strings.CATEGORY_INPUT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> Region
        { get; set; }


        [Category(Strings.CATEGORY_INPUT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> Service
        { get; set; }


        [Category(Strings.CATEGORY_INPUT)]
        [DisplayName(Strings.IN_CONTENT)]
        [Description(Strings.EMPTY)]
        public InArgument<string> InContent
        { get; set; }


        [Category(Strings.CATEGORY_OUTPUT)]
        [Description(Strings.EMPTY)]
        public OutArgument<HttpResponseMessage> Response
        { get; set; }

        [Category(Strings.CATEGORY_OUTPUT)]
        [Description(Strings.EMPTY)]
        public OutArgument<string> Content
        { get; set; }
        
        protected override void Execute(CodeActivityContext context)
        {
            string url = (Url != null) ? Url.Get(context) : string.Empty;

            // An unbound InContent, or one that evaluates to null, sends an empty body.
            string content = (InContent != null) ? InContent.Get(context) ?? string.Empty : string.Empty;

            string key = (Key != null) ? Key.Get(context) : string.Empty;

            string secretKey = (SecretKey != null) ? SecretKey.Get(context) : string.Empty;

            // Region and service fall back to "eu-west-1" and "execute-api" in two cases: when the
            // argument is unbound (handled here) and when it is bound but evaluates to null or
            // empty (handled just below).
            string region = (Region != null) ? Region.Get(context) : "eu-west-1";

            string service = (Service != null) ? Service.Get(context) : "execute-api";

            if (string.IsNullOrEmpty(region)) { region = "eu-west-1"; }

            if (string.IsNullOrEmpty(service)) { service = "execute-api"; }

            // The credentials carry only the key pair, with no session token.
            var credentials = new ImmutableCredentials(key, secretKey, null);

            using var client = new HttpClient();

            using HttpContent inHttpContent = new StringContent(content);

            // The StringContent is disposed only when Execute returns, which is after the request
            // has been sent and the response body read.
            var response = AsyncHelper.RunSync(async () => await client.PostAsync(url, inHttpContent, region, service, credentials));

            // Reading the body also blocks, so Content holds the full text before Execute returns;
            // the response message is left undisposed for the Response output.
            var responseContent = AsyncHelper.RunSync(async () => await response.Content.ReadAsStringAsync());

            Content.Set(context, responseContent);

            Response.Set(context, response);

        }
       
    }
}
