// Does the workflow host's part: runs AWF Get or AWF Post once and prints the status code and Content.
// Usage: get|post URL KEY SECRET [REGION [SERVICE [CONTENT]]]; what is not given stays unbound.
using System;
using System.Activities;
using System.Net.Http;
using Galvoza.AWS;

dynamic activity = (args[0] == "post") ? new AWSPostActivity() : (dynamic)new AWSGetActivity();
activity.Url = (InArgument<string>)args[1];
activity.Key = (InArgument<string>)args[2];
activity.SecretKey = (InArgument<string>)args[3];
if (args.Length > 4) { activity.Region = (InArgument<string>)args[4]; }
if (args.Length > 5) { activity.Service = (InArgument<string>)args[5]; }
if (args.Length > 6) { activity.InContent = (InArgument<string>)args[6]; }
activity.Response = new OutArgument<HttpResponseMessage>();
activity.Content = new OutArgument<string>();

var outputs = WorkflowInvoker.Invoke(activity);
Console.WriteLine((int)((HttpResponseMessage)outputs["Response"]).StatusCode);
Console.WriteLine(outputs["Content"]);
