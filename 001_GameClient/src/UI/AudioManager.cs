/*
 * Central sound hub. It holds three AudioPlayer channels (music, effects, voice), a set of
 * inspector-assigned clips, and properties that fetch more clips from asset bundles by name and
 * extension on every read. Background music follows the game's SwitchBGMusic setting through
 * SetBGMusic and ChangeBGM; ChangeBGM cross-fades between tracks with a DOTween sequence. Effect
 * clips go through SfxPlayer via small named wrappers. VideoPlayStart and VideoPlayCancel work as
 * a pair that shares musicIsOn: the first mutes full-volume music and remembers that it did, and
 * the second restores it. InitAudio reads Client.Ins.Game, so it can only run once those settings
 * exist.
 */
using DG.Tweening;
using GameClient;
using NaughtyAttributes;
using System;
using UnityEngine;

namespace UI {
    public class AudioManager : Singleton<AudioManager> {
        /// <summary>
        /// Channel for background music. SetBGMusic and ChangeBGM start, stop and fade its Source
        /// directly rather than going through Play alone.
        /// </summary>
        public AudioPlayer MusicPlayer;
        public AudioPlayer SfxPlayer;
        public AudioPlayer VoicePlayer;
        /// <summary>
        /// PlayRandomMusic passes these names straight to MusicPlayer.Play, so the list needs at
        /// least one entry before that call.
        /// </summary>
        [ReorderableList]
        public string[] MusicList;
        [HideInInspector]
        public bool EffectAudio = true;
        [Header("主背景音乐")]
        public AudioClip MainBgm;
        [Header("钓鱼Bgm")]
        public AudioClip FishingBgm;
        /// <summary>
        /// Fetched through TryGetAudioFromAB on every read instead of being assigned in the
        /// inspector. Nothing in this class caches the result, and the album clips below work the
        /// same way.
        /// </summary>
        public AudioClip CartoonBgm {
            get {
                return TryGetAudioFromAB("CartoonMusic", ".mp3");
            }
        }
        [Header("对话翻页")]
        public AudioClip Dialogue;
        [Header("点击元素音效")]
        public AudioClip ClickElement;
        [Header("三合一 收集作物 漂浮物落地 元素落地 升级经验，工人，装饰经验入库")]
        public AudioClip Triad;
        [Header("金币入库")]
        public AudioClip Gold;
        [Header("体力要是入库")]
        public AudioClip lockBreak;
        [Header("点击漂浮物，制作食物")]
        public AudioClip Floater;
        [Header("食物制作完成")]
        public AudioClip CardTip;
        [Header("任务完成")]
        public AudioClip RareBox;
        [Header("砍树建造挖矿完成")]
        public AudioClip StarDown;
        [Header("等级升级界面弹出")]
        public AudioClip Bonus;
        [Header("点击爱丽丝吃食物")]
        public AudioClip Bubble;
        [Header("弹窗弹出")]
        public AudioClip Eject;
        [Header("弹窗关闭")]
        public AudioClip ShutDown;
        [Header("点击按钮")]
        public AudioClip Click;
        [Header("屏幕引导")]
        public AudioClip MagicStcikShow;
        [Header("砍树 木材类")]
        public AudioClip CutDown;
        [Header("飞行器回归")]
        public AudioClip Aerocraft;
        [Header("挖矿建造 坚硬材质类")]
        public AudioClip MiningConstruction;
        [Header("新地图解锁")]
        public AudioClip MapUnlocked;
        [Header("飞行器元素掉落")]
        public AudioClip Landing;
        [Header("宝箱，作物中元素飞行掉落")]
        public AudioClip Fall;
        [Header("点击飞行器弹出界面")]
        public AudioClip Pop_up;
        [Header("点击商店弹出")]
        public AudioClip Shop;
        [Header("点击云朵")]
        public AudioClip Duang;
        [Header("清理室内装饰点")]
        public AudioClip Clean;
        [Header("通用物品合成")]
        public AudioClip Merge;
        [Header("收集钥匙")]
        public AudioClip Key;
        [Header("收集钻石")]
        public AudioClip Diamond;
        [Header("建造建材")]
        public AudioClip Building;
        [Header("点击庄园入口")]
        public AudioClip EnterTheManor;
        [Header("新任务")]
        public AudioClip NewTask;
        [Header("地标建筑重建")]
        public AudioClip Rebuild;
        [Header("收集，收集农作物")]
        public AudioClip Collect;
        [Header("宝箱弹窗，点击打开")]
        public AudioClip OpenChest;
        [Header("点击宝箱，弹出打开弹窗")]
        public AudioClip Chest;
        [Header("装饰物放置")]
        public AudioClip LayUp;
        [Header("爱丽丝吃订单")]
        public AudioClip Shu;
        [Header("爱丽丝大叫")]
        public AudioClip Oops;
        [Header("庄园升级")]
        public AudioClip HomeUpgrade;
        [Header("装饰物宝箱")]
        public AudioClip DecorateBox;
        [Header("装饰物宝箱双倍")]
        public AudioClip DecorateBoxDouble;
        [RenameAttr("点击副岛物体")]
        public AudioClip Land2ClickBuild;
        [RenameAttr("砍树掉落(爆奖励的时候播放)")]
        public AudioClip Land2CutDown;
        [RenameAttr("铲除石头(爆奖励的时候播放）")]
        public AudioClip Land2CutStone;
        public AudioClip Land2CutLeaf;
        [RenameAttr("建造完成")]
        public AudioClip Land2BuildFinish;
        [Header("拍照")]
        public AudioClip Photograph;
        [Header("单项得分统计音效")]
        public AudioClip ScoringSingle;
        [Header("跑分音效")]
        public AudioClip FractionMus;
        [Header("单项开始算分音效")]
        public AudioClip ScoreSingleStart;
        [Header("完成算分结算音效")]
        public AudioClip SettlementOver;
        [Header("钓鱼抬杆")]
        public AudioClip FishingLift;
        [Header("钓鱼入水")]
        public AudioClip FishingInWater;
        [Header("钓鱼胜利")]
        public AudioClip FishingWin;
        [Header("VIP升级")]
        public AudioClip VIPupgrad;
        /// <summary>
        /// Holds the fade-out/fade-in started by ChangeBGM, so a later change can kill it before
        /// starting its own.
        /// </summary>
        private Sequence changeBgmSequence;
        /// <summary>
        /// Set only by VideoPlayStart when it actually muted the music, so VideoPlayCancel knows
        /// whether there is anything to restore.
        /// </summary>
        private bool musicIsOn;
        //专辑音乐
        public AudioClip Star_light {
            get {
                return TryGetAudioFromAB("star_light", ".mp3");
            }
        }
        public AudioClip Chair_appears {
            get {
                return TryGetAudioFromAB("chair_appears", ".wav");
            }
        }
        public AudioClip Light_change {
            get {
                return TryGetAudioFromAB("light_change", ".wav");
            }
        }
        public AudioClip Evil_breath {
            get {
                return TryGetAudioFromAB("evil_breath", ".wav");
            }
        }
        public AudioClip Mirror_light {
            get {
                return TryGetAudioFromAB("mirror_light", ".wav");
            }
        }
        public AudioClip Foot_steps {
            get {
                return TryGetAudioFromAB("foot_steps", ".mp3");
            }
        }
        public AudioClip Baby_laugh {
            get {
                return TryGetAudioFromAB("baby_laugh", ".mp3");
            }
        }
        public AudioClip Evil_light_1 {
            get {
                return TryGetAudioFromAB("evil_light_1", ".wav");
            }
        }
        public AudioClip Evil_light_2 {
            get {
                return TryGetAudioFromAB("evil_light_2", ".wav");
            }
        }
        public AudioClip Evil_light_3 {
            get {
                return TryGetAudioFromAB("evil_light_3", ".wav");
            }
        }
        public AudioClip Fire {
            get {
                return TryGetAudioFromAB("fire", ".wav");
            }
        }
        public AudioClip Evil_attack {
            get {
                return TryGetAudioFromAB("evil_attack", ".wav");
            }
        }

        public AudioClip Yaaaaaaa {
            get {
                return TryGetAudioFromAB("yaaaaaaa", ".mp3");
            }
        }
        public AudioClip Fly_into {
            get {
                return TryGetAudioFromAB("Fly_into", ".wav");
            }
        }
        public AudioClip Spacetime_crack {
            get {
                return TryGetAudioFromAB("Spacetime_crack", ".mp3");
            }
        }

        public void PlayRandomMusic() {
            // With int arguments Random.Range excludes the upper bound, so the index runs from 0
            // to Length-1. An empty MusicList yields index 0 and the indexer throws.
            var randomclip = MusicList[UnityEngine.Random.Range(0, MusicList.Length)];
            MusicPlayer.Play(randomclip);
        }
        public void VideoPlayStart() {
            // Music counts as on only at a volume of 1 or more. For example, at Vol 0.5 musicIsOn
            // becomes false and nothing is muted, so VideoPlayCancel later does nothing.
            if (MusicPlayer.Vol >= 1) {
                musicIsOn = true;
                MusicPlayer.Vol = 0;
            } else {
                musicIsOn = false;
            }
        }
        public void VideoPlayCancel() {
            // Restores full volume and starts a fresh random track rather than resuming the clip
            // that was muted.
            if (musicIsOn) {
                MusicPlayer.Vol = 1;
                PlayRandomMusic();
            }
        }
        public void InitAudio() {
            SetBGMusic();
            SetVoiceMusic();
        }
        public void SetBGMusic() {
            // The setting is read at each call. If the switch changes elsewhere, this must be
            // called again for the music source to follow it.
            bool isOpen = Client.Ins.Game.SwitchBGMusic;
            if (isOpen) {
                MusicPlayer.Source.Play();

            } else {
                MusicPlayer.Source.Stop();

            }
        }
        public void SetVoiceMusic() {
            bool isOpen = Client.Ins.Game.SwitchSoundEffect;
            // Only stores the flag; none of the play wrappers in this class check it before
            // playing.
            EffectAudio = isOpen;
        }

        public void ChangeBGM(AudioClip clip) {
            // Does nothing when music is switched off or the clip is already loaded, so repeated
            // calls with the same clip do not restart the track.
            if (Client.Ins.Game.SwitchBGMusic && MusicPlayer.Source.clip != clip) {
                // The volume to fade back up to after the swap. It is read before any running
                // sequence is killed.
                var  v = MusicPlayer.Vol;
                // Kills the previous sequence so that two fades never drive the same source at
                // once.
                changeBgmSequence?.Kill();
                // Fades to 0 over 0.4 s, swaps the clip while silent, then fades back to v over
                // 0.4 s, 0.8 s in all.
                changeBgmSequence = DOTween.Sequence()
                    .Append(MusicPlayer.Source.DOFade(0, 0.4f))
                    .AppendCallback(() => { MusicPlayer.Play(clip); })
                    .Append(MusicPlayer.Source.DOFade(v, 0.4f));
                changeBgmSequence.Play();
            }
        }
        public void ChangeToMainBGM() {
            ChangeBGM(MainBgm);
        }
        /// <summary>
        /// The shared sound for any popup opening; CommonCloseDialogAudioClip plays its counterpart
        /// on close.
        /// </summary>
        public void ShowDialogAudioClip() {
            SfxPlayer.Play(Eject);
        }

        public void CloseDialogAudioClip() {

        }

        //通用弹窗关闭音效
        public void CommonCloseDialogAudioClip() {
            SfxPlayer.Play(ShutDown);
        }
        //商店弹窗打开
        public void ShowShopDialogAudioClip() {
            SfxPlayer.Play(Shop);
        }
        public void CutTreeAudioClip() {
            SfxPlayer.Play(CutDown);
        }
        //建造
        public void BuildAudioClip() {
            SfxPlayer.Play(Building);
        }
        public void PlayFishingAudioClip() {
            // Rod lift goes through PlayWithStopLastOne on SfxPlayer, while the other fishing
            // sounds use plain Play.
            SfxPlayer.PlayWithStopLastOne(FishingLift);
        }
        public void PlayFishingInWaterClip() {
            SfxPlayer.Play(FishingInWater);
        }
        public void PlayFishingWinClip() {
            SfxPlayer.Play(FishingWin);
        }

        /// <summary>
        /// Every bundle-backed clip property above comes through here. It passes the name and
        /// extension to GALTAVIOUtil.Load, with 4 as the bundle index.
        /// </summary>
        public AudioClip TryGetAudioFromAB(string name, string suffix) {
            return Util.GALTAVIOUtil.Load<AudioClip>(name, suffix, 4);
        }
    }

}
