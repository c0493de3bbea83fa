using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;

/// <summary>
/// Holds the MMR ladder for the PWW ranking dialog; dataState tells when it is ready to show.
/// </summary>
public class RankManager : MonoSingleton<RankManager>
{
    private const int LADDER_SIZE = 100;

    public EDataState dataState = EDataState.LOADING;
    public List<UserMMRRankInfo> mmrRankInfo = new List<UserMMRRankInfo>();

    public IEnumerator InitPWWRankingData()
    {
        dataState = EDataState.LOADING;
        var param = new GetMMRLadderParameter();
        param.startRank = 1;
        param.count = LADDER_SIZE;
        var result = NetworkManager.instance.SendMessage<IGetMMRLadderAPI, GetMMRLadderParameter, GetMMRLadderResult>(param);
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            dataState = EDataState.FAILED;
            yield break;
        }
        mmrRankInfo = result.result.infos;
        dataState = EDataState.READY_TO_SHOW;
    }
}
