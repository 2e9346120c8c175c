/*
 * While the left mouse button is held, places one row of bullets spread sideways around the gun
 * port at a fixed rate. Awake works out the row size, the fire rate and the centering offsets from
 * bulletCountPerSecond. Act then chooses the odd or even routine.
 */
using UnityEngine;
using YUtil.YFSM.FsmSystem;

public class PlayState : FSMState
{
    //发射点
    public Transform gunPort;

    //由于发射器位于玩家后边，这个偏移是玩家需要减去的值。
    public float bulletOffset;

    //发射频率
    public float bulletCountPerSecond;


    //每一排子弹数用于发射的那一排，剩下的一排用于下一波发射的子弹
    private int cutBulletCountPerRow;

    //计时器：用于判断是否到了发射时间
    private float _timer;

    //奇偶值性：用于判断 deltaOffset的值参与运算 "子弹偏移量"
    private bool odd;
    private float offsetCountForOdd;
    private float offsetCountForEven;

    //发射波
    private float bulletWave;

    private void Awake()
    {
        stateID = StateID.Play;
        _timer = 0;
        //每一排子弹数用于发射的那一排，剩下的一排用于下一波发射的子弹
        cutBulletCountPerRow = (int)Mathf.Floor(bulletCountPerSecond / 10);
        // For example, 50 bullets per second gives a row of 5, an odd row, a center offset of 2
        // and 10 waves per second. With 40 the row is 4 and the even offset is 1.5.
        odd = cutBulletCountPerRow % 2 == 0 ? false : true;
        offsetCountForOdd = Mathf.Floor((float)cutBulletCountPerRow / 2);
        offsetCountForEven = (float)cutBulletCountPerRow / 2 - 0.5f;
        bulletWave = bulletCountPerSecond / cutBulletCountPerRow;
    }

    void OnBulletOutSide(GameObject obj)
    {

    }

    //进来前要做什么事。
    public override void DoBeforeEntering()
    {
        print("进到PlayState...");
    }

    //离开前要做什么事。
    public override void DoBeforeLeaving()
    {
        base.DoBeforeLeaving();
    }

    //玩的动作。
    public override void Act()
    {
        if (odd)
        {
            FireBulletForOdd(bulletWave);
        }
        else
        {
            FireBulletForEvenNum(bulletWave);
        }


        if (Input.GetKeyDown(KeyCode.W))
        {
        }
    }

    public override void Reason()
    {
    }

    #region 私有方法

    /// <summary>
    /// 发射奇数子弹
    /// </summary>
    /// <param name="wave">发射频率</param>
    private void FireBulletForOdd(float wave)
    {
        if (Input.GetMouseButton(0))
        {
            _timer += Time.deltaTime;
            // With 10 waves per second a row is placed once the held time passes 0.1 s. The timer
            // only runs while the button is held, and it is reset after each row.
            if (_timer > 1 / wave)
            {
                GameObject[] BulletArray = new GameObject[cutBulletCountPerRow];
                for (int i = 0; i < cutBulletCountPerRow; i++)
                {
                    // With an offset of 2, i = 0..4 gives x - 2, x - 1, x, x + 1 and x + 2 bullet
                    // spacings, so the middle bullet sits on the gun port.
                    BulletArray[i].transform.position = new Vector3(gunPort.position.x - (offsetCountForOdd - i) * bulletOffset, gunPort.position.y, gunPort.position.z);
                }
                _timer = 0;
            }
        }
    }


    private void FireBulletForEvenNum(float wave)
    {
        if (Input.GetMouseButton(0))
        {
            _timer += Time.deltaTime;
            if (_timer > 1 / wave)
            {
                GameObject[] BulletArray = new GameObject[cutBulletCountPerRow];
                for (int i = 0; i < cutBulletCountPerRow; i++)
                {
                    // With an offset of 1.5, i = 0..3 gives -1.5, -0.5, +0.5 and +1.5 spacings, so
                    // the row is centered between two bullets.
                    BulletArray[i].transform.position = new Vector3(gunPort.position.x - (offsetCountForEven - i) * bulletOffset, gunPort.position.y, gunPort.position.z);

                }
                _timer = 0;
            }
        }
    }

    private int MaxBulletNum(int bulletNumPerSecond)
    {
        return 0;
    }



    #endregion

}
