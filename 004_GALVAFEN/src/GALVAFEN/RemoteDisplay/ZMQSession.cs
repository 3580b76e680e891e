/*
 * Answers requests from a remote client through a single shared session. Init registers
 * OnRequestRecvType as the receive callback on CommonHelper.cli, so Init must run before any
 * request arrives. Each request is parsed as JSON and routed by its MessageType to a handler, and
 * the JSON string that handler returns becomes the reply. Handlers pass state outward through the
 * connect and disconnect events, the head origin position, the wifi page and the network
 * statistics. The async methods run blocking outgoing calls on the same client on the thread pool.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;
using GALVAFEN.Dialogs;
using GALVAFEN.Model;
using GALVAFEN.DataRecords;
using OBTAVEX;
using ALVR;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALVAFEN.RemoteDisplay
{
    /// <summary>
    /// Zmq线程类
    /// </summary>
    public class ZMQSession
    {
        /// <summary>
        /// Created eagerly when the type is first used; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static ZMQSession m_Instance = new ZMQSession();

        /// <summary>
        /// Raised through BeginInvoke, so handlers run asynchronously and the reply is not held up
        /// by them.
        /// </summary>
        public event Action ASessionDisConnected;
        /// <summary>
        /// Raised synchronously with the client IP taken from an enterToUnity request.
        /// </summary>
        public event Action<string> ASessionConnected;
        public event Action LowNetReceived;

        /// <summary>
        /// 获取该类的单例
        /// </summary>
        public static ZMQSession Instance
        {
            get
            {
                return m_Instance;
            }
        }

        private ZMQSession()
        {
        }

        /// <summary>
        /// 初始化线程参数
        /// </summary>
        public void Init()
        {
            // The registered callback's return value is sent back as the reply, which is why every
            // handler returns serialized JSON.
            CommonHelper.cli.setOnRequestRecvRoutine(new ReceiveDataCallbackEventHandler(OnRequestRecvType));
        }

        /// <summary>
        /// zmq收到ZMQ消息，回调函数
        /// </summary>
        public string OnRequestRecvType(string req)
        {
            LogHelper.Loginfo.Info("zmq收到ZMQ 消息：" + req);
            ZmqRequest request = null;
            try
            {
                request = JsonConvert.DeserializeObject<ZmqRequest>(req);
            }
            catch (System.Exception ex)
            {
                LogHelper.Loginfo.Error("反序列化json失败", ex);
                // A request that cannot be deserialized still gets a success reply rather than an
                // error.
                return OnSucceed();
            }
            try
            {
                switch (request.MessageType)
                {
                    case "0001":
                        LogHelper.Loginfo.Info("zmq MessageType = connectRequest");
                        return OnConnectedRequest();

                    case "0002":
                        LogHelper.Loginfo.Info("zmq MessageType = disconnectRequest");
                        return OnDisconnectRequest(request);

                    case "0206":
                        LogHelper.Loginfo.Info("zmq MessageType = getWifiChannel");
                        return GetWifiChanel(request, req);

                    case "0150":
                        LogHelper.Loginfo.Info("zmq MessageType = NewHeadOriginPosition");
                        return NewHeadOriginPosition(request, req);

                    case "0402":
                        LogHelper.Loginfo.Info("zmq MessageType = startGame");
                        return StartGame(request); 

                    case "0400":
                        LogHelper.Loginfo.Info("zmq MessageType = getGameLists");
                        return GetGameList();

                    case "0401":
                        LogHelper.Loginfo.Info("zmq MessageType = getAudioConfig");
                        return GetAudioConfig();

                    case "0403":
                        LogHelper.Loginfo.Info("zmq MessageType = stopGame");
                        return OnDisconnectRequestStopGame();

                    case "0405":
                        // The flag is set before the handler runs, so it stays set even if reading
                        // the IP then fails.
                        Common.GlobalParameters.Instance.IsSupportZMQ = true;
                        LogHelper.Loginfo.Info("zmq MessageType = enterToUnity");
                        return OnEnterToUnity(request);

                    case "0406":
                        LogHelper.Loginfo.Info("zmq MessageType = pcInfoDetail");
                        return OnPcNameDetail();

                    case "0130":
                        LowNetReceived?.Invoke();
                        break;
                    case "0407":
                        LogHelper.Loginfo.Info("zmq MessageType = 0407");
                        return GetPortConfig();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Loginfo.Info("处理zmq消息失败");
                LogHelper.Logerror.Error("处理zmq消息失败", ex);
            }

            return OnSucceed();
        }


        string OnSucceed()
        {
            var response = ZmqResponse.CreateSuccessResponse();
            return JsonConvert.SerializeObject(response);
        }

        string OnDisconnectRequest(ZmqRequest req)
        {
            var zmq = ZmqResponse.CreateSuccessResponse();
            // If the body has no "reason" key, the indexer yields null and ToString throws; the
            // dispatcher's catch then replies with plain success and the event is not raised.
            var reason = req.Body["reason"].ToString();
            LogHelper.Loginfo.Info("zmq Disconnect reason= " + reason);
            ASessionDisConnected?.BeginInvoke(null, null);
            return JsonConvert.SerializeObject(zmq);
        }

        string OnDisconnectRequestStopGame()
        {
            var zmq = ZmqResponse.CreateSuccessResponse();
            LogHelper.Loginfo.Info("zmq Disconnect reason= stopgame");
            ASessionDisConnected?.BeginInvoke(null, null);
            return JsonConvert.SerializeObject(zmq);
        }
        string OnConnectedRequest()
        {
            return OnSucceed();
        }

        string GetWifiChanel(ZmqRequest request, string str)
        {
            var zmq = ZmqResponse.CreateSuccessResponse();
            LogHelper.Loginfo.Info("zmq ReplyWifiChannel content= " + str);
            // Failures while reading pageInfo or saving the network record are only logged, so the
            // wifi refresh below still runs.
            try
            {
                var pageInfo = request.Body.SelectToken("pageInfo").Value<string>();
                DataRecords.DataStatistics.Instance.NetworkEnvironment.networkenvironment = request.Body.ToString();
                DataStatistics.Instance.NetworkEnvironment.Save(pageInfo);
            }
            catch (System.Exception ex)
            {
                LogHelper.Logerror.Error("记录网络环境日志出错", ex);
            }

            // This call is outside the local try, so an exception here reaches the dispatcher's
            // catch and the reply becomes the plain success response.
            ToolWnd.CreateInstance().Refreshwifi(request.Body.ToString());           
            return JsonConvert.SerializeObject(zmq);
        }

        string OnEnterToUnity(ZmqRequest zmq)
        {
            var clientIp = zmq.Body["ip"].ToString();
            ASessionConnected?.Invoke(clientIp);
            return JsonConvert.SerializeObject(ZmqResponse.CreateSuccessResponse());
        }

        string OnPcNameDetail()
        {
            var response = ZmqResponse.CreateSuccessResponse();
            response.Body = new Dictionary<string, string> { { "PcName", CommonHelper.GetHostName() } };
            return JsonConvert.SerializeObject(response);

        }

        string OnStopGame()
        {
            TheApp.TheWifiDevPage.OnRemoteReturnToUnity();
            return JsonConvert.SerializeObject(ZmqResponse.CreateSuccessResponse());
        }

        string NewHeadOriginPosition(ZmqRequest request, string str)
        {
            ZmqResponse zmqResponse = ZmqResponse.CreateSuccessResponse();
            LogHelper.Loginfo.Info($"zmq 收到安卓发来的设置标高数据:{str} 调用SetHeadOriginPosition 开始");
            ValrevioPosition valrevioPosition = request.Body.ToObject<ValrevioPosition>();
            // The Y coordinate is negated before use, for example 1.5 from the client becomes
            // -1.5, and that same negated value goes to both SetPosition and
            // SetHeadOriginPosition.
            valrevioPosition.Y = -valrevioPosition.Y;
            ValrevioManager.SetPosition = new NVector3 { x = valrevioPosition.X, y = valrevioPosition.Y, z = valrevioPosition.Z };
            ValrevioDevice.SetHeadOriginPosition(valrevioPosition.X, valrevioPosition.Y, valrevioPosition.Z);
            LogHelper.Loginfo.Info("zmq 调用SetHeadOriginPosition 结束");
            return JsonConvert.SerializeObject(zmqResponse);
        }

        string StartGame(ZmqRequest request)
        {
            // The null-conditional keeps a missing "url" key from throwing, so it reaches the
            // empty check as null.
            var url = request.Body["url"]?.ToString();
            LogHelper.Loginfo.Info($"zmq 正在启动游戏：" + url);
            ZmqResponse zmqResponse;
            if (string.IsNullOrEmpty(url))
            {
                // A missing or empty URL yields a bad-request reply and no game is started.
                zmqResponse = ZmqResponse.CreateBadRequestResponse();
                LogHelper.Loginfo.Info("zmq Url is Null,Content");
            }
            else
            {
                zmqResponse = ZmqResponse.CreateSuccessResponse();
                TheApp.TheWifiDevPage.RemoteStartGameByZmq(url);
            }
            LogHelper.Loginfo.Info("zmq 启动游戏结束"+url);
            return JsonConvert.SerializeObject(zmqResponse);
        }

        

        public string GetAudioConfig()
        {
            ZmqResponse zmqResponse = ZmqResponse.CreateSuccessResponse();
            // The stored audio setting is returned as text under the "AudioConfig" key.
            string reply = Properties.Settings.Default.SetAudio.ToString();
            zmqResponse.Body = new Dictionary<string, string> { { "AudioConfig", reply } };
            return JsonConvert.SerializeObject(zmqResponse);
        }
        public string GetPortConfig()
        {
            ZmqResponse zmqResponse = ZmqResponse.CreateSuccessResponse();
            // These three keys and ports match the ones SendPortConfigAsync pushes, so both
            // directions report the same configuration.
            zmqResponse.Body= new Dictionary<string, int> { { "receiveDataPort", ServerConfig.Instance.DriverConfig.ReceiveDataPort }, { "receiveAudioPort", ServerConfig.Instance.DriverConfig.ReceiveAudioPort }, { "alvrPort", ServerConfig.Instance.DriverConfig.listenPort } };
            return JsonConvert.SerializeObject(zmqResponse);
        }

        public string GetGameList()
        {
            ZmqResponse response = ZmqResponse.CreateSuccessResponse();
            // The helper's text is wrapped as the "applications" value of an object whose source
            // is "steam", so it must be a JSON array; otherwise deserialization throws and the
            // dispatcher falls back to the plain success reply.
            var GameLists = JsonConvert.DeserializeObject<SteamVRGameList>("{\"source\": \"steam\",\"applications\":" + CommonHelper.ReadLocalAppaddCinema() + "}");
            // The applications are copied into a new list and back into an array before being
            // placed in the reply body.
            var List = new List<JObject>(GameLists.applications);
            GameLists.applications = null;
            GameLists.applications = null;
            GameLists.applications = List.ToArray();
            // The whole list goes out in this one reply, so it is marked as the end of the list.
            GameLists.IsGameListEnd = true;
            response.Body = GameLists;
            return JsonConvert.SerializeObject(response);
        }


        /// <summary>
        /// 异步：发送停止实时的消息
        /// </summary>
        public async Task<bool> StopALVRAsync()
        {
            // The blocking StopALVR call runs on the thread pool so the caller is not blocked
            // while waiting for the reply.
            return await Task.Run<bool>(() =>
            {
                bool result = false;
                try
                {
                    var ret = CommonHelper.cli.StopALVR();
                    LogHelper.Loginfo.Info("zmq 调用stopalvr 返回值 " + ret);
                    // An empty reply, a reply that does not deserialize, or a Result of false all
                    // leave the result false.
                    if (!string.IsNullOrEmpty(ret))
                    {
                        var response = JsonConvert.DeserializeObject<ZmqRequestInfo<ZMQStartALVRResult>>(ret);
                        if (response != null && response.Body != null && response.Body.Result)
                        {
                            result = true;
                            // The disconnect happens only after the other side confirms the stop.
                            GALVAFEN.Common.CliWrapper.Disconnect();
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.Logerror.Error("发送stopalvr失败", ex);
                }
                return result;
            });
        }

        public async Task<string> QuerySonicVersionAsync(string type)
        {
            return await Task.Run<string>(() =>
            {
                try
                {
                    var zmqReq = JsonConvert.SerializeObject(new Dictionary<string, string>()
                    {
                        {"type", type},
                    });
                    // Message "0217" carries a body of the form {"type": type}; the version is
                    // read from the nested path body.body.version.
                    var res = JObject.Parse(CommonHelper.cli.SendDirect("0217", zmqReq));
                    return res.SelectToken("$.body.body.version").ToString();
                }
                catch (Exception)
                {

                }
                // Any failure, including a reply without that path (where ToString is called on
                // null), gives an empty string instead of an exception.
                return string.Empty;
            });
        }

        public async Task<bool> SendPortConfigAsync()
        {
            return await Task.Run<bool>(() =>
            {
                try
                {
                    // The same three ports that GetPortConfig reports are sent as a JSON object
                    // under matching keys.
                    var zmqReq = JsonConvert.SerializeObject(new Dictionary<string, int>()
                    {
                        { "receiveDataPort", ServerConfig.Instance.DriverConfig.ReceiveDataPort },
                        { "receiveAudioPort", ServerConfig.Instance.DriverConfig.ReceiveAudioPort },
                        { "alvrPort", ServerConfig.Instance.DriverConfig.listenPort }
                    });
                    var res = JObject.Parse(CommonHelper.cli.SendDirect("0219", zmqReq));
                    // True means only that the call returned and the reply parsed as a JSON
                    // object; the reply's fields are not checked.
                    return true;
                }
                catch (Exception)
                {

                }
                // Any exception from the send or from parsing the reply gives false.
                return false;
            });
        }

    }
}
