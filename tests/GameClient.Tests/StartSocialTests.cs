using System;
using System.Linq;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// The social jobs from the start: the client booted against the server stand-in, whose world
    /// holds the neighbours Mia and Leo (SocialApi.MeetNeighbours), the dialogs from the shipped prefabs.
    /// </summary>
    internal static class Social
    {
        /// <summary>Boots with the social world made again: the tests of a process share one server and one device
        /// id (so one player), whose friends, guilds and mail start again as a new player's, with the neighbours
        /// as made.</summary>
        public static void Boot()
        {
            lock (GameServer.Store.Lock)
            {
                var s = GameServer.Store.S;
                foreach (var n in s.Players.Values.Where(p => p.Neighbour).ToList())
                {
                    s.Players.Remove(n.Id);
                }
                s.Guilds.Clear();
                foreach (var p in s.Players.Values.Where(p => !p.Npc).ToList())
                {
                    p.Friends.Clear();
                    p.Requests.Clear();
                    p.Visitors.Clear();
                    p.LikedBy.Clear();
                    p.LikedToday.Clear();
                    p.LikeCount = 0;
                    p.GuildId = 0;
                    p.CropHelpAt = p.SpeedHelpAt = 0;
                    p.HelpToday = 0;
                    p.Mails.Clear();
                    p.Flag = 0;
                    GameServer.SocialApi.MeetNpc(p);
                    GameServer.SocialApi.MeetNeighbours(p);
                }
            }
            NewProcess();
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
        }

        /// <summary>What a new process starts with that an earlier boot of this one may have set (a visit home).</summary>
        static void NewProcess()
        {
            Client.IsReload = false;
            Game.HomeManager.HasInit = false;
        }

        public static T Shows<T>(Func<T, bool> ready = null) where T : Component
        {
            T found = null;
            Assert.True(StartWorld.Wait(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && (ready == null || ready(found))), typeof(T).Name + " never showed");
            return found;
        }

        public static void Until(Func<bool> done, string what)
        {
            Assert.True(StartWorld.Wait(done), what);
        }

        public static GameServer.Player Me
        {
            get { lock (GameServer.Store.Lock) return GameServer.Store.Get(Client.Ins.Player.ID); }
        }

        /// <summary>Goes home the way HomeTile does and waits for the home's board.</summary>
        public static HomeMainBoard GoHome()
        {
            StartWorld.Click(() =>
            {
                ModMenu.Ins.BackTo();
                LoadingDialog.OnShow();
                LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, null, 1);
            });
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy), "the home never showed");
            // The board asks for the friend requests as it shows (its red dot): let that answer come first.
            StartWorld.Pump(() => false, 30, 1f / 30, 1);
            return HomeMainBoard.Ins;
        }

        /// <summary>Accepts Mia's request as the request tab's accept button does (set-up for the jobs with a friend).</summary>
        public static int BefriendMia()
        {
            bool? ok = null;
            Client.Ins.Friend.GetApplyListToMe(r => ok = r);
            Until(() => ok == true, "no requests");
            int mia = Client.Ins.Friend.ApplyFriendMap.Values.Single(f => f.Name == "Mia").ID;
            ok = null;
            Client.Ins.Friend.AcceptApply(mia, r => ok = r);
            Until(() => ok == true, "Mia was not accepted");
            return mia;
        }

        /// <summary>Accepts Mia's invitation to her guild (set-up for the jobs inside a guild).</summary>
        public static void JoinMiasGuild()
        {
            bool? ok = null;
            Client.Ins.Guild.GetOtherInviteMeList(r => ok = r);
            Until(() => ok == true, "no invitations");
            ok = null;
            Client.Ins.Guild.AgreeInvite(Client.Ins.Guild.OtherInviteMeList.Values.Single().GuildInfo.id, r => ok = r);
            Until(() => ok == true, "Mia's invitation was not accepted");
        }

        /// <summary>The friend dialog from the home's friend button, on its friends tab (as the tab's toggle reports it).</summary>
        public static FriendDialog Friends()
        {
            StartWorld.Click(HomeMainBoard.Ins.OnBtnFriend);
            var dialog = Shows<FriendDialog>();
            StartWorld.Click(() => dialog.OnTabBtnClick(true, "1"));
            Until(() => Cells<FriendItem>(dialog.Scroll).Any(c => c.Text_Name.text == "Mia"), "Mia is no friend");
            return dialog;
        }

        /// <summary>The cells a list shows, by type.</summary>
        public static T[] Cells<T>(OSA.SimpleScroller list) where T : Component
        {
            return list.Content.GetComponentsInChildren<T>().Take(list.GetItemsCount()).ToArray();
        }
    }

    /// <summary>Friends: Mia's and Leo's requests; accept one, refuse the other; search and add; delete a friend.</summary>
    public class Start_FriendTests : IDisposable
    {
        [Fact]
        public void AcceptRefuseSearchAddAndDelete()
        {
            Social.Boot();
            StartWorld.Click(Social.GoHome().OnBtnFriend);
            var dialog = Social.Shows<FriendDialog>();
            // The requests tab, as its toggle's tab button reports it.
            StartWorld.Click(() => dialog.OnTabBtnClick(true, "2"));
            Social.Until(() => dialog.Scroll.GetItemsCount() == 2, "no requests");
            var cells = Social.Cells<FriendItem>(dialog.Scroll);
            Assert.Equal(new[] { "Mia", "Leo" }, cells.Select(c => c.Text_Name.text));
            Assert.True(cells[0].TransApply.gameObject.activeSelf);
            StartWorld.Click(cells[0].ClickConfrim);
            // Accepting reloads the requests (the list is empty until the answer).
            Social.Until(() => dialog.Scroll.GetItemsCount() == 1 && Client.Ins.Friend.ApplyFriendMap.Count == 1, "Mia's request stayed");
            StartWorld.Click(Social.Cells<FriendItem>(dialog.Scroll)[0].ClickRefuse);
            Social.Until(() => dialog.Scroll.GetItemsCount() == 0 && dialog.Text_TIP.gameObject.activeSelf, "Leo's request stayed");

            StartWorld.Click(() => dialog.OnTabBtnClick(true, "1"));
            Social.Until(() => Social.Cells<FriendItem>(dialog.Scroll).Any(c => c.Text_Name.text == "Mia"), "Mia is no friend");
            Assert.Equal("2/" + Client.Ins.Friend.FriendAmountMax, dialog.Text_FriendAmount.text);

            // Add: an empty search asks nothing; a search for Leo finds him and asks him.
            StartWorld.Click(dialog.ClickAddFriend);
            var add = Social.Shows<FriendManagerDialog>();
            StartWorld.Click(add.OnClickSearch);
            StartWorld.Click(() => { add.InputSearch.text = "Leo"; add.OnClickSearch(); });
            Social.Until(() => add.scollerAdd.GetItemsCount() == 1, "Leo was not found");
            var leo = Social.Cells<SearchFriendItem>(add.scollerAdd)[0];
            Assert.Equal("Leo", leo.Text_Name.text);
            StartWorld.Click(leo.OnClickAdd);
            Social.Until(() => leo.Img_Add.material == leo.Gary, "Leo was never asked");

            // Delete Mia from the manage tab, through its confirmation.
            StartWorld.Click(() => add.OnTabBtnClick(true, "1"));
            var mia = Social.Cells<FriendMgrItem>(add.scrollMgr).Single(c => c.Text_Name.text == "Mia");
            StartWorld.Click(mia.OnClickDeleteFriend);
            StartWorld.Click(Social.Shows<ConfirmDeleteFriendDialog>().OnClickDeleteFriend);
            Social.Until(() => add.scrollMgr.GetItemsCount() == 1, "Mia was never deleted");
            StartWorld.Click(add.ClickOnClose);
            Social.Until(() => UnityEngine.Object.FindObjectOfType<FriendManagerDialog>() == null, "the friend manager stayed");

            var me = Social.Me;
            Assert.Single(me.Friends);
            Assert.Empty(me.Requests);
            lock (GameServer.Store.Lock) Assert.Contains(me.Id, GameServer.Store.All.Single(p => p.Name == "Leo").Requests.Keys);

            // Read back from the server.
            bool? ok = null;
            Client.Ins.Friend.GetFriendList(r => ok = r);
            Social.Until(() => ok == true, "no friend list after the restart");
            Assert.DoesNotContain(Client.Ins.Friend.FriendMap.Values, f => f.Name == "Mia");
            Assert.Single(Client.Ins.Friend.FriendMap);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Visit a friend's home and like it: Mia's home, a like there, back home; Mia's like claimed for points.</summary>
    public class Start_VisitTests : IDisposable
    {
        [Fact]
        public void VisitLikeBackAndClaimTheLike()
        {
            Social.Boot();
            Social.GoHome();
            int mia = Social.BefriendMia();
            var dialog = Social.Friends();
            var cell = Social.Cells<FriendItem>(dialog.Scroll).Single(c => c.Text_Name.text == "Mia");
            Assert.True(cell.ImgLikeFrom.gameObject.activeSelf);

            StartWorld.Click(cell.ClickGoFriendHome);
            Social.Until(() => Client.Ins.Home.Vo.isNoMyHome && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "Mia's home never showed");
            Assert.Equal(mia, Client.Ins.Home.Vo.CurHomeUserID);
            Assert.Equal(2, Client.Ins.Home.Vo.FriendLevel);
            StartWorld.Click(HomeMainBoard.Ins.OnBtnLike);
            Social.Until(() => HomeMainBoard.Ins.TxtLikeNum.text == "1", "the like never counted");
            // A second like the same day counts nothing.
            StartWorld.Click(HomeMainBoard.Ins.OnBtnLike);
            StartWorld.Pump(() => false, 30);
            Assert.Equal("1", HomeMainBoard.Ins.TxtLikeNum.text);

            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackToSelfHomeClick);
            Social.Until(() => !Client.Ins.Home.Vo.isNoMyHome && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "never back home");

            // The like button claims Mia's like: the home level's points for one like.
            long points = Client.Ins.Home.Vo.ExchangePoint;
            dialog = Social.Friends();
            StartWorld.Click(dialog.ClickFriendLike);
            var reward = Social.Shows<HomeLikeRewardDialog>();
            int each = Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level).LikeRewardNum;
            Assert.Equal(points + each, Client.Ins.Home.Vo.ExchangePoint);
            StartWorld.Click(reward.OnBtnContinueClick);
            Social.Until(() => UnityEngine.Object.FindObjectOfType<HomeLikeRewardDialog>() == null, "the reward never closed");

            lock (GameServer.Store.Lock)
            {
                var her = GameServer.Store.Get(mia);
                Assert.Contains(Client.Ins.Player.ID, her.Visitors.Keys);
                Assert.Equal(1, her.LikeCount);
                Assert.True(Social.Me.LikedBy[mia]);
            }

            // Read back from the server.
            bool? ok = null;
            Client.Ins.Friend.GetFriendList(r => ok = r);
            Social.Until(() => ok == true, "no friend list after the restart");
            Assert.True(Client.Ins.Friend.FriendMap[mia].MeLike);
            Assert.True(Client.Ins.Friend.FriendMap[mia].TargetLikeReward);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Another player's card: Mia's (a friend in another guild: no invite; visit her home) and Leo's
    /// (found by search, in my guild: ask him as a friend, kick him, invite him back).</summary>
    public class Start_UserInfoTests : IDisposable
    {
        [Fact]
        public void VisitFromMiasCardAddKickAndInviteFromLeos()
        {
            Social.Boot();
            Social.GoHome();
            int mia = Social.BefriendMia();
            bool done = false;
            Client.Ins.Guild.CreateGuild(new GameClient.Guild.GuildData { name = "Firs", declaration = "Evergreen", guildType = GameClient.Guild.GuildType.Open }, () => done = true);
            Social.Until(() => done, "no guild");

            var friends = Social.Friends();
            StartWorld.Click(Social.Cells<FriendItem>(friends.Scroll).Single(c => c.Text_Name.text == "Mia").OnClickSelf);
            var card = Social.Shows<UserInfoDialog>(d => d.GuildInviteBtn.gameObject.activeSelf);
            Assert.Equal("Mia", card.NameTxt.text);
            Assert.Equal("Maple Lodge", card.TxtAcc.text);
            Assert.False(card.BtnAdd.activeSelf);
            // She is in a guild: the invite button is grey and does nothing.
            Assert.True(card.ObjGuildInviteGrey.activeSelf);
            StartWorld.Click(card.OnClickGuildInvite);
            Assert.Null(UnityEngine.Object.FindObjectOfType<CommonConfirmDialog>());
            StartWorld.Click(card.OnClickGoHome);
            Social.Until(() => Client.Ins.Home.Vo.isNoMyHome && Client.Ins.Home.Vo.CurHomeUserID == mia && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "Mia's home never showed");
            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackToSelfHomeClick);
            Social.Until(() => !Client.Ins.Home.Vo.isNoMyHome && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "never back home");

            // Leo joined the open guild; his card from a search.
            friends = Social.Friends();
            StartWorld.Click(friends.ClickAddFriend);
            var add = Social.Shows<FriendManagerDialog>();
            StartWorld.Click(() => { add.InputSearch.text = "Leo"; add.OnClickSearch(); });
            Social.Until(() => add.scollerAdd.GetItemsCount() == 1, "Leo was not found");
            StartWorld.Click(Social.Cells<SearchFriendItem>(add.scollerAdd)[0].OnClickSelf);
            card = Social.Shows<UserInfoDialog>(d => d.NameTxt.text == "Leo" && d.GuildKickBtn.gameObject.activeSelf);
            Assert.Equal("Firs", card.TxtAcc.text);
            Assert.True(card.BtnAddON.activeSelf);
            StartWorld.Click(card.OnClickBtnAdd);
            Social.Until(() => card.BtnAddGrey.activeSelf, "Leo was never asked");
            StartWorld.Click(card.OnClickKickOut);
            Social.Until(() => card.GuildInviteBtn.gameObject.activeSelf && card.ObjGuildInviteYellow.activeSelf, "Leo was never kicked");
            StartWorld.Click(card.OnClickGuildInvite);
            StartWorld.Click(Social.Shows<CommonConfirmDialog>().OnClickConfirm);
            Social.Until(() => card.ObjGuildInviteGrey.activeSelf, "Leo was never invited");
            // His home, from his card: his level and his cake on the terrace.
            StartWorld.Click(card.OnClickGoHome);
            Social.Until(() => Client.Ins.Home.Vo.isNoMyHome && Client.Ins.Home.Vo.CurHomeUserID != mia && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "Leo's home never showed");
            Assert.Equal("LV.1", HomeMainBoard.Ins.FriendHome_Txt_Level.text);
            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackToSelfHomeClick);
            Social.Until(() => !Client.Ins.Home.Vo.isNoMyHome && HomeMainBoard.Ins != null && HomeMainBoard.Ins.gameObject.activeInHierarchy, "never back home");

            lock (GameServer.Store.Lock)
            {
                var leo = GameServer.Store.All.Single(p => p.Name == "Leo");
                Assert.Equal(0, leo.GuildId);
                // His own request was waiting: asking him made us friends.
                Assert.Contains(leo.Id, Social.Me.Friends);
                Assert.Contains(leo.Id, GameServer.Store.S.Guilds[Social.Me.GuildId].Invites.Keys);
                Assert.Contains(Client.Ins.Player.ID, GameServer.Store.Get(mia).Visitors.Keys);
            }
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Own profile: copy the ID; a locked avatar refused; a new avatar, frame and background, kept.</summary>
    public class Start_OwnProfileTests : IDisposable
    {
        static UserOwnerItem Item(Transform list, int heard)
        {
            return list.GetComponentsInChildren<UserOwnerItem>(true).Single(i => i._info.Data.Heard == heard);
        }

        [Fact]
        public void CopyIdAndChangeAvatarFrameAndBackground()
        {
            Social.Boot();
            StartWorld.Click(MainDialog.Ins.OnClickVIP);
            var dialog = Social.Shows<UserOwnerInfoDialog>();
            Assert.Equal(Client.Ins.Player.ID.ToString(), dialog.IDTxt.text);
            StartWorld.Click(dialog.OnClickCopy);
            Assert.Equal(Client.Ins.Player.ID.ToString(), GUIUtility.systemCopyBuffer);

            var me = Client.Ins.Player.Me;
            int before = me.Avatar.OptInt();
            StartWorld.Click(Item(dialog.TransAvatarContent, 900003).OnClick);
            Assert.Equal(LocalizedUtil.T("AvatarTip_900003"), global::CommonTip.Ins.Content.text.Trim());
            Assert.Equal(before, me.Avatar.OptInt());
            // A reward avatar added later says what the other reward avatars say, not its raw key.
            StartWorld.Click(Item(dialog.TransAvatarContent, 900015).OnClick);
            Assert.Equal(LocalizedUtil.T("AvatarTip_900014"), global::CommonTip.Ins.Content.text.Trim());
            // Each choice sends the whole set as the client holds it: one at a time, as a player taps.
            StartWorld.Click(Item(dialog.TransAvatarContent, 900002).OnClick);
            Social.Until(() => me.Avatar.OptInt() == 900002, "no new avatar");
            StartWorld.Click(() => dialog.OnClickSelect(1));
            StartWorld.Click(Item(dialog.TransAvatarContent, 900103).OnClick);
            Social.Until(() => me.AvatarFrame == 900103, "no new frame");
            StartWorld.Click(() => dialog.OnClickSelect(2));
            var background = Item(dialog.TransBGContent, 900203);
            Assert.True(background.gameObject.activeSelf);
            StartWorld.Click(background.OnClick);
            Social.Until(() => me.AvatarBG == 900203, "no new background");
            Assert.True(background.ImgUse.gameObject.activeSelf);
            Social.Until(() => Social.Me.AvatarBG == 900203, "the server never heard of it");
            Assert.Equal("900002", Social.Me.Avatar.ToJsonString());
            Assert.Equal(900103, Social.Me.AvatarFrame);

            // Read back from the server.
            Assert.Equal(900002, Client.Ins.Player.Me.Avatar.OptInt());
            Assert.Equal(900103, Client.Ins.Player.Me.AvatarFrame);
            Assert.Equal(900203, Client.Ins.Player.Me.AvatarBG);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Country flag: from the own profile, another region's flag chosen and kept.</summary>
    public class Start_FlagTests : IDisposable
    {
        [Fact]
        public void PickARegionAndItsFlag()
        {
            Social.Boot();
            StartWorld.Click(MainDialog.Ins.OnClickVIP);
            StartWorld.Click(Social.Shows<UserOwnerInfoDialog>().OnClickFlag);
            var dialog = Social.Shows<UpFlagDialog>(d => d.MapScroll.GetItemsCount() == 2);
            var regions = Social.Cells<ItemWorldMap>(dialog.MapScroll);
            Assert.Equal(new[] { "Region 1", "Region 2" }, regions.Select(r => r.OnName.text));
            // The default flag heads every region's list.
            Assert.Equal(3, dialog.FlagScroll.GetItemsCount());
            StartWorld.Click(regions[1].OnClickSelf);
            Social.Until(() => dialog.FlagScroll.GetItemsCount() == 2 && regions[1].On.activeSelf, "region 2 never showed");
            // The region shown already: nothing changes.
            StartWorld.Click(regions[1].OnClickSelf);
            Assert.Equal(2, dialog.FlagScroll.GetItemsCount());

            var flag = Social.Cells<ItemFlag>(dialog.FlagScroll)[1];
            StartWorld.Click(flag.OnClickSelf);
            Social.Until(() => Client.Ins.Player.Me.Flag == 4 && flag.selected.activeSelf, "the flag was never taken");
            Assert.Equal(4, Social.Me.Flag);

            // Read back from the server.
            Assert.Equal(4, Client.Ins.Player.Me.Flag);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Guild find and join: an empty name is refused; a badge and a flag picked; Mia's guild found and
    /// asked; her invitation accepted.</summary>
    public class Start_GuildJoinTests : IDisposable
    {
        [Fact]
        public void PickBadgeAndFlagSearchRequestAndAcceptTheInvitation()
        {
            Social.Boot();
            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            var dialog = Social.Shows<GuildDialog>();
            Assert.True(dialog.DialogNodes[0].activeSelf);

            StartWorld.Click(dialog.OnClickCreateGuild);
            Assert.Equal(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD"), global::CommonTip.Ins.Content.text.Trim());

            StartWorld.Click(dialog.OnClickEditIcon);
            var badge = Social.Shows<SelectGuildIconDialog>(d => d.iconScroller.GetItemsCount() == 4);
            StartWorld.Click(Social.Cells<GuildIconItem>(badge.iconScroller)[1].OnClick);
            StartWorld.Click(badge.SelectBackgroundTip);
            StartWorld.Click(Social.Cells<GuildIconItem>(badge.backgroundScroller)[2].OnClick);
            Assert.Equal(2, badge.GetCurrentIcon());
            Assert.Equal(3, badge.GetCurrentBackground());
            StartWorld.Click(badge.OnClickSave);

            StartWorld.Click(dialog.OnClickChangeCountry);
            var flags = Social.Shows<SelectFlagDialog>(d => d.FlagScroll.GetItemsCount() > 0);
            flags.SelectedFlagId = 3;
            StartWorld.Click(flags.OnClickConfirm);
            Social.Until(() => UnityEngine.Object.FindObjectOfType<SelectFlagDialog>() == null, "the flags never closed");

            // Join page: every guild; Mia's takes requests.
            StartWorld.Click(() => dialog.SelectDialog(1));
            Social.Until(() => dialog.joinScroller.GetItemsCount() == 1, "Mia's guild was not found");
            // A tab shows its own page only: the join tab neither the create page nor the messages.
            Assert.False(dialog.nameInputField.gameObject.activeInHierarchy || dialog.msgScroller.gameObject.activeInHierarchy || dialog.EnableLabels[0].activeSelf);
            Assert.True(dialog.joinScroller.gameObject.activeInHierarchy && dialog.EnableLabels[1].activeSelf);
            var lodge = Social.Cells<GuildSearchItem>(dialog.joinScroller)[0];
            Assert.Equal("Maple Lodge", lodge.guildName.text);
            StartWorld.Click(lodge.OnClickJoin);
            Social.Until(() => Client.Ins.Guild.MeRequestOtherList.Count == 1, "no request");

            // Messages page: the request sent and Mia's invitation; accepting it joins her guild.
            StartWorld.Click(() => dialog.SelectDialog(2));
            Social.Until(() => dialog.msgScroller.GetItemsCount() == 2, "no request and invitation");
            Assert.False(dialog.joinScroller.gameObject.activeInHierarchy || dialog.btnCreate.gameObject.activeInHierarchy);
            var invitation = Social.Cells<GuildJoinMsgItem>(dialog.msgScroller).Single(c => c.btns.activeSelf);
            StartWorld.Click(invitation.OnClickAccept);
            StartWorld.Click(Social.Shows<CommonConfirmDialog>().OnClickConfirm);
            Social.Until(() => Client.Ins.Player.Me.GuildInfo != null && UnityEngine.Object.FindObjectOfType<GuildDialog>() == null, "never joined");
            Assert.Equal("Maple Lodge", Client.Ins.Player.Me.GuildInfo.name);

            int guild;
            lock (GameServer.Store.Lock)
            {
                guild = Social.Me.GuildId;
                Assert.Equal("Maple Lodge", GameServer.Store.S.Guilds[guild].Name);
                Assert.Equal(2, GameServer.Store.S.Guilds[guild].Members.Count);
            }

            // Read back from the server.
            bool? ok = null;
            Client.Ins.Guild.GetGuildInfo(r => ok = r);
            Social.Until(() => ok == true, "no guild info after the restart");
            Assert.Equal(guild, Client.Ins.Player.Me.GuildInfo.id);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Guild management: as a member of Mia's guild, its info and members, then leave; as master of a
    /// new guild, approve Leo's request, kick him, and edit the guild (an edit with no change is refused).</summary>
    public class Start_GuildManageTests : IDisposable
    {
        [Fact]
        public void MemberLeavesMasterApprovesKicksAndEdits()
        {
            Social.Boot();
            Social.JoinMiasGuild();

            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            var dialog = Social.Shows<GuildJoinedDialog>();
            var info = dialog.JoinedDialogInfoWindow;
            Social.Until(() => info.showPage.nameInputField.text == "Maple Lodge", "no guild info");
            Assert.True(info.quitGuildBtn.activeSelf);
            StartWorld.Click(() => info.SelectDialog(1));
            Social.Until(() => info.memberScroller.GetItemsCount() == 2, "no members");
            // A tab shows its own page only: the members tab neither the info nor the messages.
            Assert.False(info.showPage.gameObject.activeInHierarchy || info.quitGuildBtn.activeInHierarchy || info.msgScroller.gameObject.activeInHierarchy);
            var members = Social.Cells<GuildMemberItem>(info.memberScroller);
            Assert.Equal(new[] { "Mia" }, members.Where(m => !m.kickBtn.gameObject.activeSelf && m.userItem.userName.text != Client.Ins.Player.Me.Name).Select(m => m.userItem.userName.text));
            Assert.DoesNotContain(members, m => m.kickBtn.gameObject.activeSelf);

            // The help page: the speed-up button with nothing to ask for says so in its bubble; a tap on the background
            // takes the bubble away, its text with it. The help page reloads at most every 15 s of play.
            StartWorld.Pump(() => Time.realtimeSinceStartup > 16, 900);
            StartWorld.Click(() => dialog.SelectDialog(1));
            Assert.False(info.gameObject.activeInHierarchy || dialog.chatInputField.gameObject.activeInHierarchy);
            Assert.True(dialog.msgScroller.gameObject.activeInHierarchy && dialog.EnableLabels[1].activeSelf && !dialog.EnableLabels[0].activeSelf);
            StartWorld.Click(dialog.OnClickSpeed);
            Social.Until(() => dialog.speedBubble.transform.localScale == Vector3.one, "no bubble");
            Assert.Equal(LocalizedUtil.T("UI_GUILDJOINEDDIALOG_ONCLICKCROP_1"), dialog.speedBubbleText.text);
            StartWorld.Click(dialog.OnClickBackGround);
            Social.Until(() => dialog.speedBubbleText.transform.lossyScale == Vector3.zero, "the bubble's text stayed");
            StartWorld.Click(() => dialog.SelectDialog(0));
            StartWorld.Click(() => info.SelectDialog(0));
            // The info page asks for the guild again (GuildJoinedDialogInfoShow.RefreshInfoDialog); an answer that came
            // after the leave's would bring the guild back: the player reads the page first.
            StartWorld.Pump(() => false, 30, minSeconds: 1);
            StartWorld.Click(info.OnClickQuitGuild);
            StartWorld.Click(Social.Shows<CommonConfirmDialog>().OnClickConfirm);
            Social.Until(() => Client.Ins.Player.Me.GuildInfo == null && UnityEngine.Object.FindObjectOfType<GuildJoinedDialog>() == null, "never left");

            // A new guild that takes requests: Leo asks to join.
            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            var create = Social.Shows<GuildDialog>();
            StartWorld.Click(() => create.OnGuildNameChanged("Pines"));
            StartWorld.Click(() => create.OnDeclarationChanged("Tall trees"));
            StartWorld.Click(create.OnClickRightArrow);
            long diamonds = Client.Ins.Player.Diamond;
            StartWorld.Click(create.OnClickCreateGuild);
            Social.Until(() => UnityEngine.Object.FindObjectOfType<GuildDialog>() == null, "the guild was never made");
            Assert.Equal(diamonds - Client.Ins.Guild.createGuildCost.Item2, Client.Ins.Player.Diamond);

            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            dialog = Social.Shows<GuildJoinedDialog>();
            info = dialog.JoinedDialogInfoWindow;
            Assert.True(info.editGuildBtn.activeSelf);
            // The messages page shows what the opening loaded.
            Social.Until(() => Client.Ins.Guild.OtherRequestMeList.Count == 1, "Leo never asked");
            StartWorld.Click(() => info.SelectDialog(2));
            Social.Until(() => info.msgScroller.GetItemsCount() == 1, "no request from Leo");
            Assert.False(info.memberScroller.gameObject.activeInHierarchy || info.showPage.gameObject.activeInHierarchy);
            var request = Social.Cells<GuildJoinedRequestItem>(info.msgScroller)[0];
            Assert.Equal("Leo", request.userName.text);
            StartWorld.Click(request.OnClickAgree);
            StartWorld.Click(Social.Shows<CommonConfirmDialog>().OnClickConfirm);
            Social.Until(() => !request.agreeBtnNode.activeSelf, "Leo was never let in");

            StartWorld.Click(() => info.SelectDialog(1));
            Social.Until(() => info.memberScroller.GetItemsCount() == 2, "Leo is no member");
            var leo = Social.Cells<GuildMemberItem>(info.memberScroller).Single(m => m.userItem.userName.text == "Leo");
            Assert.True(leo.kickBtn.gameObject.activeSelf);
            StartWorld.Click(leo.OnClickKickOut);
            Social.Until(() => info.memberScroller.GetItemsCount() == 1, "Leo was never kicked");

            // Edit: nothing changed is refused; a new name, declaration and type (typed and tapped as a player does,
            // the right arrow from Apply to Invite, the last) cost the edit price.
            StartWorld.Click(() => info.SelectDialog(0));
            StartWorld.Click(info.OnClickEdit);
            StartWorld.Click(info.editPage.OnClickChangeGuild);
            Assert.Equal(LocalizedUtil.T("UI_GUILDJOINEDDIALOGINFOEDIT_ONCLICKCHANGEGUILD"), global::CommonTip.Ins.Content.text.Trim());
            diamonds = Client.Ins.Player.Diamond;
            TouchScreen.Type(info.editPage.nameInputField, "Tall Pines");
            TouchScreen.Type(info.editPage.declarationInput, "Tall trees all year");
            Start_PacksTests.Tap(info.editPage.rightBtn.gameObject);
            Assert.False(info.editPage.rightBtn.interactable);
            Start_PacksTests.Tap(info.editPage.transform.Find("BtnSave").gameObject);
            Social.Until(() => dialog.leftGuildName.text == "Tall Pines" && info.showPage.gameObject.activeSelf, "the edit never took");
            Assert.Equal("Tall trees all year", info.showPage.declarationInput.text);
            Assert.Equal(diamonds - Client.Ins.Guild.updateGuildCost.Item2, Client.Ins.Player.Diamond);

            lock (GameServer.Store.Lock)
            {
                var g = GameServer.Store.S.Guilds[Social.Me.GuildId];
                Assert.Equal("Tall Pines", g.Name);
                Assert.Equal("Tall trees all year", g.Declaration);
                Assert.Equal(3, g.Type);
                Assert.Equal(new[] { Client.Ins.Player.ID }, g.Members.Keys);
                Assert.Equal(0, GameServer.Store.All.Single(p => p.Name == "Leo").GuildId);
            }

            // Read back from the server.
            bool? ok = null;
            Client.Ins.Guild.GetGuildInfo(r => ok = r);
            Social.Until(() => ok == true, "no guild info after the restart");
            Assert.Equal("Tall Pines", Client.Ins.Player.Me.GuildInfo.name);
            Assert.True(Client.Ins.Player.Me.isGuildMaster);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Guild help: in Mia's guild, give her wheat (refused while there is none), ask for strawberries,
    /// collect what the guild gave.</summary>
    public class Start_GuildHelpTests : IDisposable
    {
        [Fact]
        public void GiveAskAndCollect()
        {
            Social.Boot();
            Social.JoinMiasGuild();
            // The help page reloads at most every 15 s of play.
            StartWorld.Pump(() => Time.realtimeSinceStartup > 16, 900);

            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            var dialog = Social.Shows<GuildJoinedDialog>();
            StartWorld.Click(() => dialog.SelectDialog(1));
            // The help page starts hidden (its list's Content is made when the list starts or is first filled).
            Social.Until(() => dialog.msgScroller.GetItemsCount() > 0 && Social.Cells<GuildHelpMsgItem>(dialog.msgScroller).Any(c => c.otherNode.activeSelf), "no help requests");
            var mia = Social.Cells<GuildHelpMsgItem>(dialog.msgScroller).Single(c => c.otherNode.activeSelf);
            Assert.Equal("Mia", mia.otherUserName.text);
            var wheat = Client.Ins.Item[9];
            StartWorld.Click(mia.OnClickDonate);
            Assert.Equal(string.Format(LocalizedUtil.T("Guild_NotHaveHelpItem"), wheat.GetLocalizedName()), global::CommonTip.Ins.Content.text.Trim());

            // Leo's mail brings two wheat.
            bool? ok = null;
            Client.Ins.Mail.GetMailInfo(r => ok = r);
            Social.Until(() => ok == true, "no mail");
            Client.Ins.Mail.ReceiveOneMail(Client.Ins.Mail.GetMailIds().Single(i => Client.Ins.Mail[i].Title == "From Leo"), null);
            Social.Until(() => Client.Ins.Bag.AcquireItemInfo(9).Amount == 2, "no wheat");
            StartWorld.Click(mia.OnClickDonate);
            StartWorld.Click(Social.Shows<CommonConfirmDialog>().OnClickConfirm);
            Social.Until(() => Client.Ins.Bag.AcquireItemInfo(9).Amount == 1, "the wheat was never given");
            lock (GameServer.Store.Lock)
            {
                var help = GameServer.Store.S.Guilds[Social.Me.GuildId].Helps.Single(h => h.Uid != Client.Ins.Player.ID);
                Assert.Equal(1, help.HelpCount);
                Assert.Contains(Client.Ins.Player.ID, help.Helpers);
            }

            // Ask for strawberries (the second crop offered).
            StartWorld.Click(dialog.OnClickCrop);
            var ask = Social.Shows<GuildHelpReqItemDialog>();
            var items = ask.TransContent.GetComponentsInChildren<GuildReqItem>();
            Assert.Equal(new[] { 9, 10 }, items.Select(i => i.data.itemId));
            StartWorld.Click(items[1].OnClick);
            StartWorld.Click(ask.OnClickReq);
            Social.Until(() => UnityEngine.Object.FindObjectOfType<GuildHelpReqItemDialog>() == null, "the request never went");
            int given;
            lock (GameServer.Store.Lock) given = GameServer.Store.S.Guilds[Social.Me.GuildId].Helps.Single(h => h.Uid == Client.Ins.Player.ID).HelpCount;
            Assert.True(given > 0, "nobody helped at once");

            Social.Until(() => dialog.topCollectListParent.GetComponentsInChildren<GuildCollectPropItem>().Length == 1, "nothing to collect");
            long strawberries = Client.Ins.Bag.AcquireItemInfo(10).Amount;
            StartWorld.Click(dialog.topCollectListParent.GetComponentInChildren<GuildCollectPropItem>().OnClickCollect);
            var got = Social.Shows<GetItemDialog>();
            Assert.Equal(given.ToString(), got.Content.GetComponentInChildren<SubItemIcon>().CountText.text.TrimStart('x', 'X'));
            Social.Until(() => Client.Ins.Bag.AcquireItemInfo(10).Amount == strawberries + given, "the strawberries never came");

            // Read back from the server.
            ok = null;
            Client.Ins.Guild.GetGuildHelpList(r => ok = r);
            Social.Until(() => ok == true, "no help list after the restart");
            Assert.Equal(given, Client.Ins.Guild.GuildHelpList.Values.Single(h => h.isMe).collectCount);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Guild chat: Mia's unseen line lights the chat dot; the chat shows it; an empty line is not sent,
    /// a written one is and is kept; her next line shows when the open page reloads.</summary>
    public class Start_GuildChatTests : IDisposable
    {
        [Fact]
        public void ReadSendAndTheRedDot()
        {
            Social.Boot();
            Social.JoinMiasGuild();
            var chatDot = Client.Ins.Guild.guildJoinedChatNotify;
            Client.Ins.Guild.GetGuildRedPoint();
            Social.Until(() => chatDot.IsNotify, "no chat dot");
            // The chat page reloads at most every 15 s of play.
            StartWorld.Pump(() => Time.realtimeSinceStartup > 16, 900);

            StartWorld.Click(MainDialog.Ins.OnClickGuild);
            var dialog = Social.Shows<GuildJoinedDialog>();
            StartWorld.Click(() => dialog.SelectDialog(2));
            Func<GuildChatItem[]> lines = () => dialog.chatScrollView.content.GetComponentsInChildren<GuildChatItem>();
            Social.Until(() => lines().Length == 1, "Mia's line never showed");
            Assert.Equal("Welcome to Maple Lodge!", lines()[0].otherItem.msgText.text);
            Assert.Equal("Mia", lines()[0].otherItem.userName.text);

            StartWorld.Click(dialog.OnClickSendMsg);
            StartWorld.Click(() => { dialog.chatInputField.text = "Hello Mia"; dialog.OnClickSendMsg(); });
            Social.Until(() => lines().Length == 2, "my line never showed");
            Assert.Equal("Hello Mia", lines().Single(l => l.selfItem.gameObject.activeSelf).selfItem.msgText.text);
            lock (GameServer.Store.Lock)
                Assert.Equal(new[] { "Welcome to Maple Lodge!", "Hello Mia" }, GameServer.Store.S.Guilds[Social.Me.GuildId].Chats.Select(c => c.Msg));

            Client.Ins.Guild.GetGuildRedPoint();
            Social.Until(() => !chatDot.IsNotify, "the chat dot stayed");

            // Read back from the server.
            System.Collections.Generic.List<GameClient.Guild.ChatMsg> read = null;
            new GameClient.Guild.GuildChat().GetMsg(list => read = list);
            Social.Until(() => read != null, "no chat after the restart");
            Assert.Contains(read, m => m.msg == "Hello Mia" && m.uid == Client.Ins.Player.ID);

            // Mia writes again while the chat page stays open: the page reloads every 600 s.
            lock (GameServer.Store.Lock)
            {
                var chats = GameServer.Store.S.Guilds[Social.Me.GuildId].Chats;
                chats.Add(new GameServer.Chat { Uid = chats[0].Uid, Msg = "See you", Time = GameServer.Rules.Now });
            }
            StartWorld.Pump(() => Time.realtimeSinceStartup > 640, 700, 1f);
            Social.Until(() => lines().Length == 3, "the chat never reloaded");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Mail: the three mails of a new player; read one, claim its gift, claim the rest, delete what was read.</summary>
    public class Start_MailTests : IDisposable
    {
        [Fact]
        public void ReadClaimClaimAllAndDeleteRead()
        {
            Social.Boot();
            StartWorld.Click(MainDialog.Ins.GetComponentInChildren<TopPanel>(true).OnClickMail);
            var dialog = Social.Shows<MailDialog>(d => d.MailScroll.GetItemsCount() == 3);
            var cells = dialog.MailScroll.Content.GetComponentsInChildren<ItemMail>();
            Assert.Equal(new[] { "Welcome", "Hello neighbour", "From Leo" }, cells.Select(c => c.TextTitle.text));

            StartWorld.Click(cells[0].OnClickSelf);
            Social.Until(() => dialog.MailUI.TxtTitle.text == "Welcome" && dialog.MailUI.BtnReceive.activeSelf, "the gift never opened");
            Assert.Equal(2, dialog.MailUI.RewardScroll.GetItemsCount());
            long coins = Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount;
            StartWorld.Click(dialog.MailUI.OnBtnReceive);
            Social.Until(() => dialog.MailUI.BtnDelete.activeSelf, "the gift was never claimed");
            Assert.Equal(coins + 100, Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount);

            long points = Client.Ins.Home.Vo.ExchangePoint;
            StartWorld.Click(dialog.OnClickReceive);
            Social.Until(() => Client.Ins.Home.Vo.ExchangePoint == points + 20, "Leo's gift was never claimed");
            // Nothing is left to claim: a second tap asks nothing.
            StartWorld.Click(dialog.OnClickReceive);
            StartWorld.Pump(() => false, 30);
            Assert.Equal(points + 20, Client.Ins.Home.Vo.ExchangePoint);

            StartWorld.Click(dialog.OnClickDeleteRead);
            Social.Until(() => dialog.MailScroll.GetItemsCount() == 1, "the read mails were never deleted");
            Assert.Equal("Hello neighbour", Assert.Single(Social.Me.Mails).Title);

            // Read back from the server.
            bool? ok = null;
            Client.Ins.Mail.GetMailInfo(r => ok = r);
            Social.Until(() => ok == true, "no mail list after the restart");
            Assert.Equal("Hello neighbour", Client.Ins.Mail[Assert.Single(Client.Ins.Mail.GetMailIds())].Title);

            // The last mail read and deleted from its own view: the empty state shows, and the list with it goes.
            StartWorld.Click(Social.Cells<ItemMail>(dialog.MailScroll)[0].OnClickSelf);
            Social.Until(() => dialog.MailUI.TxtTitle.text == "Hello neighbour" && dialog.MailUI.BtnDelete.activeSelf, "the last mail never opened");
            StartWorld.Click(dialog.MailUI.OnBtnDelete);
            Social.Until(() => dialog.ObjOff.activeSelf, "the empty state never showed");
            Assert.False(dialog.MailScroll.gameObject.activeInHierarchy);
            Assert.Empty(Social.Me.Mails);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
