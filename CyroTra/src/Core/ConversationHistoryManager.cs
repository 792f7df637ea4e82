/*
 * Stores each scene's current conversation ID and message list in a JSON file, and keeps the
 * newest messages of each scene in memory once they are loaded. Reads go through ReadScene, which
 * rebuilds a SceneHistory from disk, and updates write the whole object back with WriteScene. A
 * per-instance semaphore serializes the file updates, and the cache dictionary has its own lock.
 * Saving a message does not touch the cache, which changes only on the next load.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroTra
{
    /// <summary>
    /// 本地聊天记录：每个面板（localConversationName）的每个场景一个JSON文件，
    /// 位于 {UserProgramDataDir}\conversations\{localConversationName}_{场景}.json，保存当前会话ID和全部消息。
    /// </summary>
    public class ConversationHistoryManager
    {
        private class SceneHistory
        {
            [JsonProperty("conversation_id")] public string ConversationId { get; set; } = "";
            [JsonProperty("history")] public List<RoleChatMessageModel> History { get; set; } = new List<RoleChatMessageModel>();
        }

        private readonly string _HistoryDir;
        private readonly string _LocalConversationName;
        /// <summary>
        /// A semaphore is used instead of lock so the async methods can await it; the sync setter
        /// waits on the same one, so each read-modify-write completes before the next begins.
        /// </summary>
        private readonly SemaphoreSlim _FileLock = new SemaphoreSlim(1, 1);
        private readonly Dictionary<EnumConversationSceneId, List<RoleChatMessageModel>> _LoadedHistories = new Dictionary<EnumConversationSceneId, List<RoleChatMessageModel>>();

        public ConversationHistoryManager(AppBaseCtx appCtx, string localConversationName)
        {
            _HistoryDir = Path.Combine(appCtx.UserProgramDataDir, "conversations");
            _LocalConversationName = localConversationName;
        }

        /// <summary>
        /// 最近一次LoadChattingHistoryLocalAsync载入的消息；未载入时为空列表
        /// </summary>
        public List<RoleChatMessageModel> GetLocalConversationHistoryList(EnumConversationSceneId sceneId)
        {
            lock (_LoadedHistories)
            {
                // Hands back the cached list object itself, so edits a caller makes to it remain
                // until the next load replaces it; a scene that was never loaded gets a new empty
                // list on each call.
                return _LoadedHistories.TryGetValue(sceneId, out var list) ? list : new List<RoleChatMessageModel>();
            }
        }

        /// <summary>
        /// 保存的当前会话ID；没有时为空串
        /// </summary>
        public string GetValidCurrentConversationId(EnumConversationSceneId sceneId)
        {
            return ReadScene(sceneId).ConversationId ?? "";
        }

        public void SetCurrentConversationId(EnumConversationSceneId sceneId, string conversationId)
        {
            _FileLock.Wait();
            try
            {
                var scene = ReadScene(sceneId);
                scene.ConversationId = conversationId;
                WriteScene(sceneId, scene);
            }
            finally
            {
                _FileLock.Release();
            }
        }

        /// <summary>
        /// 载入最近maxCount条消息（按时间先后）
        /// </summary>
        public async Task LoadChattingHistoryLocalAsync(EnumConversationSceneId sceneId, int maxCount)
        {
            await _FileLock.WaitAsync();
            try
            {
                var history = ReadScene(sceneId).History ?? new List<RoleChatMessageModel>();
                lock (_LoadedHistories)
                {
                    // Keeps the newest maxCount messages in file order: with 50 stored and
                    // maxCount 20 this is Skip(30), leaving items 30 to 49, and a maxCount of 0 or
                    // less gives an empty list.
                    _LoadedHistories[sceneId] = history.Skip(System.Math.Max(0, history.Count - maxCount)).ToList();
                }
            }
            finally
            {
                _FileLock.Release();
            }
        }

        public async Task SaveChattingHistoryLocalAsync(EnumConversationSceneId sceneId, RoleChatMessageModel message)
        {
            await _FileLock.WaitAsync();
            try
            {
                // Each save reads the whole file, appends one message and rewrites the whole file.
                var scene = ReadScene(sceneId);
                scene.History.Add(message);
                WriteScene(sceneId, scene);
            }
            finally
            {
                _FileLock.Release();
            }
        }

        private string SceneFile(EnumConversationSceneId sceneId)
        {
            return Path.Combine(_HistoryDir, $"{_LocalConversationName}_{sceneId}.json");
        }

        private SceneHistory ReadScene(EnumConversationSceneId sceneId)
        {
            string file = SceneFile(sceneId);
            if (!File.Exists(file))
            {
                return new SceneHistory();
            }
            // A missing file or a JSON null yields an empty scene, and a null history becomes an
            // empty list so Add needs no null check.
            var scene = JsonConvert.DeserializeObject<SceneHistory>(File.ReadAllText(file)) ?? new SceneHistory();
            scene.History = scene.History ?? new List<RoleChatMessageModel>();
            return scene;
        }

        private void WriteScene(EnumConversationSceneId sceneId, SceneHistory scene)
        {
            // CreateDirectory does nothing when the folder already exists, so only the first write
            // creates it.
            Directory.CreateDirectory(_HistoryDir);
            File.WriteAllText(SceneFile(sceneId), JsonConvert.SerializeObject(scene));
        }
    }
}
