// The program's start for the Android head (005): does Android's part and no more. It runs the main thread, creates the
// activity Quavatia.Droid.MainActivity and drives it (OnCreate, OnStart), grants the permissions it asks for, and passes
// each line of standard input (one JSON object) to the app's IPC controller on the main thread, printing the reply as one
// JSON line: {"Status": <name>, "Message": {...}}. End of input closes the activity (OnDestroy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Quavatia.Droid;
using Quavatia.IPC;

namespace AndroidHost
{
    static class Program
    {
        static readonly JsonSerializerSettings replySettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            Converters = { new StringEnumConverter() },
        };

        static int Main()
        {
            var mainLoop = new MainLoop();
            Application.SynchronizationContext = mainLoop;

            var instrumentation = new Instrumentation();
            instrumentation.PermissionsRequested += (activity, permissions, requestCode) =>
            {
                // Every requested permission is granted at once, unlike Android, which lets the
                // user allow or deny each one.
                var grants = permissions.Select(p => Permission.Granted).ToArray();
                mainLoop.Post(_ => activity.OnRequestPermissionsResult(requestCode, permissions, grants), null);
            };

            MainActivity mainActivity = null;
            mainLoop.Post(_ =>
            {
                mainActivity = new MainActivity();
                instrumentation.CallActivityOnCreate(mainActivity, null);
                // The activity gets only OnCreate and OnStart, while Android goes on to call
                // OnResume.
                instrumentation.CallActivityOnStart(mainActivity);
            }, null);

            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    Console.Out.WriteLine(Answer(mainLoop, line));
                    Console.Out.Flush();
                }
                // The end of input goes straight to OnDestroy, skipping the OnPause and OnStop
                // that Android calls before it.
                mainLoop.Post(_ => instrumentation.CallActivityOnDestroy(mainActivity), null);
                mainLoop.Quit();
            })
            {
                IsBackground = true,
                Name = "IPC input",
            };
            input.Start();

            mainLoop.Run();
            return 0;
        }

        /// <summary>Processes one request line on the main thread and gives the reply line.</summary>
        static string Answer(MainLoop mainLoop, string line)
        {
            Dictionary<string, object> request;
            try
            {
                request = ToRequest(JToken.Parse(line));
            }
            catch (JsonException ex)
            {
                return Reply(IPCStatus.BadRequest, new Dictionary<string, object> { ["Error Description"] = "Not a JSON object: " + ex.Message });
            }
            if (request == null)
                return Reply(IPCStatus.BadRequest, new Dictionary<string, object> { ["Error Description"] = "Not a JSON object." });

            var done = new TaskCompletionSource<IPCMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            mainLoop.Post(async _ =>
            {
                try
                {
                    done.SetResult(await Controller.ProcessIncomeRequests(request));
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);

            try
            {
                var reply = done.Task.GetAwaiter().GetResult();
                return Reply(reply.Status, reply.Message);
            }
            catch (Exception ex)
            {
                return Reply(IPCStatus.BadRequest, new Dictionary<string, object> { ["Error Description"] = ex.Message });
            }
        }

        static Dictionary<string, object> ToRequest(JToken token)
        {
            if (!(token is JObject json))
                return null;
            var request = new Dictionary<string, object>();
            foreach (var property in json.Properties())
                request[property.Name] = property.Value is JValue value ? value.Value : property.Value.ToString(Formatting.None);
            return request;
        }

        static string Reply(IPCStatus status, Dictionary<string, object> message)
        {
            return JsonConvert.SerializeObject(new { Status = status, Message = message }, replySettings);
        }
    }
}
