/*
 * Advances the attached particle system by real elapsed time each frame, so effects keep playing
 * when Time.timeScale is zero.
 */
using UnityEngine;

/// <summary>
/// 粒子时间不受Time.timeScale影响
/// 解决粒子受TimeScale影响解决方案
/// 如果修改时间暂停会让粒子停止问题
/// 挂在带有粒子系统的物体上
/// </summary>
public class ParticalSystemIgnoreTimeScale : MonoBehaviour
{
    // 记录上一帧的时间
    private double lastTime;

    // 需要时间不受TimeScale影响的特效组件
    private ParticleSystem particle;

    private void Awake()
    {
        this.particle = this.GetComponent<ParticleSystem>();
    }

    void Start()
    {
        // Sets the starting time so the first Update simulates only the time since Start.
        lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // 使用Time.realtimeSinceStartup，Time.timeScale不影响的时间
        // 计算当前帧与上一帧的时间差，单位是秒
        float time = Time.realtimeSinceStartup - (float)lastTime;

        // 根据这个时间差，让特效变化
        // 第一个参数是时间差，单位是秒
        // 第二个参数表示是否包含子粒子
        // 第三个参数表示是否需要重启
        particle.Simulate(time, true, false);


        lastTime = Time.realtimeSinceStartup;
    }
}
