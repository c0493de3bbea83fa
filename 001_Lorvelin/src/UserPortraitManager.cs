/*
 * Singleton that supplies fallback portrait sprites and fetches simplified player info, such as id
 * and nickname, from the server. The two sprite properties build their sprites lazily from
 * Resources textures on first read and then keep them. Each fetch overload starts a coroutine that
 * sends one request through the NetAPI interface, waits on it, logs every returned player and
 * reports through the caller's callbacks. SetPlayersInfo stores an info object under a player id.
 */
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 管理玩家的头像和昵称
/// </summary>
public class UserPortraitManager : MonoSingleton<UserPortraitManager>
{
    private const string UNKNOWN_PORTRAIT_NAME = "DefaultProfileIcon";
    private const string DEFAULT_PORTRAIT_NAME = "Avatar_02";
    private const float DEFAULT_WIDTH = 160f;        //默认头像的宽度
    private const float DEFAULT_HEIGHT = 162f;       //默认头像的高度


    #region 私有数据成员
    private Sprite _defaultPortait;            //玩家默认头像
    private Sprite _unknownPortrait;           //未知图片的头像
    private Dictionary<string, Sprite> _portaitCache = new Dictionary<string, Sprite>();
    private Dictionary<int, string> _waitingUrls = new Dictionary<int, string>();
    private Dictionary<int, Image> _waitingImages = new Dictionary<int, Image>();
    private Dictionary<string, int> _tasks = new Dictionary<string, int>();

    private Dictionary<string, SimplifiedPlayerInfo> _simplifiedPlayerInfoDic = new Dictionary<string, SimplifiedPlayerInfo>();  //玩家简要信息库
    private List<SimplifiedPlayerInfo> _simplifiedPlayerInfoList = new List<SimplifiedPlayerInfo>();

    #endregion

    /// <summary>
    /// 缺省的玩家头像
    /// </summary>
    public Sprite defaultPortrait
    {
        get
        {
            // Created once from a 160 by 162 region at the texture's origin, with the pivot at the
            // centre; later reads return the cached sprite.
            if (_defaultPortait == null)
            {
                Texture2D tex = Resources.Load<Texture2D>(DEFAULT_PORTRAIT_NAME);
                _defaultPortait = Sprite.Create(tex, new Rect(0f, 0f, DEFAULT_WIDTH, DEFAULT_HEIGHT), new Vector2(0.5f, 0.5f));
            }
            return _defaultPortait;
        }
    }

    /// <summary>
    /// 包含未知图片的头像，用于异常容错处理
    /// </summary>
    public Sprite UnKnownPortrait
    {
        get
        {
            // Built the same way as the default portrait, from its own texture.
            if (_unknownPortrait == null)
            {
                Texture2D tex = Resources.Load<Texture2D>(UNKNOWN_PORTRAIT_NAME);
                _unknownPortrait = Sprite.Create(tex, new Rect(0f, 0f, DEFAULT_WIDTH, DEFAULT_HEIGHT), new Vector2(0.5f, 0.5f));
            }
            return _unknownPortrait;
        }
    }

    /// <summary>
    /// 设置玩家信息
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="info"></param>
    public void SetPlayersInfo(string playerId, SimplifiedPlayerInfo info)
    {
        // Indexer assignment adds a new id or overwrites an existing entry without throwing.
        _simplifiedPlayerInfoDic[playerId] = info;
    }


    /// <summary>
    /// 从服务器获取玩家信息
    /// </summary>
    /// <param name="OnResult"></param>
    /// <param name="playerId"></param>
    /// <param name="OnError"></param>
    public void GetSimplifiedPlayerInfo(Callback<SimplifiedPlayerInfo> OnResult, string playerId, Callback<NetError> OnError = null)
    {
        // A null id returns without starting a request, so neither callback is called.
        if (playerId == null)
        {
            return;
        }
        StartCoroutine(StartGetUserInfo(OnResult, OnError, playerId));
    }

    /// <summary>
    /// 获得玩家头像和昵称等信息
    /// </summary>
    /// <param name="playerIds">玩家id</param>
    /// <param name="OnResult">成功后处理</param>
    /// <param name="OnError">出错的情况</param>
    public void GetSimplifiedPlayerInfo(Callback<List<SimplifiedPlayerInfo>> OnResult, string[] playerIds, Callback<NetError> OnError = null)
    {
        StartCoroutine(StartGetUserInfo(OnResult, OnError, playerIds));
    }

    /// <summary>
    /// Handles a single id. On error only OnError is called and OnResult is skipped.
    /// </summary>
    private IEnumerator StartGetUserInfo(Callback<SimplifiedPlayerInfo> OnResult, Callback<NetError> OnError, string id)
    {
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        // The request carries just this one id.
        param.playerIds.Add(id);
        IGetSimplifiedPlayerInfo api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> result = api.Execute(param);
        // Yielding the nested coroutine suspends this one until the request finishes.
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debug.Log("<color=red> get  simplified player info wrong </color>");
            // Both callbacks are optional and are skipped when null.
            if (OnError != null)
            {
                OnError(result.error);
            }
        }
        else
        {
            foreach (SimplifiedPlayerInfo info in result.result.players)
            {
                // Null ids or nicknames are logged as the text null.
                Debug.LogFormat("<color=green>Add to Simplified PlayerInfo: id:{0} nickname {1}</color>", info.id ?? "null", info.nickName ?? "null");
            }
            if (OnResult != null)
            {
                // Only the first returned player is passed to OnResult.
                OnResult(result.result.players[0]);
            }
        }
    }

    private IEnumerator StartGetUserInfo(Callback<List<SimplifiedPlayerInfo>> OnResult, Callback<NetError> OnError, string[] ids)
    {
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        param.playerIds.AddRange(ids);
        IGetSimplifiedPlayerInfo api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> result = api.Execute(param);
        yield return StartCoroutine(result);
        // The list is created before the error check, so it stays empty when the request fails.
        List<SimplifiedPlayerInfo> resultList = new List<SimplifiedPlayerInfo>();
        if (result.hasError)
        {
            Debug.Log("<color=red> get  simplified player info wrong </color>");
            if (OnError != null)
            {
                OnError(result.error);
            }
        }
        else
        {
            foreach (SimplifiedPlayerInfo info in result.result.players)
            {
                resultList.Add(info);
                Debug.LogFormat("<color=green>Add to Simplified PlayerInfo: id:{0} nickname {1}</color>", info.id ?? "null", info.nickName ?? "null");
            }
        }
        // OnResult runs on both paths, so after an error the caller gets OnError first and then an
        // empty list.
        if (OnResult != null)
        {
            OnResult(resultList);
        }
        yield return null;
    }
}
