using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;


// The program's start, as the host runs it: 00.Splash through make-character to the main lobby,
// against the game-server stand-in on 127.0.0.1.
public class StartTests
{
    static readonly string Repo = FindRepo();
    const string PackageHash = "00112233445566778899aabbccddeeff";   // the package the server accepts, and this one

    [Fact]
    public void NewGuestReachesTheLobbyAndATakenNicknameIsRefused()
    {
        string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        var server = new Server();
        server.Start(new ServerOptions { DataDir = Path.Combine(Repo, "Resources"), CertPath = Path.Combine(dir, "server.cer"), NewTutorial = "yyyyyyyynyyy", PackageHash = PackageHash, Log = null });
        ((List<Account>)server.Accounts).Add(new Account { type = 1, id = "other", seq = 900, nick = "Taken", sex = "m" });
        try
        {
            HostSettings.Parse(new[] { "--data", Path.Combine(dir, "client"), "--resources", Path.Combine(Repo, "Resources"),
                "--server", server.BaseUrl, "--cert", server.CertPath, "--package-hash", PackageHash }).Apply();
            // A request that can't connect ends with its failure as the error; with no certificate pinned,
            // a server the platform trusts (here any) is no match.
            var web = new WebNet("https://127.0.0.1:1/");
            for (var e = web.GetEnumerator(); e.MoveNext();) { }
            Assert.False(string.IsNullOrEmpty(web.error));
            var pinned = WebNet.cert;
            System.Net.Security.RemoteCertificateValidationCallback trusted = (sender, certificate, chain, errors) => true;
            System.Net.ServicePointManager.ServerCertificateValidationCallback += trusted;
            WebNet.cert = null;
            web = new WebNet(server.BaseUrl);
            for (var e = web.GetEnumerator(); e.MoveNext();) { }
            Assert.Equal("security access error", web.error);
            System.Net.ServicePointManager.ServerCertificateValidationCallback -= trusted;
            WebNet.cert = pinned;
            // A reply of no stated length (chunked) is read whole, to its end.
            var chunked = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            chunked.Start();
            new Thread(() => { using (var ssl = new System.Net.Security.SslStream(chunked.AcceptTcpClient().GetStream())) {
                ssl.AuthenticateAsServer((System.Security.Cryptography.X509Certificates.X509Certificate)typeof(Server).GetField("cert", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(server), false, System.Security.Authentication.SslProtocols.Tls12, false);
                for (var head = new StreamReader(ssl); head.ReadLine() != "";) { }
                byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n5\r\nhello\r\n0\r\n\r\n");
                ssl.Write(reply, 0, reply.Length); } }).Start();
            web = new WebNet("https://127.0.0.1:" + ((System.Net.IPEndPoint)chunked.LocalEndpoint).Port + "/");
            for (var e = web.GetEnumerator(); e.MoveNext();) { }
            chunked.Stop();
            Assert.Equal("hello", web.text);
            // A reminder the last leave saved (UISceneController.CheckLocalPush) waits for this sign-in.
            PlayerPrefsSerializer.Serialize("LocalPushDataKey", new[] { new GameLib.NetData.LocalPush { key = "SavedPush", message = "Saved", AddHourTimeList = new List<int> { 20 } } });
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene("00.Splash");
            // The alert box is hidden until an alert opens (a second sign-in opens none).
            Run(() => Active("UISceneController"));
            Assert.False(UISceneController.Instance.IsShowAlert());

            // A bundle download that fails (the server's files moved) asks to try again; the retry, with
            // the files back, finishes the download.
            Run(() => AlertSays("download"));
            server.Options.BundleVersion++;
            TapWhen(() => true, "UISceneController/compAlert/btnSelectOK");
            Run(() => AlertSays("unstable"));
            server.Options.BundleVersion--;
            // A bundle whose write fails (a full disk) is not kept as done: the download asks to try again.
            string table = Path.Combine(dir, "client", "persistent", "gametable.ad");
            Process.Start("ln", "-s /dev/full " + table).WaitForExit();
            TapWhen(() => true, "UISceneController/compAlert/btnSelectOK");
            Run(() => AlertSays("unstable"));
            File.Delete(table);
            TapWhen(() => true, "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => Active("IntroMain/IntroExternCheck/btnGuest"), "IntroMain/IntroExternCheck/btnGuest");
            TapWhen(() => AlertSays("guest"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => Active("IntroMain/IntroLogin/touchArea"), "IntroMain/IntroLogin/touchArea");
            TapWhen(() => Active("IntroMain/IntroMakeCharacter/btnFemale"), "IntroMain/IntroMakeCharacter/btnFemale");
            TapWhen(() => true, "IntroMain/IntroMakeCharacter/btnSetSex");

            EnterNickname("Taken");
            Run(() => AlertSays("taken"));
            Assert.Equal(GameLib.NetTable.GetSystemTxt("ERROR_NICKNAME_DUPLICATE_0"), Text("UISceneController/compAlert/textContents"));
            TapWhen(() => true, "UISceneController/compAlert/btnConfirm");

            EnterNickname("Mina");
            TapWhen(() => AlertSays("created"), "UISceneController/compAlert/btnConfirm");
            TapWhen(() => true, "IntroMain/IntroMakeCharacter/btnSetRecommender");
            TapWhen(() => AlertSays("recommender"), "UISceneController/compAlert/btnSelectOK");

            // The lobby's page is entered and shows the new character.
            Run(() => UnityEngine.Object.FindObjectOfType<Main>() != null && UISceneController.Instance.CurPage == UISceneController.Page.MAIN_DEFAULT && Text("Canvas/Main/panelUser/txtNick") == "Mina");
            Assert.Equal("Mina", server.Accounts.Single(a => a.seq >= 0 && a.seq != 900).nick);
            Assert.Equal("Saved", GameLib.NetManager.localPushes.Single(p => p.key == "SavedPush").message);

            // The lobby's first-entry popups (attendance, bonus quest, ...) are closed as a player
            // would, until the lobby counts as started.
            const string touch = "TutorialMgr/maskCanvas/touchArea";
            for (int popups = 0; !Main.Instance.IsInit; popups++)
            {
                Assert.True(popups < 10, "popups keep opening");
                Run(() => Main.Instance.IsInit || ClosablePopup() != null || Active(touch));
                if (Active(touch))
                {
                    // The mail box tutorial (A9, not done on this server) through TutorialMgr: its focus opens the mail box,
                    // its text tells of the gifts, its focus on the back button returns; the step is saved on the server.
                    TapWhen(() => true, touch);
                    Run(() => Text("TutorialMgr/dicCanvas/holder/txt") == GameLib.NetTable.tutorialParam.Single(p => p.phase == 9 && p.order == 1).description);
                    Run(Wait(40));
                    Assert.True(Active("TutorialMgr/arrow") && Active("TutorialMgr/maskCanvas/border0"));
                    Commands.Tap(touch);
                    // The text step's focus, arrow and border, ends with it.
                    Assert.False(Active("TutorialMgr/arrow") || Active("TutorialMgr/maskCanvas/border0"));
                    Run(Wait(40));
                    TapWhen(() => Active("Canvas/Main/LTBack") && !Active("TutorialMgr/dicCanvas/holder"), touch);
                    Run(() => !Active("TutorialMgr") && UISceneController.Instance.CurPage == UISceneController.Page.MAIN_DEFAULT);
                    lock (server.Sync) Assert.Equal("yyyyyyyyyyyy", server.Accounts.Single(a => a.nick == "Mina").tutorial);
                    continue;
                }
                // The surprise store's offer counts no stock (-1): its count is hidden with its holder.
                PopSurpriseStore surprise = UnityEngine.Object.FindObjectOfType<PopSurpriseStore>();
                if (surprise != null) Assert.False(surprise.txtRemainCnt.gameObject.activeInHierarchy);
                // The new dancer attendance shows its own last day's box only.
                if (UnityEngine.Object.FindObjectOfType<PopBonusAttendReward>() != null)
                    Assert.Equal(new[] { true, false }, new[] { Active("PopupManager/PopBonusAttendReward/last0/day"), Active("PopupManager/PopBonusAttendReward/last1") });
                if (Active("PACK_STORE/btnExit"))
                {
                    // The plus store's refused buy (no rubies) asks on the store's own alert, which Cancel hides, text and all.
                    TapWhen(() => true, "PACK_STORE/rootChild/PlusStore(Clone)/btnBuy");
                    TapWhen(() => Active("PACK_STORE/netStore/alert/textContents"), "PACK_STORE/netStore/alert/btnSelectCancle");
                    Assert.False(Active("PACK_STORE/netStore/alert/textContents"));
                }
                if (!Main.Instance.IsInit) TapWhen(() => true, ClosablePopup());
            }

            // The new dancer attendance's reminder names tomorrow's reward.
            Assert.Equal("Your new dancer gift waits tomorrow: 10 rubies.", GameLib.NetManager.localPushes.Single(p => p.key == "BonusAttendPush").message);

            // The mail box lists each of the three attendance gifts in a row of its own. A note to an unknown
            // nickname is refused; one to "Taken" reaches that account with the text typed.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnMailBox");
            Run(() => Active("Canvas/Main/MainUIMailBox/gridMailBox/2/txtDesc"));
            Assert.Equal(3, Enumerable.Range(0, 3).Select(i => Text("Canvas/Main/MainUIMailBox/gridMailBox/" + i + "/txtDesc")).Distinct().Count());
            TapWhen(() => true, "Canvas/Main/MainUIMailBox/btnWrite");
            Commands.Type("PopupManager/PopMail/targetInput/inputText", "Nobody"); Run(Wait(5));
            Commands.Type("PopupManager/PopMail/contentsInput/inputText", "Dance tonight?"); Run(Wait(5));
            TapWhen(() => true, "PopupManager/PopMail/btnSend");
            Run(() => AlertSays("no character"));
            TapWhen(() => true, "UISceneController/compAlert/btnConfirm");
            Commands.Type("PopupManager/PopMail/targetInput/inputText", "Taken"); Run(Wait(5));
            TapWhen(() => true, "PopupManager/PopMail/btnSend");
            Run(() => { lock (server.Sync) return server.Accounts.Single(a => a.seq == 900).notes_in.Any(n => n.contents == "Dance tonight?"); });
            BackToLobby();
            // The lobby's tip bubble shows one of the data's tips.
            ElementMainTip tip = UnityEngine.Object.FindObjectOfType<ElementMainTip>();
            Run(() => tip.objTip.activeInHierarchy);
            Assert.DoesNotContain("UnKnown", tip.txtTip.text);
            Assert.NotEmpty(tip.txtTip.text);
            // Another character's signboard post shows on the board and in its history, where a player under level 10
            // cannot report it.
            lock (server.Sync)
            {
                server.Accounts.Single(a => a.seq == 900).signboards.Add(new Signboard { sb_seq = 1, message = "Dance tonight", send_dt = DateTime.Now });
                server.Accounts.Single(a => a.seq == 900).signboards.Add(new Signboard { sb_seq = 2, message = "Dance again", send_dt = DateTime.Now });
                foreach (Peer p in server.LivePeers.ToList()) server.Send(p, 900, "bSignboard", "Taken", "Dance tonight", (byte)1, (byte)0);
            }
            Run(() => Text("UISceneController/ChatRefer/chatSmall/billBoardRect/baseSignBoard/txtBillBoard") == "Taken : Dance tonight");
            TapWhen(() => true, "UISceneController/ChatRefer/chatSmall/billBoardRect/baseSignBoard/btnSignBoard");
            TapWhen(() => true, "UISceneController/ChatRefer/canvasPop/ChatSignBoard/btnReview");
            TapWhen(() => Active("UISceneController/ChatRefer/canvasPop/ChatSignBoardReview/grid/0/btnDeclaration"), "UISceneController/ChatRefer/canvasPop/ChatSignBoardReview/grid/0/btnDeclaration");
            Assert.Equal(GameLib.NetTable.GetSystemTxt("ERROR_CHATTING_BILLBOARD_REPORT_FAIL_02"), Text("UISceneController/compAlert/textContents"));
            TapWhen(() => true, "UISceneController/compAlert/btnConfirm");
            TapWhen(() => true, "UISceneController/ChatRefer/canvasPop/ChatSignBoardReview/btnClose");
            // From level 10 a report sends the reason picked; the next report's pop-up shows the first reason again
            // and sends that one.
            int lvl = GameLib.NetManager.user.lvl;
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").lvl = 10;
            GameLib.NetManager.user.lvl = 10;
            const string report = "UISceneController/ChatRefer/canvasPop/ChatSignBoardDeclaration/";
            foreach (int row in new[] { 0, 1 })
            {
                TapWhen(() => true, "UISceneController/ChatRefer/chatSmall/billBoardRect/baseSignBoard/btnSignBoard");
                TapWhen(() => true, "UISceneController/ChatRefer/canvasPop/ChatSignBoard/btnReview");
                TapWhen(() => Active("UISceneController/ChatRefer/canvasPop/ChatSignBoardReview/grid/" + row + "/btnDeclaration"), "UISceneController/ChatRefer/canvasPop/ChatSignBoardReview/grid/" + row + "/btnDeclaration");
                if (row == 0)
                {
                    TapWhen(() => Active(report + "btnReason"), report + "btnReason");
                    TapWhen(() => true, report + "btnReason/Dropdown List/Item 2");
                }
                TapWhen(() => Active(report + "btnConfirm"), report + "btnConfirm");
                TapWhen(() => AlertSays("reported"), "UISceneController/compAlert/btnConfirm");
            }
            lock (server.Sync)
            {
                Assert.Equal(new[] { 3, 1 }, server.Accounts.Single(a => a.seq == 900).signboards.OrderByDescending(p => p.sb_seq).Select(p => p.reasons.Single()));
                server.Accounts.Single(a => a.nick == "Mina").lvl = lvl;
            }
            GameLib.NetManager.user.lvl = lvl;
            // The big chat window opens from the lobby itself: a line typed on the device keyboard is sent and
            // comes back to the log; the macro pop-up opens its own object and lists its phrase slots.
            TapWhen(() => true, "UISceneController/ChatRefer/chatSmall/btnZoom");
            Commands.Type("UISceneController/ChatRefer/chatOrigin/chatInput/inputText", "Hello all");
            Run(() => Active("UISceneController/ChatRefer/chatOrigin/logRect/logText") && Commands.Find("UISceneController/ChatRefer/chatOrigin/logRect/logText").GetComponent<TextMesh>().text.Contains("Mina</color> : Hello all"));
            // Another character's line, relayed by the server, reaches the log too (it passes the block filter).
            lock (server.Sync) foreach (Peer p in server.LivePeers.ToList()) server.Send(p, 900, "bChat", (byte)0, "Taken", "", "Hi Mina", (byte)0, (byte)0);
            Run(() => Commands.Find("UISceneController/ChatRefer/chatOrigin/logRect/logText").GetComponent<TextMesh>().text.Contains("Taken</color> : Hi Mina"));
            TapWhen(() => true, "UISceneController/ChatRefer/chatOrigin/btnMacro");
            Assert.True(Active("UISceneController/ChatRefer/canvasPop/ChatMacro/gridMacro/0/btnSelect"));
            TapWhen(() => true, "UISceneController/ChatRefer/canvasPop/ChatMacro/btnOK");
            TapWhen(() => true, "UISceneController/ChatRefer/chatOrigin/btnClose");
            // The settings page saves the option tapped, and a visit with no tap sends nothing (each option's toggles one group).
            Func<string> whisp = () => { lock (server.Sync) { string v; return server.Accounts.Single(a => a.nick == "Mina").config.TryGetValue("whisp", out v) ? v : "a"; } };
            foreach (string option in new[] { "x", "f", "a", "" })
            {
                TapWhen(() => Active("Canvas/Main/MainUIDefault/eleExpand/btnOption"), "Canvas/Main/MainUIDefault/eleExpand/btnOption");
                if (option != "") TapWhen(() => Active("PopupManager/PopOption/tgWhis_" + option), "PopupManager/PopOption/tgWhis_" + option);
                TapWhen(() => Active("PopupManager/PopOption/btnClose") && !UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP), "PopupManager/PopOption/btnClose");
                Run(() => !Active("PopupManager/PopOption/btnClose") && !UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
                Run(Wait(30));
                Assert.Equal(option == "" ? "a" : option, whisp());
            }
            // The account deletion left at its second warning gives the back key back: it closes the options.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/eleExpand/btnOption");
            TapWhen(() => Active("PopupManager/PopOption/btnSecede"), "PopupManager/PopOption/btnSecede");
            TapWhen(() => AlertSays("Withdraw your account?"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => AlertSays("kept for a while"), "UISceneController/compAlert/btnSelectCancle");
            Commands.Key("Escape");
            Run(() => !Active("PopupManager/PopOption/btnClose"));
            // The help guide opens on its story page; the last category button (the tournament's) turns it to that page.
            List<GameLib.ScriptableData.GuideInfo> guides = GameLib.ResourceManager.LoadScriptableObject<GuideObjAsset>("FixGuide").guideList;
            TapWhen(() => true, "Canvas/Main/MainUIDefault/eleExpand/btnHelp");
            Run(() => Text("PopupManager/PopMainGuide/guideText") == guides[0].txtDesc);
            Assert.Equal(GameLib.NetTable.GetUITxt("guide_button_tournament"), Text("PopupManager/PopMainGuide/gridGuideInfo/24/guideButtonText"));
            TapWhen(() => true, "PopupManager/PopMainGuide/gridGuideInfo/24/guideButton");
            Run(() => Text("PopupManager/PopMainGuide/guideText") == guides[(int)TheGuide.GUIDETYPE.TOURNAMENT].txtDesc);
            TapWhen(() => true, "PopupManager/PopMainGuide/btnClose");
            // One exit: the dancing menu's dancing hall loads PVPLobby, whose main object enters its
            // lobby page; the back button there returns to the Main scene's lobby.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnDancing");
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/objPopup/grid/0/btnSlot");
            Run(() => UnityEngine.Object.FindObjectOfType<MainPvp>() != null && UISceneController.Instance.CurPage == UISceneController.Page.MAIN_PAGE_LOBBY);
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/MainPvp/LTBack");
            Run(() => Active("Canvas/Main/MainUIDefault") && Main.Instance.IsInit && UnityEngine.Object.FindObjectOfType<MainPvp>() == null && UISceneController.Instance.CurPage == UISceneController.Page.MAIN_DEFAULT
                && GameLib.NetUDPController.Instance.currentState == GameLib.NET_UDP_CONTROLLER_STATE.MAIN && !GameLib.NetUDPController.Instance.isStateChanged);

            // The level ranking's full list opens from its place, and a ranker's profile from the list.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnRank");
            TapWhen(() => Active("Canvas/Main/MainUIIdolStar/btn0"), "Canvas/Main/MainUIIdolStar/btn0");
            TapWhen(() => Active("Canvas/Main/MainUIRanking/place2/btnShowList") && !UISceneController.Instance.IsChanging, "Canvas/Main/MainUIRanking/place2/btnShowList");
            TapWhen(() => Active("Canvas/Main/MainUIRankingList/normalRect/normalGrid/0/btnDetail"), "Canvas/Main/MainUIRankingList/normalRect/normalGrid/0/btnDetail");
            Run(() => Text("PopupManager/PopPeerDetail/txtNiceCnt") == "0(0)");

            // The list's back returns to its ranking page (the list's OnPrevLeave), as the world list's must to end the visit.
            TapWhen(() => true, "PopupManager/PopPeerDetail/btnExit");
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
            Run(() => UISceneController.Instance.CurPage == UISceneController.Page.MAIN_PAGE_RANKING && Active("Canvas/Main/MainUIRanking/place2/btnShowList"));
            // An empty list (the dance ranking: no match played) tells so; a list with rows opened after it hides the telling.
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/Main/MainUIRanking/place1/btnShowList");
            TapWhen(() => Active("Canvas/Main/MainUIRankingList/objNoList/txtNoList") && !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
            TapWhen(() => Active("Canvas/Main/MainUIRanking/place2/btnShowList") && !UISceneController.Instance.IsChanging, "Canvas/Main/MainUIRanking/place2/btnShowList");
            Run(() => Active("Canvas/Main/MainUIRankingList/normalRect/normalGrid/0/btnDetail"));
            Assert.False(Active("Canvas/Main/MainUIRankingList/objNoList/txtNoList"));
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
            Run(() => UISceneController.Instance.CurPage == UISceneController.Page.MAIN_PAGE_RANKING && Active("Canvas/Main/MainUIRanking/place2/btnShowList"));
            // Back in the lobby, the idol star's fashionistas tab lists its five places with their votes.
            BackToLobby();
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnIdolStar");
            TapWhen(() => Active("Canvas/Main/MainUIIdolStar/btn1"), "Canvas/Main/MainUIIdolStar/btn1");
            // The audition tab opens alone, and its dress code answer lowers the loader (left up, the app restarted 20 s later).
            Run(() => Active("Canvas/Main/MainUIFashionRank/Audition") && !Active("Canvas/Main/MainUIFashionRank/Fashionista") && !UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
            TapWhen(() => Active("Canvas/Main/MainUIFashionRank/btnFashionista"), "Canvas/Main/MainUIFashionRank/btnFashionista");
            Run(() => Text("Canvas/Main/MainUIFashionRank/Fashionista/ranker4/Text") == "0");
            BackToLobby();
            // My rank's season rewards show in its pop-up, which stays open; the tournament ranking opened after the
            // personal one (three tabs) labels all five of its tabs.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnRank");
            TapWhen(() => Active("Canvas/Main/MainUIIdolStar/btn0"), "Canvas/Main/MainUIIdolStar/btn0");
            TapWhen(() => Active("Canvas/Main/MainUIRanking/btnMyRank") && !UISceneController.Instance.IsChanging, "Canvas/Main/MainUIRanking/btnMyRank");
            TapWhen(() => Active("PopupManager/PopMyRank/btnSeason"), "PopupManager/PopMyRank/btnSeason");
            Assert.True(Active("PopupManager/PopMyRank/btnClose"));
            TapWhen(() => true, "PopupManager/PopMyRank/btnClose");
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
            TapWhen(() => Active("Canvas/Main/MainUIIdolStar/btn1"), "Canvas/Main/MainUIIdolStar/btn1");
            Run(() => Text("Canvas/Main/MainUIRanking/tab4/Text") == GameLib.NetTable.GetUITxt("gm_fam"));
            BackToLobby();
            Assert.False(Main.Instance.topLeftLabel.gameObject.activeInHierarchy);   // the last page's title hides with the back button
            // A mission tab chosen on the last visit opens with one tap on the next (the page turns its group off on leaving).
            TapWhen(() => true, "Canvas/Main/MainUIDefault/LC/btnMissionEvent");
            TapWhen(() => Active("Canvas/Main/MainUIMissionEvent/tab2"), "Canvas/Main/MainUIMissionEvent/tab2");
            Run(() => Text("Canvas/Main/MainUIMissionEvent/itemSlot/txtTitle") == "Grow up");
            BackToLobby();
            TapWhen(() => true, "Canvas/Main/MainUIDefault/LC/btnMissionEvent");
            TapWhen(() => Active("Canvas/Main/MainUIMissionEvent/itemSlot/txtTitle") && Text("Canvas/Main/MainUIMissionEvent/itemSlot/txtTitle") != "Grow up", "Canvas/Main/MainUIMissionEvent/tab2");
            Run(() => Text("Canvas/Main/MainUIMissionEvent/itemSlot/txtTitle") == "Grow up");
            BackToLobby();
            // The story's ready page goes back to the story map, the lobby is the map's back.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnChallenge");
            const string stage1 = "Canvas/Main/MainUISenarioSelect/grid/_RectTransform/map(Clone)/stage1/btnSlot";
            TapWhen(() => Active("Canvas/Main/MainUIDefault/Center/objPopup/grid/0/btnSlot"), "Canvas/Main/MainUIDefault/Center/objPopup/grid/0/btnSlot");
            TapWhen(() => Active(stage1) && !UISceneController.Instance.IsChanging, stage1);
            TapWhen(() => Text("Canvas/Main/MainUISenarioReady/overlapSenarioR/txtStageNum") == "Normal 1-1" && !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
            Run(() => Active(stage1) && !Active("Canvas/Main/MainUISenarioReady"));
            BackToLobby();
            // The event story's ready page is left by its back button, after its COOLDOWN tab, for the event page (the
            // host's helper rows lacked the LayoutElement its leave resizes: the leave threw and the page stayed half left).
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnChallenge");
            // The score battle's slot names the level its page asks for (ElementMainCenter.OnOpenScoreBattle).
            Run(() => Text("Canvas/Main/MainUIDefault/Center/objPopup/grid/1/txtLimit") == string.Format(GameLib.NetTable.GetUITxt("common_level_lack"), 3));
            TapWhen(() => Active("Canvas/Main/MainUIDefault/Center/objPopup/grid/2/btnSlot"), "Canvas/Main/MainUIDefault/Center/objPopup/grid/2/btnSlot");
            // Its tab is lit on entry, and its time left counts whole days (1 day 15 hours shows 1, not 2).
            const string story = "Canvas/Main/MainUIEventStory/";
            Run(() => !string.IsNullOrEmpty(Text(story + "txtRemain")));
            var storyPage = UnityEngine.Object.FindObjectOfType<MainUIEventStory>();
            Assert.Equal(storyPage.colTabBtn[0], storyPage.outTabBtn[0].effectColor);
            ((GameLib.NetData.EventStoryRecord)typeof(MainUIEventStory).GetField("stageRecord", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(storyPage)).remain_sec = 140400;
            Run(Wait(360));
            Assert.StartsWith(string.Format(GameLib.NetTable.GetUITxt("eventstory_period"), 1, 14, "|").Split('|')[0], Text(story + "txtRemain"));
            TapWhen(() => Active("Canvas/Main/MainUIEventStory/npc0"), "Canvas/Main/MainUIEventStory/npc0");
            TapWhen(() => Active("Canvas/Main/MainUIEventStoryReady/EventStorySubPageFriend/friend0/objActivate/txtNickname"), "Canvas/Main/MainUIEventStoryReady/EventStorySubPageFriend/btnCOOLDOWN");
            TapWhen(() => true, "Canvas/Main/LTBack");
            Run(() => Active("Canvas/Main/MainUIEventStory/npc0") && !Active("Canvas/Main/MainUIEventStoryReady"));
            BackToLobby();

            // The lucky box's free den draw: its result page names the prize once the card's reveal
            // clip sends its event (FxGachaReceiver.SendShowText). The balances it brings back (30 rubies) show once it is left.
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").money["rb"] = 30;
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnShopping");
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/objPopup/grid/1/btnSlot");
            TapWhen(() => Active("Canvas/Main/MainUIItemShop/objItemShop/grid/2/btnBuy"), "Canvas/Main/MainUIItemShop/objItemShop/grid/2/btnBuy");
            Run(() => Active("Canvas/Main/MainUIGacha/card0/count"));
            // Its OK leaves the page once the reveal is over (the hidden cards' clips stopped as they were hidden).
            TapWhen(() => Text("Canvas/Main/MainUIGacha/txtConfirm") == GameLib.NetTable.GetUITxt("common_confirm"), "Canvas/Main/MainUIGacha/btnConfirm");
            Run(() => Text("Canvas/Main/canvasBaseShow/panelAsset/txtCash") == "30");

            // The bag's ticket tab after its gem tab: the cell the gem had is emptied, label and button.
            GameLib.NetManager.monetary.a1 = 3;
            TapWhen(() => Active("Canvas/Main/MainUIDefault/RB/btnBag"), "Canvas/Main/MainUIDefault/RB/btnBag");
            // The gem's sale shows its own reward and none of the combine's parts.
            TapWhen(() => Active("Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect"), "Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect");
            TapWhen(() => true, "PopupManager/PopItemDetail/objGemInfo/btnSell");
            Assert.Equal(new[] { "sellRewardBase" }, UnityEngine.Object.FindObjectOfType<PopGemManage>().GetComponentsInChildren<RewardBase>().Select(r => r.name));
            TapWhen(() => true, "PopupManager/PopGemManage/btnClose");
            TapWhen(() => Active("Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect"), "Canvas/Main/MainUIBag/btnTicket");
            Assert.False(Active("Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect"));
            // A ticket's detail shows a count row per costume step and none of the gem's or couple's buttons.
            GameLib.NetManager.monetary.tc = 3;
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_BAG, false);
            TapWhen(() => Active("Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect"), "Canvas/Main/MainUIBag/objGemGrid/gridGem/0/btnSelect");
            Assert.Equal("( 3 / 250 )", Text("PopupManager/PopItemDetail/objTicketInfo/txtTicketCount1"));
            PopItemDetail detail = UnityEngine.Object.FindObjectOfType<PopItemDetail>();
            Assert.False(detail.btnSell.gameObject.activeInHierarchy || detail.btnCoupleStore.gameObject.activeInHierarchy);
            TapWhen(() => true, "PopupManager/PopItemDetail/btnClose");
            // The item tab, which hides the gem grid: an item without a notice (the experience boost) opens no alert.
            GameLib.NetManager.invenCostume.ItemsList.Insert(0, new GameLib.NetData.CostumeItem { item_id = "item_exp_up", expire_dt = DateTime.Now.AddDays(1) });
            TapWhen(() => true, "Canvas/Main/MainUIBag/btnItem");
            TapWhen(() => Active("Canvas/Main/MainUIBag/objItemGrid/gridItem/0/btnSelect"), "Canvas/Main/MainUIBag/objItemGrid/gridItem/0/btnSelect");
            Assert.False(UISceneController.Instance.IsShowAlert());
            Assert.False(UnityEngine.Object.FindObjectOfType<MainUIBag>().gridGem.gameObject.activeInHierarchy);
            BackToLobby();
            // The cube store's rows each draw their own reward: a costume, then den.
            lock (server.Sync)
            {
                Account cuber = server.Accounts.Single(a => a.nick == "Mina");
                cuber.money["ct"] = GameLib.NetManager.monetary.ct = 7;
                cuber.money["cs"] = GameLib.NetManager.monetary.cs = 3;
            }
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RC/btnSecretCube");
            TapWhen(() => Active("Canvas/Main/MainUISecretCube/btnStore"), "Canvas/Main/MainUISecretCube/btnStore");
            Run(() => !string.IsNullOrEmpty(Text("PopupManager/PopExchangeStore/grid/1/txtPrice")));
            // Each cube currency shows its own balance.
            Assert.Equal(new[] { "7", "3" }, new[] { Text("PopupManager/PopExchangeStore/txtCT"), Text("PopupManager/PopExchangeStore/txtCS") });
            Assert.Equal("Braided hair", Text("PopupManager/PopExchangeStore/grid/0/rewardBase/txtRewardName"));
            Assert.Equal("den", Text("PopupManager/PopExchangeStore/grid/1/rewardBase/txtRewardName"));
            TapWhen(() => true, "PopupManager/PopExchangeStore/btnClose");
            BackToLobby();
            // The avatar shop's MY tab after a tab with rows: Mina owns nothing, so its first cell shows no text and no button.
            const string shop = "Canvas/Main/MainUICostumeStore/";
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnShopping");
            TapWhen(() => Active("Canvas/Main/MainUIDefault/Center/objPopup/grid/0/btnSlot"), "Canvas/Main/MainUIDefault/Center/objPopup/grid/0/btnSlot");
            TapWhen(() => Active(shop + "subx"), shop + "subx");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Lace blouse", shop + "btnMY");
            Run(() => !Active(shop + "objGrid/grids/0.Contents/objItem"));
            Assert.DoesNotContain(Commands.Find(shop + "objGrid/grids/0.Contents").GetComponentsInChildren<Text>(), t => t.text != "");
            Assert.Empty(Commands.Find(shop + "objGrid/grids/0.Contents").GetComponentsInChildren<Button>());
            // The other gender's emoticon sub-tab (its avatar an NPC) lists its row, and the shop answers after it.
            TapWhen(() => true, shop + "btnMALE");
            TapWhen(() => true, shop + "sube");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Smile", shop + "subx");
            Run(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Denim jacket");
            // Two pieces tried on, one a brand piece (its rubies sent apart), are bought for good in one batch (PopBatchPurchase, its
            // tried-on tab) at the totals it shows; a total the server no longer asks (its price raised meanwhile) is refused with the
            // client's text. The wish list's buy opens it too.
            const string batch = "PopupManager/PopBatchPurchase/";
            Account buyer = server.Accounts.Single(a => a.nick == "Mina");
            lock (server.Sync) { buyer.money["rb"] = GameLib.NetManager.monetary.rb = 100; buyer.sur_draw.Clear(); }   // no surprise sale (its pieces are not in a batch's totals)
            TapWhen(() => true, shop + "btnFEMALE");
            // An emoticon and a motion put in the cart are both listed on its tab.
            TapWhen(() => true, shop + "sube");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Smile", shop + "objGrid/grids/0.Contents/objItem/btnCart");
            TapWhen(() => AlertSays("cart"), "UISceneController/compAlert/btnConfirm");
            TapWhen(() => true, shop + "subm");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Idle: /idle", shop + "objGrid/grids/0.Contents/objItem/btnCart");
            TapWhen(() => AlertSays("cart"), "UISceneController/compAlert/btnConfirm");
            TapWhen(() => true, shop + "btnEquipItems");
            Run(() => Text(batch + "grid/1/objBuyGroup/txtTitle") == "Idle");
            Assert.Equal("Smile", Text(batch + "grid/0/objBuyGroup/txtTitle"));
            TapWhen(() => true, batch + "btnClose");
            TapWhen(() => !Active(batch + "btnClose"), shop + "subw");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Star braid", shop + "objGrid/grids/0.Contents");
            TapWhen(() => true, shop + "subx");
            TapWhen(() => Text(shop + "objGrid/grids/0.Contents/objItem/txtItemName") == "Lace blouse", shop + "objGrid/grids/0.Contents");
            var braid = server.TableRows("avatarCostumeList").Single(r => r["costume_id"].ToString() == "fw0301");
            foreach (int revalue in new[] { 105, 100 })
            {
                TapWhen(() => !Active(batch + "btnClose"), shop + "btnEquipItems");
                TapWhen(() => Active(batch + "tabEquipItems"), batch + "tabEquipItems");
                TapWhen(() => true, batch + "periodi");
                Assert.Equal(new[] { "Star braid", "Lace blouse", "1,800", "100" }, new[] { Text(batch + "grid/0/objBuyGroup/txtTitle"), Text(batch + "grid/1/objBuyGroup/txtTitle"), Text(batch + "txtDn"), Text(batch + "txtRb") });   // only the two tried on
                lock (server.Sync) { braid["revalue"] = revalue; buyer.money["dn"] = GameLib.NetManager.monetary.dn = 2000; }
                TapWhen(() => true, batch + "objNormalMode/btnBuy");
                TapWhen(() => AlertSays("wearing"), "UISceneController/compAlert/btnSelectOK");
                if (revalue == 105) TapWhen(() => Text("UISceneController/compAlert/textContents") == GameLib.NetTable.GetSystemTxt("ERROR_PRICE_DIFFERENT_0"), "UISceneController/compAlert/btnConfirm");
            }
            Run(() => !Active(batch + "btnClose"));
            lock (server.Sync) Assert.Equal(new object[] { 0, 200, true }, new object[] { buyer.money["rb"], buyer.money["dn"], buyer.costumes.ContainsKey("fw0301") && buyer.costumes.ContainsKey("fx0101") });
            GameLib.GameConfiguration.Instance.AddWishList(new GameLib.GameConfiguration.WishItem { nickName = "Taken", gender = "f", w = "fw0101", x = "fx0101", y = "", z = "", f = "", a = "", b = "" });
            TapWhen(() => true, shop + "btnMyCoordi");
            TapWhen(() => Active("PopupManager/PopMyCoordi/tabFemale"), "PopupManager/PopMyCoordi/tabFemale");
            TapWhen(() => Active("PopupManager/PopMyCoordi/objGridWishList/grid/0/toggleTouch"), "PopupManager/PopMyCoordi/objGridWishList/grid/0/toggleTouch");
            TapWhen(() => true, "PopupManager/PopMyCoordi/btnBuyWishList");
            Run(() => Text(batch + "grid/1/objBuyGroup/txtTitle") == "Lace blouse");
            TapWhen(() => true, batch + "btnClose");
            TapWhen(() => Active("PopupManager/PopMyCoordi/btnClose"), "PopupManager/PopMyCoordi/btnClose");
            TapWhen(() => !Active("PopupManager/PopMyCoordi/btnClose"), "Canvas/Main/LTBack");
            TapWhen(() => AlertSays("outfit"), "UISceneController/compAlert/btnSelectCancle");
            BackToLobby();
            // The outfits button and the part tabs are the costume bag's: back on the dress room's hub they are gone.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnCostume");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/btnCostume"), "Canvas/Main/MainUIBagCostume/btnCostume");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/objCostumeBag/btnCoordi"), "Canvas/Main/LTBack");
            Assert.False(UnityEngine.Object.FindObjectOfType<MainUIBagCostume>().btnCoordi.gameObject.activeInHierarchy);
            Assert.False(UnityEngine.Object.FindObjectOfType<MainUIBagCostume>().btnTabs[1].gameObject.activeInHierarchy);
            BackToLobby();
            // A changed outfit asks to be saved on leaving the dress room; its buttons read the texts of their keys.
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").money["dn"] = 300;
            bool bought = false;
            GameLib.NetManager.BuyCostume(new List<string> { "fx0101" }, GameLib.UIHelper.Period.w, 0, 300, 0, 0, false, -1, new List<int> { 0 },
                new List<GameLib.NetData.CostumeBasket>(), 0, 0, 0, false, e => bought = true);
            Run(() => bought);
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnCostume");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/btnCostume"), "Canvas/Main/MainUIBagCostume/btnCostume");
            TapWhen(() => true, "Canvas/Main/MainUIBagCostume/objCostumeBag/tabx");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/grid/0.Contents"), "Canvas/Main/MainUIBagCostume/grid/0.Contents");
            TapWhen(() => true, "Canvas/Main/LTBack");
            Run(() => AlertSays("outfit"));
            Assert.Equal(new[] { GameLib.NetTable.GetUITxt("message_btn_save"), GameLib.NetTable.GetUITxt("message_btn_not_save") },
                new[] { Text("UISceneController/compAlert/txtConfirm"), Text("UISceneController/compAlert/txtCancel") });
            TapWhen(() => true, "UISceneController/compAlert/btnSelectCancle");
            BackToLobby();
            // The reform room opens (hiding the take-apart mode's cancel) and takes that mode (showing it): its list of
            // rides to take apart is made.
            const string reform = "Canvas/Main/MainUIBagCostume/objReformRoom/";
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnCostume");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/btnReform"), "Canvas/Main/MainUIBagCostume/btnReform");
            TapWhen(() => Active(reform + "btnTakeApart") && !Active(reform + "btnTakeApartCancel"), reform + "btnTakeApart");
            Run(() => Active(reform + "btnTakeApartCancel"));
            // Left for the bag, that lists the w tab it selects (not the reform room's rides, none here).
            TapWhen(() => true, "Canvas/Main/LTBack");
            TapWhen(() => Active("Canvas/Main/MainUIBagCostume/btnCostume"), "Canvas/Main/MainUIBagCostume/btnCostume");
            Run(() => Active("Canvas/Main/MainUIBagCostume/objCostumeBag/btnCoordi"));
            Assert.Equal("Star braid", Text("Canvas/Main/MainUIBagCostume/grid/0.Contents/objItem/txtItemName"));
            BackToLobby();
            // A magic card: no second draw while the cards are shown (its result buttons wait for the last), and
            // the skip shows the result at once, throwing nothing.
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").money["rb"] = 30;
            var thrown = new List<string>();
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text + trace); };
            Application.logMessageReceivedThreaded += log;
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RC/btnMagicCard");
            TapWhen(() => Active("Canvas/Main/MainUIMagicCard/btnBuy_1"), "Canvas/Main/MainUIMagicCard/btnBuy_1");
            TapWhen(() => AlertSays("rubies"), "UISceneController/compAlert/btnSelectOK");
            Run(() => Active("Canvas/Main/MainUIMagicGacha/overlapMGacha/btnNext"));
            Assert.False(UnityEngine.Object.FindObjectOfType<MainUIMagicGacha>().overlapMGacha.btnOneMore.gameObject.activeInHierarchy);
            TapWhen(() => true, "Canvas/Main/MainUIMagicGacha/overlapMGacha/btnSkip");
            Application.logMessageReceivedThreaded -= log;
            Assert.Empty(thrown);
            TapWhen(() => Active("PopupManager/PopGetItem/btnConfirm"), "PopupManager/PopGetItem/btnConfirm");
            TapWhen(() => true, "Canvas/Main/MainUIMagicGacha/overlapMGacha/objResultUI/btnConfirm");

            // A refused decoration buy (5 rubies for a 300-ruby nickname) hides the request's loader
            // in its error branch; a loader left on restarts the app 20 s later.
            TapWhen(() => Active("Canvas/Main/MainUIDefault/Center/btnShopping"), "Canvas/Main/MainUIDefault/Center/btnShopping");
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/objPopup/grid/3/btnSlot");
            TapWhen(() => Active("Canvas/Main/MainUIDecoShop/togNick"), "Canvas/Main/MainUIDecoShop/togNick");
            TapWhen(() => Active("Canvas/Main/MainUIDecoShop/scrollNick/0/button"), "Canvas/Main/MainUIDecoShop/scrollNick/0/button");
            TapWhen(() => true, "Canvas/Main/MainUIDecoShop/btnBuy");
            TapWhen(() => true, "UISceneController/compAlert/btnSelectOK");
            Run(() => AlertSays("rubies"));
            Assert.False(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
            TapWhen(() => true, "UISceneController/compAlert/btnConfirm");
            BackToLobby();
            // Opened again in the same scene, the same row (still on) is priced again when tapped.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnShopping");
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/objPopup/grid/3/btnSlot");
            TapWhen(() => Text("Canvas/Main/MainUIDecoShop/textPrice") == "0", "Canvas/Main/MainUIDecoShop/scrollNick/0/button");
            Assert.Equal("300", Text("Canvas/Main/MainUIDecoShop/textPrice"));
            // A worn keynote skin with no shop row: the skin tab's keynote slot shows it as worn, at no price.
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").deco["k"] = "kn0009";
            bool reread = false;
            GameLib.NetManager.AccountRefresh(e => reread = true);
            Run(() => reread);
            TapWhen(() => true, "Canvas/Main/MainUIDecoShop/togDecoSkin");
            Run(() => Text("Canvas/Main/MainUIDecoShop/skinSlot4/txtPrice") == "0");
            lock (server.Sync) server.Accounts.Single(a => a.nick == "Mina").deco.Remove("k");
            BackToLobby();
            // The crown at level 25 (an operator's edit, read as a sign-in does): no crown yet is one whole step;
            // a refused step is told and a taken one shows the next level; either answer lowers the loader.
            Account mina = server.Accounts.Single(a => a.nick == "Mina");
            lock (server.Sync) mina.lvl = 25;
            bool read = false;
            GameLib.NetManager.AccountRefresh(e => read = true);
            Run(() => read);
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnCrown");
            TapWhen(() => Text("Canvas/Main/MainUICrown/txtCurExp") == "Lv.0  0% (+100% a step)", "Canvas/Main/MainUICrown/btnReinforce");
            Run(() => AlertSays("materials"));
            Assert.False(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
            TapWhen(() => true, "UISceneController/compAlert/btnConfirm");
            lock (server.Sync) { mina.money["a1"] = 5; mina.money["dn"] = 1000; }
            TapWhen(() => true, "Canvas/Main/MainUICrown/btnReinforce");
            Run(() => Text("Canvas/Main/MainUICrown/txtLvInfo") == "Lv.1 > Lv.2 bonuses" && !UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
            BackToLobby();
            // The family page opened by a member lowers its request's loader once it shows the family (left up, the app restarted 20 s later).
            lock (server.Sync) mina.money["dn"] = Server.FamCreateFee;
            bool founded = false;
            GameLib.NetManager.ReqCreateFAM("Stars", "n", new[] { 2 }, e => founded = true);
            Run(() => founded);
            Application.logMessageReceivedThreaded += log;     // its members' list draws each one's emoticon, the player's own too
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnFam");
            Run(() => Text("Canvas/Main/MainUIFam/FamSubPageInfo/panelInfo/infoTab/txtFamName") == "Stars");
            Assert.DoesNotContain("/storeTab/", Commands.Screen());   // each tab's element shows in its own panel alone
            Application.logMessageReceivedThreaded -= log;
            Assert.Empty(thrown);
            Assert.False(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.TCP));
            // The master changes the family's categories on the category pop-up's toggles; the category it had stays chosen.
            TapWhen(() => true, "Canvas/Main/MainUIFam/FamSubPageInfo/panelInfo/infoTab/btnModiCate");
            TapWhen(() => true, "PopupManager/PopFamCategorySet/togfam_info_set_category_5");
            TapWhen(() => true, "PopupManager/PopFamCategorySet/btnConfirm");
            TapWhen(() => AlertSays("saved"), "UISceneController/compAlert/btnConfirm");
            lock (server.Sync) Assert.Equal(new[] { 2, 4 }, server.Families.Single(f => f.name == "Stars").ctg);
            // Its donation ranking of fourteen donors, more than its view holds, opens at its end; a drag reaches the first place.
            lock (server.Sync)
            {
                mina.money["fc"] = 3;
                Account taken = server.Accounts.Single(a => a.seq == 900);
                taken.fam_seq = mina.fam_seq;
                taken.donated = 9;
                for (int i = 0; i < 12; i++)
                    ((List<Account>)server.Accounts).Add(new Account { type = 1, id = "ken" + i, seq = 901 + i, nick = "Ken" + i, sex = "m", fam_seq = mina.fam_seq, donated = 1 });
            }
            bool gave = false;
            GameLib.NetManager.ReqSetFamDonate(3, e => gave = true);
            Run(() => gave);
            TapWhen(() => true, "Canvas/Main/MainUIFam/FamSubPageInfo/btnEffect");
            TapWhen(() => Active("Canvas/Main/MainUIFam/FamSubPageInfo/panelEffect/effectTab/btnFamDonateRanking"), "Canvas/Main/MainUIFam/FamSubPageInfo/panelEffect/effectTab/btnFamDonateRanking");
            Run(() => Commands.Screen().Contains("/txtName: Ken11"));
            Assert.DoesNotContain("/txtName: Taken", Commands.Screen());
            Commands.Drag("PopupManager/PopFamDonateRank/grid", "500,1300 500,100");
            Run(() => Text("PopupManager/PopFamDonateRank/grid/0/txtName") == "Taken");
            TapWhen(() => true, "PopupManager/PopFamDonateRank/btnConfirm");
            // The store's Ticket tab lists the store level's tickets (a higher one locked); a member buys one for family coins.
            lock (server.Sync) mina.money["fc"] = 100;
            TapWhen(() => true, "Canvas/Main/MainUIFam/FamSubPageInfo/btnStore");
            TapWhen(() => Active("Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/btnTicket"), "Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/btnTicket");
            Run(() => Text("Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/grid/0/objSlot/txtTitle") == "Co-op ticket" && Active("Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/grid/1/objSlot/objLock/txtLock"));
            TapWhen(() => true, "Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/grid/0/objSlot/btnBuy");
            TapWhen(() => AlertSays("Co-op ticket"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => Active("PopupManager/PopGetItem/btnConfirm"), "PopupManager/PopGetItem/btnConfirm");
            lock (server.Sync) Assert.Equal(1, mina.money["tc"]);
            // The Costume tab's empty rows show none of the Ticket tab's items.
            TapWhen(() => true, "Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/btnCostume");
            Run(() => !Active("Canvas/Main/MainUIFam/FamSubPageInfo/panelStore/storeTab/grid/0/objSlot/txtTitle"));
            BackToLobby();
            // The garden's free fertiliser shows no price, and its shop lists no storage rows.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/Center/btnGarden");
            TapWhen(() => Active("Canvas/MainGarden/MainUIGarden/btnFERT"), "Canvas/MainGarden/MainUIGarden/btnFERT");
            Run(() => Active("PopupManager/PopGardenItem/tool0/btnSelect"));
            Assert.False(UnityEngine.Object.FindObjectOfType<PopGardenItem>().toolItems[0].txtRevalue.gameObject.activeInHierarchy);
            TapWhen(() => true, "PopupManager/PopGardenItem/btnClose");
            TapWhen(() => true, "Canvas/MainGarden/MainUIGarden/btnDeselectTool");
            TapWhen(() => true, "Canvas/MainGarden/MainUIGarden/btnLANDSCAPE");
            Run(() => Active("PopupManager/PopGardenShop/objShop/gridShop/0/btnBuy"));
            Assert.False(UnityEngine.Object.FindObjectOfType<PopGardenShop>().gridStorage.gameObject.activeInHierarchy);
            TapWhen(() => true, "PopupManager/PopGardenShop/btnClose");
            TapWhen(() => true, "Canvas/MainGarden/LTBack");
            Run(() => Active("Canvas/Main/MainUIDefault/RB/btnIdolStar"));
            // The currency exchange confirms on the payment store's own alert, and OK exchanges; another tab
            // shows its own rows alone.
            lock (server.Sync) mina.money["rb"] = 10;
            TapWhen(() => true, "Canvas/Main/canvasBaseShow/panelAsset/btnDen");
            TapWhen(() => Active("IAP_STORE/contentDEN/grid_dn/0/btnPurchase"), "IAP_STORE/contentDEN/grid_dn/0/btnPurchase");
            TapWhen(() => Active("IAP_STORE/netStore/alert/btnSelectOK"), "IAP_STORE/netStore/alert/btnSelectOK");
            TapWhen(() => Text("IAP_STORE/netStore/alert/textContents") == GameLib.NetTable.GetSystemTxt("COMPLETE_SHOP_CHARGE"), "IAP_STORE/netStore/alert/btnConfirm");
            TapWhen(() => true, "IAP_STORE/tabRUBY");
            Run(() => Active("IAP_STORE/contentRUBY/grid_rb/0/btnPurchase") && !Active("IAP_STORE/contentDEN"));
            // No tab shown leaves the tabs stuck: after each, the den tab replaces the ruby tab's page.
            foreach (Button tab in UnityEngine.Object.FindObjectOfType<UIStore>().tabBtns.Where(t => t.gameObject.activeInHierarchy && t.name != "tabRUBY" && t.name != "tabDEN").ToList())
            {
                Run(() => Active("IAP_STORE/contentRUBY/grid_rb/0/btnPurchase"));
                TapWhen(() => true, "IAP_STORE/" + tab.name);
                TapWhen(() => true, "IAP_STORE/tabDEN");
                TapWhen(() => Active("IAP_STORE/contentDEN/grid_dn/0/btnPurchase") && !Active("IAP_STORE/contentRUBY"), "IAP_STORE/tabRUBY");
            }
            // A server error on the monthly list still shows its page, and the tabs stay free.
            Func<Call, Obj> iapList = server.TcpCommands["get_iap_list"];
            server.TcpCommands["get_iap_list"] = c => c.Str("prod_type") == "m" ? throw new Fail(StoreErr.INAPP_NOT_FIND) : iapList(c);
            TapWhen(() => Active("IAP_STORE/contentRUBY/grid_rb/0/btnPurchase"), "IAP_STORE/tabMONTHLY");
            TapWhen(() => Active("IAP_STORE/contentMONTHLY"), "IAP_STORE/tabDEN");
            Run(() => Active("IAP_STORE/contentDEN/grid_dn/0/btnPurchase"));
            server.TcpCommands["get_iap_list"] = iapList;
            TapWhen(() => true, "IAP_STORE/btnClose");
            // A couple mission both partners cleared shows its clear without the open state's progress, rewards and claim.
            lock (server.Sync)
            {
                Account taken = server.Accounts.Single(a => a.seq == 900);
                mina.couple_seq = taken.seq; taken.couple_seq = mina.seq;
                mina.mission_done.Add("cm01/mission_txt_1/1"); taken.mission_done.Add("cm01/mission_txt_1/1");
            }
            TapWhen(() => Active("Canvas/Main/MainUIDefault/RC/btnCoupleMission"), "Canvas/Main/MainUIDefault/RC/btnCoupleMission");
            Run(() => Text("Canvas/Main/MainUICoupleMission/txtClearCount") == "Cleared 1/1");
            Assert.DoesNotContain("/btnGet", Commands.Screen());
            BackToLobby();
            // A nickname ticket from the mail box renames with no rubies in hand: its request takes none.
            lock (server.Sync) { server.Give(mina, "ticket", "ni", 1, "op"); mina.money["rb"] = GameLib.NetManager.monetary.rb = 0; }
            TapWhen(() => true, "Canvas/Main/MainUIDefault/RB/btnMailBox");
            TapWhen(() => Text("Canvas/Main/MainUIMailBox/gridMailBox/0/txtDesc") == "Nickname ticket x1", "Canvas/Main/MainUIMailBox/gridMailBox/0/btnGet");
            Run(() => Active("PopupManager/PopChangeName/inputName/inputText"));
            Commands.Type("PopupManager/PopChangeName/inputName/inputText", "Nina"); Run(Wait(5));
            TapWhen(() => true, "PopupManager/PopChangeName/btnConfirm");
            TapWhen(() => AlertSays("to Nina?"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => AlertSays("now Nina"), "UISceneController/compAlert/btnConfirm");
            lock (server.Sync) Assert.Equal("Nina", mina.nick);
            BackToLobby();
            // The options' logout returns to the intro (the guest's id is cleared), where a guest logs in again.
            TapWhen(() => true, "Canvas/Main/MainUIDefault/eleExpand/btnOption");
            TapWhen(() => Active("PopupManager/PopOption/btnLogout"), "PopupManager/PopOption/btnLogout");
            TapWhen(() => Active("UISceneController/compAlert/btnSelectOK"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => Active("IntroMain/IntroExternCheck/btnGuest"), "IntroMain/IntroExternCheck/btnGuest");
            TapWhen(() => AlertSays("guest"), "UISceneController/compAlert/btnSelectOK");
            TapWhen(() => Active("IntroMain/IntroLogin/touchArea"), "IntroMain/IntroLogin/touchArea");
            Run(() => Active("IntroMain/IntroMakeCharacter/btnFemale"));
        }
        finally
        {
            Session.ClearObjects();
            server.Stop();
            Directory.Delete(dir, true);
        }
    }

    static void BackToLobby()
    {
        for (int back = 0; !Active("Canvas/Main/MainUIDefault/RB/btnIdolStar"); back++)
        {
            Assert.True(back < 5, "the lobby is not reached");
            TapWhen(() => !UISceneController.Instance.IsChanging, "Canvas/Main/LTBack");
        }
    }

    static void EnterNickname(string nick)
    {
        Run(() => Active("IntroMain/IntroMakeCharacter/inputNick/inputText"));
        Commands.Type("IntroMain/IntroMakeCharacter/inputNick/inputText", nick);
        TapWhen(() => true, "IntroMain/IntroMakeCharacter/btnSetNick");
        TapWhen(() => AlertSays("nickname?"), "UISceneController/compAlert/btnSelectOK");
    }

    // Steps frames at the engine's 60 a second until ready, then taps; a short pause follows, as a
    // person's would.
    static void TapWhen(Func<bool> ready, string path)
    {
        Run(ready);
        Run(Wait(40));
        Commands.Tap(path);
        Run(Wait(40));
    }

    static Func<bool> Wait(int frames) { int left = frames; return () => --left <= 0; }

    static void Run(Func<bool> until)
    {
        var clock = Stopwatch.StartNew();
        for (long frame = 0; !until(); frame++)
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(120)) throw new TimeoutException("the start stalled at " + Diag() + "; screen:\n" + Commands.Screen());
            Session.Frame(clock, frame);
        }
    }

    static string Diag()
    {
        try { return string.Format("page={0} a2={1} a9={2} pay={3} sur={4} plus={5}", UISceneController.Instance.CurPage, GameLib.GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2), GameLib.GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A9), GameLib.DynamicEnvironment.ShowedPayEvent, GameLib.DynamicEnvironment.ShowedSurpriseStore, GameLib.DynamicEnvironment.ShowedPlusStore); }
        catch (Exception e) { return e.Message; }
    }

    static string ClosablePopup()
    {
        GameLib.UIBasePopup popup = PopupManager.Instance.GetCurrentPopup<GameLib.UIBasePopup>();
        if (Active("PACK_STORE/btnExit")) return "PACK_STORE/btnExit";   // the plus store opens after the surprise store
        return popup != null && Active(Commands.PathOf(popup.transform) + "/btnClose") ? Commands.PathOf(popup.transform) + "/btnClose" : null;
    }

    static bool Active(string path) { return Commands.Find(path) != null; }

    static string Text(string path)
    {
        GameObject go = Commands.Find(path);
        return go == null ? null : go.GetComponent<Text>().text;
    }

    static bool AlertSays(string words)
    {
        string text = Text("UISceneController/compAlert/textContents");
        return text != null && text.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    static string FindRepo()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Game.sln"))) d = Path.GetDirectoryName(d);
        return d;
    }
}
