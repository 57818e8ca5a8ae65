/*
 * Launches the game through World and checks what startup leaves behind: the copied database, the
 * imported resource version and stage data, and a recommended server. With a game version above
 * one, the launcher instead shows an upgrade dialog that has only a Confirm button and requests
 * quit.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchCopiesTheStartDatabaseImportsTheHotUpdateAndReachesWelcome()
    {
        using (World w = new World())
        {
            w.Launch();
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Swordman.sqlite")));
            Assert.Equal(1, ConfigDao.getIntValue("resource_version"));
            Assert.NotNull(StageDao.GetStage(1));
            Assert.Equal("127.0.0.1", ServerDao.getRecommendServer().ip);
        }
    }

    [Fact]
    public void AGameVersionAboveOneAsksForTheUpgradeInsteadOfUpdating()
    {
        using (World w = new World(true, "--game-version", "2"))
        {
            Application.LoadLevel("GameLanucher");
            w.RunUntil(() => World.Find("UI Root/UITips") != null);
            Assert.Equal("版本升级", World.Text("UI Root/UITips/Title"));
            Assert.Null(World.Find("UI Root/UITips/Cancel"));
            // resource_version stays 0 because the upgrade path stops before any update is
            // imported.
            Assert.Equal(0, ConfigDao.getIntValue("resource_version"));
            World.Tap("UI Root/UITips/Confirm");
            w.Tick();
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
