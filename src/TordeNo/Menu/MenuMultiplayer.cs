/*
 * Runs the Wi-Fi lobby. Initialize joins the room and clears g.playerList. Each Update drives
 * onlineUpdate from Initializing to WaitingInMenu to PreparingGame, handles back and the START
 * button, and reads one room message. Keepalives every 250 ms announce this player. Incoming KA
 * and START messages with a matching gid and version fill the player list, and a START moves a
 * waiting peer into PreparingGame with the sender's seed and master. Each peer keeps the seed of
 * the smallest master id it sees, and when the 1000 ms countdown ends the level loads.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo;
using TordeNo.Gui;

namespace TordeNo.Menu{

class MenuMultiplayer:GenericMenu{
    /// <summary>
    /// Time of the last send, shared by the keepalive and START intervals.
    /// </summary>
    int lastKeepAlive;
    /// <summary>
    /// Countdown in ms, set to 1000 whenever PreparingGame is entered.
    /// </summary>
    int timeToStart;
    bool crossPlatformBonus;
    bool androidWiFiBonus;
    string masterPlayer;
    /// <summary>
    /// Set once any peer reports a higher version, and shown instead of the bonus banners.
    /// </summary>
    bool requiresUpdate;
    System.Collections.Generic.List<string> messages=new System.Collections.Generic.List<string>();


    public override void Initialize()
    {
        g.onlineStatus=OnlineStatus.Initializing;
        g.room= new MultiplayerRoom_Generic(g.roomPort, g.cfg.onlineID, null);
        g.room.joinRoom();
        g.playerList=new System.Collections.Generic.List<OnlinePlayer>();
    }

    /// <summary>
    /// Spaces are stripped, and a null or all-space name becomes "Unnamed". For example, "Ann Lee"
    /// is sent as "AnnLee".
    /// </summary>
    string getPlayerName(){
        string name=g.cfg.playerName;
        if(name==null){
            name="";
        }
        name=name.Replace(" ","");
        if(name.Length==0){
            name="Unnamed";
        }
        return name;
    }

    void sendKeepalive()
    {
        // Keepalive fields: "gid" and "v" must match the checks in processKeepalive, or peers
        // drop the message.
        KMLWriter kml=new KMLWriter(new System.IO.MemoryStream());
        // The "a" value selects the handler in processMessages.
        kml.writeProperty("a","KA");
        kml.writeProperty("gid",g.gameID);
        kml.writeProperty("v",OnlineGame.OnlineVersion);
        kml.writeProperty("uid",g.anonymousUserId);
        kml.writeProperty("st",1);
        kml.writeProperty("nm",getPlayerName());
        kml.writeProperty("pl",PlatformInfo.getStoreSmallName());
        g.room.sendUnreliableMessage(kml);
    }

    /// <summary>
    /// Uses the same header as the keepalive, without "pl" and with the seed and master that peers
    /// adopt in processStart.
    /// </summary>
    void sendStartGame()
    {
        KMLWriter kml=new KMLWriter(new System.IO.MemoryStream());
        kml.writeProperty("a","START");
        kml.writeProperty("gid",g.gameID);
        kml.writeProperty("v",OnlineGame.OnlineVersion);
        kml.writeProperty("uid",g.anonymousUserId);
        kml.writeProperty("st",1);
        kml.writeProperty("nm",getPlayerName());
        kml.writeProperty("seed",g.partida.onlineSeed);
        kml.writeProperty("master",masterPlayer);
        g.room.sendUnreliableMessage(kml);
    }

    void startOnlineGame()
    {

    }

    void onlineUpdate()
    {
        // The first call only switches state and zeroes lastKeepAlive, so the first keepalive goes
        // out on a later frame once totalMilis exceeds 250.
        if(g.onlineStatus==OnlineStatus.Initializing)
        {
            g.onlineStatus=OnlineStatus.WaitingInMenu;
            lastKeepAlive=0;
            return ;
        }

        if(g.onlineStatus==OnlineStatus.WaitingInMenu)
        {
            // Sends about every 250 ms. With lastKeepAlive at 1000, the next send happens once
            // totalMilis reaches 1251.
            if(lastKeepAlive+250<g.tordeNoTime.totalMilis)
            {
                lastKeepAlive=g.tordeNoTime.totalMilis;
                sendKeepalive();
            }
            return ;
        }

        if(g.onlineStatus==OnlineStatus.PreparingGame)
        {
            // START is re-sent every 100 ms for the whole countdown, so peers still waiting can
            // pick it up and join.
            if(lastKeepAlive+100<g.tordeNoTime.totalMilis)
            {
                lastKeepAlive=g.tordeNoTime.totalMilis;
                sendStartGame();
            }

            // Frame time is subtracted each call. At 16 ms frames, 1000 ms runs out after about 63
            // frames.
            timeToStart-=(int)(g.tordeNoTime.secondsThisFrame*1000.0f);
            if(timeToStart<=0)
            {
                g.stats.onlineGamesPlayed++;
                g.game.loadLevel(false,true);
                g.mainFSM.initPlay();
                TrackerManager.update(true);
                TrackerManager.trackEvent("online_game","online_game",g.playerList.Count().ToString());
            }
            return ;
        }
    }

    public override void Update(TordeNoTime gameTime)
    {
        onlineUpdate();
        if(g.backPressed)
        {
            g.backPressed=false;
            g.menuManager.back();
            Sound.playSfx(Sound.back);
        }
        string id;
        if(MenuGenerator.RtUpdate(out id))
        {
	        // Pressing START makes this device the master with a new seed from cpp.rand.
	        if(id=="start")
	        {
                Sound.playSfx(Sound.accept);
                g.onlineStatus=OnlineStatus.PreparingGame;
                timeToStart=1000;
                g.partida.onlineSeed=cpp.rand();
                masterPlayer=g.anonymousUserId;
	        }
        }
        // Runs after the START button, so a START read in the same frame is compared against the
        // master just set.
        processMessages();
        base.Update(gameTime);
    }

    void processMessages()
    {
        // Reads at most one message per Update; a null message or tree returns early.
        byte[] message=g.room.readMessageFromRoom();
        KMLTree kml=KMLTree.createKMLTree(message);
        if(message==null || kml==null)
        {
            // no message
            return ;
        }
        // Actions other than KA and START are ignored.
        string a=kml.getString("a","");
        if(a=="KA")
        {
            processKeepalive(kml);
            return ;
        }
        if(a=="START")
        {
            processStart(kml);
        }
    }

    void processKeepalive(KMLTree tree)
    {
        // A missing gid reads as 0 and is dropped unless g.gameID is 0.
        if(tree.getInt("gid",0)!=g.gameID)
        {
            // not our msg
            return ;
        }

        // Any other version is dropped; only a higher one flags that an update is needed.
        int v=tree.getInt("v",0);
        if(v!=OnlineGame.OnlineVersion)
        {
            if(v>OnlineGame.OnlineVersion)
            {
                // newer version
                requiresUpdate=true;
            }
            return;
        }

        string uid=tree.getString("uid",null);
        OnlinePlayer op=OnlinePlayer.getPlayerByID(uid);
        // A sender heard for the first time is added with "unnamed" and an empty platform as
        // defaults, and the friend bonus is tried.
        if(op==null)
        {
            op=new OnlinePlayer();
            op.name=tree.getString("nm","unnamed");
            op.platform=tree.getString("pl","");
            op.id=uid;
            g.playerList.Add(op);
            // setBonus
            setAndroidFriendBonus();
        }
        // Refreshed on every message; Draw only lists players heard within the last 3000 ms.
        op.lastComms=g.tordeNoTime.totalMilis;
    }

    void setCrossPlatformBonus()
    {
        if(!g.cfg.crossPlatformBonus)
        {
            crossPlatformBonus=true;
            g.cfg.crossPlatformBonus=true;
            TrackerManager.trackEvent("crossBonus","","");
        }
    }

    /// <summary>
    /// Only acts the first time, ever, that g.cfg.androidWiFiBonus is unset. The local flag lets
    /// Draw show the banner in the session that earned it.
    /// </summary>
    void setAndroidFriendBonus()
    {
        if(!g.cfg.androidWiFiBonus)
        {
            androidWiFiBonus=true;
            g.cfg.androidWiFiBonus=true;
        }
    }

    void processStart(KMLTree tree)
    {
        if(tree.getInt("gid",0)!=g.gameID)
        {
            // not our msg
            return ;
        }

        if(tree.getInt("v",0)!=OnlineGame.OnlineVersion)
        {
            return;
        }

        string uid=tree.getString("uid",null);
        OnlinePlayer op=OnlinePlayer.getPlayerByID(uid);
        // Unlike processKeepalive, a sender first seen through START is added without a platform
        // and without the bonus.
        if(op==null)
        {
            op=new OnlinePlayer();
            op.name=tree.getString("nm","unnamed");
            op.id=uid;
            g.playerList.Add(op);
        }
        op.lastComms=g.tordeNoTime.totalMilis;
        // A waiting peer adopts the sender's seed and master, with "z" as the default master.
        if(g.onlineStatus==OnlineStatus.WaitingInMenu)
        {
            g.onlineStatus=OnlineStatus.PreparingGame;
            timeToStart=1000;
            g.partida.onlineSeed=tree.getInt("seed",0);
            masterPlayer=tree.getString("master","z");
        }
        // Right after the switch above, m equals masterPlayer, so CompareTo gives 0 and nothing
        // changes. Later, a START whose master sorts earlier, such as "a" against "b", replaces
        // both the seed and the master.
        if(g.onlineStatus==OnlineStatus.PreparingGame)
        {
            string m=tree.getString("master",null);
            if(m!=null)
            {
                if(m.CompareTo(masterPlayer)<0)
                {
                    g.partida.onlineSeed=tree.getInt("seed",0);
                    masterPlayer=tree.getString("master","z");
                }
            }
            
        }
    }

    void renderOptions(TordeNoTime gameTime)
    {
        // Each entry in messages is printed 30 px apart, starting at y 400.
        for(int i=0;i<messages.Count();i++)
        {
	        g.defaultFont.setScale(0.5f);
            g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,400+i*30,messages[i],PrintFlags.CenteredScale);
        }
    }

    public override void Draw(TordeNoTime gt)
    {
        MenuMain.drawBackground(true);
        MenuGenerator.RtDraw();
        renderOptions(gt);
        g.defaultFont.setScale(0.7f);
        if(requiresUpdate)
        {
            // Blinks: the text is visible for 700 ms of every 1000.
            if(g.tordeNoTime.totalMilis%1000<700)
            {
                g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,260,"Game update required",PrintFlags.CenteredScale);   
            }
        }else if(g.tordeNoTime.totalMilis%1000<700)
        {
            // The cross-platform banner takes precedence over the friend banner, and "searching"
            // shows only when neither is set.
            if(crossPlatformBonus)
            {
                g.defaultFont.withColor(Color.Yellow).print(g.guiSpriteBatch,g.guiWidth/2,250,"CROSS PLATFORM BONUS:\n100K!",PrintFlags.CenteredScale);   
            }else if(androidWiFiBonus)
            {
                g.defaultFont.withColor(Color.Yellow).print(g.guiSpriteBatch,g.guiWidth/2,250,"FRIEND BONUS:\n50K!",PrintFlags.CenteredScale);   
            }else{
                g.defaultFont.setScale(0.6f);
                g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,260,"SEARCHING WIFI PLAYERS",PrintFlags.CenteredScale);
            }
        }
        g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,320,"PLAYERS FOUND:",PrintFlags.Centered);
        int ii=0;
        for(int i=0;i<g.playerList.Count();i++)
        {
            // Only players heard from in the last 3000 ms are listed, and ii counts them.
            if(g.playerList[i].lastComms+3000>=g.tordeNoTime.totalMilis)
            {
                string txt=g.playerList[i].name;
                g.defaultFont.setScale(0.7f);
                g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,380+ii*50,txt,PrintFlags.Centered);
                ii++;
            }
        }
        // START is offered only when not already preparing and more than one player is listed.
        if(g.onlineStatus!=OnlineStatus.PreparingGame){
            if(ii>1)
            {
                OptionButton.drawButton("start","START",g.guiWidth/2,g.guiHeight-60);
            }
        }else{
            g.defaultFont.print(g.guiSpriteBatch,g.guiWidth/2,720,"PREPARING GAME",PrintFlags.Centered);
        }
    }
}}
