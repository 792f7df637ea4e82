/*
 * Starts CloudService.exe once per test class through an xUnit class fixture on a free loopback
 * port, and each test builds fresh services whose ini points at that URL from a folder of its own
 * under the temp path. Most tests first run the QR login through UserManager: they fetch the QR
 * info, start waiting for the token, then request the auth URL. The tests then check that the
 * login persists, that chats are submitted and streamed, that a stream can be stopped and that
 * configs load. The last two check the local service checker and PrivateDeployAPI. ProgramData is
 * process-wide, so NewServices must set it before AppBaseCtx is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace CyroTra.Tests
{
    /// <summary>
    /// Starts the cloud-service stand-in (stubs/CloudService) on a free loopback port for the
    /// tests of one class.
    /// </summary>
    public sealed class CloudServiceFixture : IDisposable
    {
        /// <summary>
        /// Taken from the test assembly's CodeBase URI; both CloudService.exe and the install path
        /// given to AppBaseCtx come from this folder.
        /// </summary>
        public static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(CloudServiceFixture).Assembly.CodeBase).LocalPath);

        private readonly Process _Process;
        public readonly string Url;

        public CloudServiceFixture()
        {
            // The port is picked before the process starts and is passed to it as its only
            // argument.
            Url = "http://127.0.0.1:" + FreePort();
            _Process = Process.Start(new ProcessStartInfo(Path.Combine(BinDir, "CloudService.exe"), new Uri(Url).Port.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The redirected output is read asynchronously so a full pipe cannot stall the child
            // process.
            _Process.BeginOutputReadLine();
            // Polls up to 50 times with 200 ms sleeps between checks; if the server never answers
            // the constructor still returns, and the tests fail on their first request.
            for (int i = 0; i < 50 && !AIChatRestAPI.IsServerAvailable(Url, 1).Result; i++)
            {
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Binding port 0 lets the OS choose a free port, which is read and released at once so the
        /// caller can hand it to another process.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs once after every test of the class has finished, ending the shared server process.
        /// </summary>
        public void Dispose()
        {
            _Process.Kill();
            _Process.Dispose();
        }
    }

    /// <summary>
    /// AppBaseCtx keeps its ini under %ProgramData%, which each test points at its own folder; the
    /// collection keeps these tests from running beside other tests that set it.
    /// </summary>
    [Collection("ProgramData")]
    public class UserManagerTests : IClassFixture<CloudServiceFixture>
    {
        /// <summary>
        /// One instance is shared by all tests of the class, so they all talk to the same server.
        /// </summary>
        private readonly CloudServiceFixture _Cloud;

        public UserManagerTests(CloudServiceFixture cloud)
        {
            _Cloud = cloud;
        }

        private AppServiceProvider NewServices()
        {
            // A new GUID folder per call keeps one test's stored login and ini values from
            // reaching the next.
            string dir = Path.Combine(Path.GetTempPath(), "CyroTraUserTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("ProgramData", dir);
            var appCtx = new AppBaseCtx("Word", "16.0", true, "1.0.0", CloudServiceFixture.BinDir);
            // Writing CloudServerHost into the ini sends every cloud request of this context to
            // the fixture's port.
            appCtx.IniOp.WriteString("general", "CloudServerHost", _Cloud.Url);
            return new AppServiceProvider(appCtx, null);
        }

        /// <summary>
        /// The QR login as the login dialog runs it; opening the auth URL is the user's scan.
        /// </summary>
        private static async Task SignIn(UserManager userMgr)
        {
            var (errResp, resp) = await userMgr.GetWxLoginQRCodeInfo();
            Assert.Equal(RespErrorCode.NoError, errResp.Code);
            // The wait task is created before the auth URL is requested and awaited only
            // afterwards, so it is already waiting for this rid when the login completes.
            var waitToken = userMgr.WaitForUserLoginAndGetToken(resp.Rid);
            using (var phone = new HttpClient())
            {
                (await phone.GetAsync(resp.AuthUrl)).EnsureSuccessStatusCode();
            }
            var (errToken, token) = await waitToken;
            Assert.Equal(RespErrorCode.NoError, errToken.Code);
            Assert.NotEmpty(token.AccessToken);
            // RefreshUserInfo reports success as an empty string.
            Assert.Equal("", await userMgr.RefreshUserInfo("1.0.0"));
        }

        private static ReqConversationModel NewRequest(string content)
        {
            return new ReqConversationModel
            {
                ConversationId = "",
                MsgId = Common.GenConversationMessageID(),
                ConversationSceneId = EnumConversationSceneId.WordWriting,
                Content = content,
                ContentLength = content.Length
            };
        }

        [Fact]
        public async Task SignInByQrCodeThenTheUserInfoIsRead()
        {
            var userMgr = NewServices().UserManager;

            await SignIn(userMgr);

            Assert.True(userMgr.IsUserLoggin);
            Assert.True(userMgr.MyUsrInfo.UidShow > 0);
        }

        [Fact]
        public async Task WithoutACompletedLoginTheUserIsNotAuthAndChatsAreRefused()
        {
            var userMgr = NewServices().UserManager;
            // The Google OAuth info is only fetched, never completed, so no token is stored;
            // InitUserInfo finds no login and the submit is refused with ErrCodeInvalidAuth and a
            // null task.
            var (errResp, resp) = await userMgr.GetGoogleOauthLoginInfo();
            Assert.Equal(RespErrorCode.NoError, errResp.Code);

            await userMgr.InitUserInfo("1.0.0");
            var (submitErr, task) = await userMgr.SubmitConversationMessageData(NewRequest("hello"), EnumChattingPageIdx.WritingChatting, "");

            Assert.False(userMgr.IsUserLoggin);
            Assert.Equal(RespErrorCode.ErrCodeInvalidAuth, submitErr.Code);
            Assert.Null(task);
        }

        [Fact]
        public async Task ALoginLastsAcrossARestartUntilLogout()
        {
            var services = NewServices();
            await SignIn(services.UserManager);

            // A second UserManager on the same AppCtx reads only what the first one stored under
            // this test's ProgramData, so it acts as a restart of the add-in.
            var restarted = new UserManager(services.AppCtx);
            await restarted.InitUserInfo("1.0.0");
            Assert.True(restarted.IsUserLoggin);
            Assert.Equal(services.UserManager.MyUsrInfo.UidShow, restarted.MyUsrInfo.UidShow);

            // Logout must clear both the in-memory state of this manager and the stored login,
            // which a third manager then fails to find.
            restarted.Logout();
            var afterLogout = new UserManager(services.AppCtx);
            await afterLogout.InitUserInfo("1.0.0");
            Assert.False(restarted.IsUserLoggin);
            Assert.False(afterLogout.IsUserLoggin);
        }

        [Fact]
        public async Task AConversationStreamsItsAnswerToThePane()
        {
            // The pane reaches it as ChatServiceProvider.AppServicePv.UserManager; ChatServiceProvider
            // itself holds the WPF MainWindowUI, which does not load under Mono.
            var userMgr = NewServices().UserManager;
            await SignIn(userMgr);
            var req = NewRequest("Please echo this sentence back to me.");

            var (respErr, task) = await userMgr.SubmitConversationMessageData(req, EnumChattingPageIdx.WritingChatting, "");
            Assert.Equal(RespErrorCode.NoError, respErr.Code);
            Assert.False(string.IsNullOrEmpty(task.ConversationId));

            // Joined as WritingChatPage does: deltas are appended, a full text replaces.
            string paneText = "";
            var events = new List<string>();
            bool chattingWhileStreaming = false;
            // The callback is set after the submit but before the SSE call; it joins each event's
            // Data lines into JSON. Deltas "Please" and " echo" give "Please echo", and a Full
            // text replaces whatever came before.
            userMgr.SetReceiveSSEventCallback((s, e) =>
            {
                // Sampled inside the callback, so it shows IsChatting during the stream; the last
                // assert shows it cleared once the call returns.
                chattingWhileStreaming = userMgr.IsChatting;
                events.Add(e.Response.Event);
                var data = RespConversationDataModel.FromJson(string.Join("", e.Response.Data));
                paneText = data.Text.Full ? data.Text.Data : paneText + data.Text.Data;
            });
            string errMsg = await userMgr.ConversationChatSseAsync(task, EnumChattingPageIdx.WritingChatting, "");

            Assert.Equal("", errMsg);
            Assert.Equal(req.Content, paneText);
            // More than two events must arrive, and the last one must be Finish.
            Assert.True(events.Count > 2);
            Assert.Equal(EnumSSEEventName.Finish, events[events.Count - 1]);
            Assert.True(chattingWhileStreaming);
            Assert.False(userMgr.IsChatting);
        }

        [Fact]
        public async Task StopChattingEndsTheStreamEarly()
        {
            var userMgr = NewServices().UserManager;
            await SignIn(userMgr);
            var req = NewRequest("A long answer that the user stops after its first part arrives.");
            var (respErr, task) = await userMgr.SubmitConversationMessageData(req, EnumChattingPageIdx.LayoutChatting, "");
            Assert.Equal(RespErrorCode.NoError, respErr.Code);

            // The stop request is sent from the first event only; it carries the ids returned by
            // the submit. Its task is awaited after the stream returns, so any failure it has
            // still fails the test.
            Task stop = null;
            RespConversationDataModel last = null;
            userMgr.SetReceiveSSEventCallback((s, e) =>
            {
                last = RespConversationDataModel.FromJson(string.Join("", e.Response.Data));
                if (stop == null)
                {
                    var stopReq = new ReqStopChattingModel { Timestamp = Common.GetNowTS(), ConversationId = task.ConversationId, MessageId = task.MsgId, ClientHost = "Word" };
                    stop = userMgr.StopChatting(stopReq, "", TimeSpan.FromSeconds(5));
                }
            });
            string errMsg = await userMgr.ConversationChatSseAsync(task, EnumChattingPageIdx.LayoutChatting, "");
            await stop;

            Assert.Equal("", errMsg);
            // The last event must be flagged as stopped, and its text must be a strict prefix of
            // the echoed content.
            Assert.True(last.MetaData.StopChatting);
            Assert.True(last.Text.Data.Length < req.Content.Length);
            Assert.StartsWith(last.Text.Data, req.Content);
        }

        [Fact]
        public async Task AfterSignInTheConfigsAreLoadedAndTheVipRightIsNotGranted()
        {
            var userMgr = NewServices().UserManager;
            await SignIn(userMgr);

            // These calls load the worker and LLM configs that the asserts below read; without a
            // VIP right the accelerate info stays UnActive with no models.
            await userMgr.LoggedPostEvents();
            await userMgr.UpdateCloudAPIKEYValidModels();
            var right = userMgr.GetCloudAPIKEYAccelerateInfo();

            Assert.NotNull(userMgr.WorkerConfig.WordNavFuncItems);
            // Default model 1 parses to "echo-chat", and the platform id from that parse then
            // finds its access method under "cloud".
            Assert.True(userMgr.LLMConfigs.CloudLLMParseDefaultModel(1, out int platformId, out string modelName));
            Assert.Equal("echo-chat", modelName);
            Assert.NotNull(userMgr.LLMConfigs.GetAccessMethodItemDef("cloud", platformId, modelName));
            Assert.Equal(EnumVipRightStatus.UnActive, right.Status);
            Assert.Empty(right.ValidModels);
        }

        [Fact]
        public async Task TheLocalServiceIsStartedFromTheInstallPathAndListsItsModels()
        {
            var appCtx = NewServices().AppCtx;
            // A second free port is used for the local service; CheckAndStartServer looks for its
            // executable in the install path, which is BinDir.
            string host = "http://127.0.0.1:" + CloudServiceFixture.FreePort();
            var (started, startErr) = await LocalServerChecker.CheckAndStartServer(host, appCtx.InstallPath);
            try
            {
                Assert.True(started, startErr);
                var api = new PrivateDeployAPI(appCtx, host);

                var (listErr, names) = await api.GetModelNameList(1);
                var (configErr, config) = await api.GetLLModelsConfig();

                Assert.Equal(RespErrorCode.NoError, listErr.Code);
                Assert.Equal(new[] { "chat-small", "chat-large" }, names);
                Assert.Equal(RespErrorCode.NoError, configErr.Code);
                Assert.Equal(new[] { "local-7b" }, config.GetPlatformLLModelsById(2));
                Assert.True(config.ParseDefaultModel(1, out int platformId, out string modelName));
                Assert.Equal((1, "chat-small"), (platformId, modelName));
            }
            finally
            {
                // Runs even when an assert fails, so the started local service is always told to
                // stop.
                using (var client = new HttpClient())
                {
                    await client.GetAsync(host + "/stop_service");
                }
            }
        }

        [Fact]
        public async Task ADownLocalServiceWithoutItsProgramIsReported()
        {
            var appCtx = NewServices().AppCtx;
            string host = "http://127.0.0.1:" + CloudServiceFixture.FreePort();

            // The temp folder holds no server executable, so the start fails with an error naming
            // ServerExeName, and the API call reports ErrCodeConnectFailed with null names.
            var (started, startErr) = await LocalServerChecker.CheckAndStartServer(host, Path.GetTempPath());
            var (listErr, names) = await new PrivateDeployAPI(appCtx, host).GetModelNameList(1);

            Assert.False(started);
            Assert.Contains(LocalServerChecker.ServerExeName, startErr);
            Assert.Equal(RespErrorCode.ErrCodeConnectFailed, listErr.Code);
            Assert.Null(names);
        }
    }
}
