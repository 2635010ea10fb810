/*
 * Checks IpcManager's posts to the agent service by starting an HttpListener at
 * TrayConstants.AgentServiceEndPoint, catching one request and comparing its method, path and JSON
 * body. Failures are read from the recording Serilog fake: a send with nothing listening must end
 * in an Error entry rather than an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Brimerel.Agent.Shell.Services.Ipc;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brimerel.Agent.Shell.Tests
{
    public class IpcManagerTests
    {
        private readonly RecordingSerilogLogger _serilog = new RecordingSerilogLogger();
        private readonly IpcManager _ipcManager;

        public IpcManagerTests()
        {
            _ipcManager = new IpcManager(new TrayLogger(new FakeAppSettings(), _serilog));
        }

        /// <summary>
        /// Answers one request at the agent service's endpoint and returns its method, path and body.
        /// </summary>
        private static Tuple<string, string, string> ReceiveOne(Action send)
        {
            using (var listener = new HttpListener())
            {
                // HttpListener prefixes must end with a slash, so one is appended to the endpoint.
                listener.Prefixes.Add(TrayConstants.AgentServiceEndPoint + "/");
                // The listener starts before the send so the request has something to connect to;
                // GetContext inside the task blocks until one request arrives.
                listener.Start();
                var received = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        body = reader.ReadToEnd();
                    }

                    // Closing the response lets the sender's request complete.
                    context.Response.Close();
                    return Tuple.Create(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
                });

                send();
                // The ten-second limit turns a request that never arrives into a failed assertion
                // instead of a hung run.
                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                return received.Result;
            }
        }

        [Fact]
        public void SendClientInfo_PostsHostInfoAsJson()
        {
            var request = ReceiveOne(_ipcManager.SendClientInfo);

            Assert.Equal("POST", request.Item1);
            Assert.Equal("/agent/general/sendClientInfo", request.Item2);
            var info = JObject.Parse(request.Item3);
            Assert.Equal(Environment.MachineName, (string)info["MachineName"]);
            Assert.Equal(Environment.UserName, (string)info["UserName"]);
            Assert.True((bool)info["IsTrayUI"]);
            Assert.DoesNotContain(_serilog.Entries, e => e.Item1 == "Error");
        }

        [Fact]
        public void SendOpenTrayUI_PostsToOpenTrayUi()
        {
            var request = ReceiveOne(_ipcManager.SendOpenTrayUI);

            Assert.Equal("POST", request.Item1);
            Assert.Equal("/agent/general/opentrayui", request.Item2);
            Assert.DoesNotContain(_serilog.Entries, e => e.Item1 == "Error");
        }

        [Fact]
        public void SendOpenTrayUI_WithNothingListening_LogsFailure()
        {
            // With no listener the post cannot connect; the call must still return normally and
            // log the failure as the last entry.
            _ipcManager.SendOpenTrayUI();

            Assert.Equal("Error", _serilog.Entries.Last().Item1);
        }
    }
}
