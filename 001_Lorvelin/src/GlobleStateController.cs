/*
 * Holds one shared input state, enabled or disabled, on a singleton component that game modes set
 * and other code can read; Start and Update do nothing.
 */
using UnityEngine;

/// <summary>
/// 整个游戏中唯一控制escape逻辑的组件
/// </summary>
public class GlobleStateController : MonoSingleton<GlobleStateController>
{
    public enum GameStates
    {
        ENABLE_INPUT = 0,
        DISABLE_INPUT = 1
    }

    private GameStates _currentState;
    public GameStates currentState
    {
        get { return _currentState; }
        set { _currentState = value; }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
