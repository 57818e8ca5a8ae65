/*
 * Checks the local store end to end: each test opens a World, runs SqliteInit.Init, then writes
 * and reads through the DAOs. The first test covers config values, server rows, reader lifetime
 * and a failing statement; the second covers content import and its rollback.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using Xunit;

/// <summary>The local store: DAOs through DBHelper on the device database, and the content import.</summary>
public class StoreTests
{
    [Fact]
    public void ConfigAndServerRowsRoundTripAndAFailingStatementThrows()
    {
        using (new World(false))
        {
            SqliteInit.Init();
            Assert.Equal("127.0.0.1", ConfigDao.getStringValue("default_ip"));
            ConfigDao.setValue("note", "it's 剑");
            ConfigDao.setIntValue("resource_version", 7);
            // A second write to the same key replaces the first, so 8 is read back, not 7.
            ConfigDao.setIntValue("resource_version", 8);
            Assert.Equal("it's 剑", ConfigDao.getStringValue("note"));
            Assert.Equal(8, ConfigDao.getIntValue("resource_version"));
            // A missing key yields an empty string rather than null.
            Assert.Equal(string.Empty, ConfigDao.getValue("absent"));

            ServerDao.initServer(new[] { "9,旧服,127.0.0.9,9,0" });
            // This call replaces the rows from the previous one, so server 9 is gone; the blank
            // line and "bad,row" are skipped, leaving ids 1, 2 and 3.
            ServerDao.initServer(new[] { "1,一服,127.0.0.1,4103,1", "", "bad,row", "2,二服,127.0.0.2,4104,0", "3,三服,127.0.0.3,4105,0" });
            Dictionary<int, Server> list = ServerDao.getServerList();
            Assert.Equal(new[] { 1, 2, 3 }, new SortedSet<int>(list.Keys));
            Assert.Equal("二服", list[2].name);
            Server best = ServerDao.getRecommendServer();
            Assert.Equal(3, best.id);
            Assert.Equal(4105, best.port);
            Assert.Equal("127.0.0.2", ServerDao.getServer(2).ip);

            // A reader stays readable after its unit of work is finished.
            DBHelper h = DBManager.getDBHelper();
            SqliteDataReader r = h.ExecuteQuery("select SERVER_NAME from server where SERVER_ID = 1");
            // The reader is still read after Finish, and the caller closes it.
            h.Finish();
            Assert.True(r.Read());
            Assert.Equal("一服", r.GetString(0));
            r.Close();

            // MailDao.updateSql relies on Excute throwing when the column is already there.
            Assert.ThrowsAny<SqliteException>(() => DBManager.getDBHelper().Excute("ALTER TABLE mail ADD COLUMN FROM_UID text"));
        }
    }

    [Fact]
    public void AContentFileIsImportedThroughItsDaoAndABadFileKeepsTheOldRows()
    {
        using (new World(false))
        {
            SqliteInit.Init();
            World.Import("roads", "[{\"main\":1,\"sub\":1,\"name\":\"初入江湖\",\"rule\":0,\"n\":0,\"item\":[[202,1000]]},"
                + "{\"main\":3,\"sub\":2,\"name\":\"闯荡\",\"rule\":2,\"n\":3,\"item\":[]}]");
            Roads road = RoadsDao.getRoads(1, 1);
            Assert.Equal("初入江湖", road.name);
            Assert.Equal(new[] { 202, 1000 }, road.item[0]);
            Assert.Equal(3, RoadsDao.getRoads(3, 2).n);

            // A record without "sub" fails half way: the table is rolled back to the old rows.
            World.Import("roads", "[{\"main\":5,\"sub\":1,\"name\":\"新\"},{\"main\":6,\"name\":\"坏\"}]");
            Assert.Equal("初入江湖", RoadsDao.getRoads(1, 1).name);
            Assert.Null(RoadsDao.getRoads(5, 1));
            // Truncated JSON must also leave the earlier rows in place.
            World.Import("roads", "[{\"main\":5,");
            Assert.Equal("闯荡", RoadsDao.getRoads(3, 2).name);
        }
    }
}
