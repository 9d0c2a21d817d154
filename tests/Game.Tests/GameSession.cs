// One game for a test: the server stand-in on a free loopback port, the host's own scenes and commands, and a
// data folder of its own (pass one in to start again on what an earlier session saved).
using System;
using System.IO;
using Host;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameSession : IDisposable
    {
        public readonly GameServer Server;
        public readonly GameHost Host = new GameHost();
        public readonly string DataDir;
        readonly bool ownsServer;

        public GameSession(bool dmm = false, string dataDir = null, GameServer server = null)
        {
            Server = server ?? new GameServer { Log = TextWriter.Null };
            ownsServer = server == null;
            if (ownsServer) Server.Start(0);
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Engine.Reset();
            // As a new start of the program: the game's plain singletons begin again.
            Singleton<BL.UserData>.Replace(null);
            Singleton<BL.MasterData>.Replace(null);
            Singleton<BL.OtherData>.Replace(null);
            Singleton<BL.LinkUserData>.Replace(null);
            Singleton<BL.DebugData>.Replace(null);
            Singleton<BL.MD.Localize>.Replace(null);
            Singleton<GarviNo.PurchaseData>.Replace(null);
            Engine.DataPath = DataDir;
            GameHost.ServerUrl = Server.BaseUrl;
            GameHost.Dmm = dmm;
            Host.Boot();
        }

        /// <summary>Carries out typed commands, one a line, and returns what they printed.</summary>
        public string Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (var line in lines) Host.Execute(line, output);
            return output.ToString();
        }

        public string Show() { return Host.Show(); }

        /// <summary>From the title (terms of service on a first store start, the data-link question answered No) through the login bonus to Home.</summary>
        public GameSession ToHome()
        {
            if (Show().Contains("<ModalTermOfServiceDialog>")) Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton");
            Do("click fillButton");
            if (Show().Contains("noButton")) Do("click noButton");
            for (int i = 0; i < 8 && !Show().Contains("<Home>"); i++) Do("wait 5", "click buttonclose", "click button");
            return this;
        }

        public void Dispose()
        {
            Engine.Reset();
            if (ownsServer) Server.Stop();
        }
    }
}
