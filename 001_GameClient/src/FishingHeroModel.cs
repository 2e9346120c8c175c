/*
 * Drives the fishing hook and its particle effects from a fishing state component on the same
 * object. The hook shows while casting. A splash effect and a sound play when the cast ends, and
 * the bite effect shows only from lift enter to lift leave. Handlers are added in OnEnable and
 * removed in OnDisable, so a disabled model gets no callbacks.
 */
using UnityEngine;

public class FishingHeroModel : MonoBehaviour
{
    private Game.CharacterFishingState state;
    public GameObject fishHook;
    public ParticleSystem fishingFxObj;  // 鱼上钩
    public ParticleSystem hookIntoWaterFx; // 鱼钩入水
    public Transform fishHookNodeTr; // 鱼钩入水节点
    public Vector3 fishingFxOffset;  //上钩特效的偏移位置
    
    private void Awake()
    {
        // Awake runs before OnEnable, so this reference is set before the handlers subscribe. The
        // bite effect also starts hidden until a lift begins.
        state = transform.GetComponent<Game.CharacterFishingState>();
        fishingFxObj.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        state.OnFishCastEnterAction += OnCastEnter;
        state.OnFishCastLeaveAction += OnCastLeave;
        state.OnFishLiftEnterAction += OnLiftEnter;
        state.OnFishLiftLeaveAction += OnLiftLeave;
    }

    private void OnDisable()
    {
        state.OnFishCastEnterAction -= OnCastEnter;
        state.OnFishCastLeaveAction -= OnCastLeave;
        state.OnFishLiftEnterAction -= OnLiftEnter;
        state.OnFishLiftLeaveAction -= OnLiftLeave;
    }

    // Update is called once per frame
    void Update()
    {
        // Follows the hook node every frame, even while the effect is hidden, so it appears in the
        // right place as soon as a lift starts.
        fishingFxObj.transform.position = fishHookNodeTr.position + fishingFxOffset;

    }

    void OnCastEnter()
    {
        fishHook.SetActive(true);
    }
    void OnCastLeave()
    {

        fishHook.SetActive(false);
        hookIntoWaterFx.transform.localPosition = new Vector3(0.00011F, -0.00648F, 0.0501F);
        hookIntoWaterFx.Play();
        UI.AudioManager.Ins.PlayFishingInWaterClip();
    }

    void OnLiftEnter()
    {
        fishingFxObj.gameObject.SetActive(true);

    }
    void OnLiftLeave()
    {
        fishingFxObj.gameObject.SetActive(false);
    }


}
