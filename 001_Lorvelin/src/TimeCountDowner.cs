/*
 * Counts a battle timer down from a total. InitTimer sets the total and remaining time and stops
 * the clock, StartTimer lets Update subtract scaled frame time until zero, and the bonus methods
 * add time and record how much. The LeftTime setter and Update clamp at zero, while
 * AddIncrementTime can push the remaining time above the total.
 */
using UnityEngine;

public class TimeCountDowner : MonoBehaviour {

    //  剩余时间
    private float leftTime;  
    public float LeftTime {
        get { return leftTime; }
        // Negative assignments are stored as 0.
        set { if (value < 0) leftTime = 0; else leftTime = value; }
    }

    //  总计时间
    private float totalTime;
    public float TotalTime {
        get { return totalTime; }
    }

    //  计时器是否开始
    private bool timerStarted = false;

    //  是否被加了时间
    private bool hasTimeAdded;
    public bool HasTimeAdded {
        // Read-once flag that is cleared on read, so only the first reader sees true.
        // AddIncrementTime sets it.
        get {
            if (hasTimeAdded) {
                bool popHasTimeAdded = hasTimeAdded;
                hasTimeAdded = false;
                return popHasTimeAdded;
            }
            return hasTimeAdded;
        }
    }
    /// <summary>
    /// Holds the last amount granted by AddIncrementTime or SetFull. Only AddIncrementTime raises
    /// HasTimeAdded.
    /// </summary>
    public float bonusTime { private set; get; }

    /// <summary>
    /// Multiplies the frame time; InitTimer resets it to 1.
    /// </summary>
    private float customSpeed = 1;
    private float customDeltaTime =0;

    //  初始化计时器
    public void InitTimer(float totalTime) {
        this.totalTime = totalTime;
        this.leftTime = totalTime;
        this.timerStarted = false;

        customSpeed = 1;
        customDeltaTime = 0;
    }

    //  开启计时器
    public void StartTimer() {
        timerStarted = true;
    }

    //  销毁计时器
    public void DestroyTimer() {
        // Removes only this component; the GameObject is kept.
        Destroy(this.gameObject.GetComponent<TimeCountDowner>());
    }

    //  增加计时时间
    public void AddIncrementTime(float time) {
        leftTime += time;
        bonusTime = time;
        hasTimeAdded = true;
    }

    //  增加计时时间为满时间
    public void SetFull() {
        // For example, a total of 60 and 45 left records a bonus of 15.
        bonusTime = totalTime - leftTime;
        leftTime = totalTime;
    }

    //  设置剩余时间为0
    public void SetZero() {
        leftTime = 0;
    }

    void Update() {
        if (!timerStarted) {
            return;
        }
        // One frame can overshoot below zero. For example, 0.01 left and a 0.02 frame gives -0.01,
        // and the next frame snaps it to 0.
        if (leftTime > 0) {
            DecreaseTime();
        } else {
            leftTime = 0;
        }
    }

    //  减少时间计数
    private void DecreaseTime() {
        // A speed of 2 runs the timer out in half the real time.
        customDeltaTime = customSpeed * Time.deltaTime;
        leftTime -= customDeltaTime;
    }

    //  按照具体时间减少时间计数
    public void DecreaseTime(float time) {
        // Subtracts whether or not the timer has started, with no clamp.
        leftTime -= time;
    }

    //  设置自定义减少时间速度
    public void SetCustomSpeed(float speed) {
        customSpeed = speed;
    }
}
