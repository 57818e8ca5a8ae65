/*
 * Imports one downloaded content file per call. FileHandler parses the whole JSON array first and
 * then opens a transaction. Import, chosen by the file name without its extension, empties the
 * matching table and inserts every record. A good file ends in a commit, while any exception is
 * logged and rolls the transaction back. The helper's Finish runs on both paths because the catch
 * does not rethrow.
 */
using System;
using System.IO;
using ImmortalSoul;
using LitJson;

/// <summary>
/// Imports the hot-update content files (data/*.json, each a JSON array of records) into the
/// local tables through the DAOs, which RC4 the records on the way in.
/// </summary>
public class UpdateHandler
{
    /// <summary>
    /// RC4 key of the Stage, Skills and Treasure tables.
    /// </summary>
    public const string GCK = "YOUR_GAME_CONTENT_KEY";

    /// <summary>
    /// Keys of a products.json record, named as the product table's columns.
    /// </summary>
    private static readonly string[] ProductColumns = { "PRODUCT_ID", "PRODUCT_NAME", "PRODUCT_TITLE", "PRODUCT_COMMENT", "PRODUCT_COIN", "PRODUCT_CASH", "PRODUCT_PRICE", "PRODUCT_ICON", "CHANNEL", "USEABLE", "PRODUCT_SORT" };

    /// <summary>
    /// Called once per downloaded file, on the main thread. A failed download or a bad file is
    /// logged and skipped; the tables of a bad file keep their old rows.
    /// </summary>
    public static void FileHandler(LocalVersion.ResInfo res, Exception err)
    {
        if (err != null)
        {
            LoggerHelper.Log("Update file " + res.name + " failed: " + err.Message);
            return;
        }
        DBHelper dbHelper = DBManager.getDBHelper();
        bool begun = false;
        try
        {
            // Reading and parsing happen before BEGIN, so a missing or malformed file throws while
            // begun is still false, and no ROLLBACK is sent.
            JsonData records = JsonMapper.ToObject(File.ReadAllText(res.LocalPath));
            dbHelper.Excute("BEGIN");
            begun = true;
            // The switch matches the bare name case-sensitively, e.g. "stages.json" gives
            // "stages".
            Import(Path.GetFileNameWithoutExtension(res.name), records);
            dbHelper.Excute("COMMIT");
            LoggerHelper.Log("Update file " + res.name + " imported, records: " + records.Count);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
            if (begun)
            {
                // A failing rollback is only logged, so control still reaches Finish.
                try
                {
                    dbHelper.Excute("ROLLBACK");
                }
                catch (Exception rollbackError)
                {
                    LoggerHelper.LogException(rollbackError);
                }
            }
        }
        dbHelper.Finish();
    }

    private static void Import(string name, JsonData records)
    {
        // Each case clears its table before inserting, so the file's records replace the table's
        // whole content.
        switch (name)
        {
            case "stages":
                StageDao.CleanTable();
                foreach (JsonData r in records)
                {
                    // The id key differs per file: cid for stages, gear_id for gears, id
                    // elsewhere. In LitJson a missing key or a non-integer value throws here,
                    // which sends the whole file to the rollback. The stored payload is the record
                    // re-serialized by ToJson.
                    StageDao.AddEncodedRecord((int)r["cid"], r.ToJson());
                }
                break;
            case "skills":
                SkillDao.CleanTable();
                foreach (JsonData r in records)
                {
                    SkillDao.AddEncodedRecord((int)r["id"], r.ToJson());
                }
                break;
            case "gears":
                GearDao.CleanTable();
                foreach (JsonData r in records)
                {
                    GearDao.AddEncodedRecord((int)r["gear_id"], r.ToJson());
                }
                break;
            case "suits":
                GearSuitDao.CleanTable();
                foreach (JsonData r in records)
                {
                    GearSuitDao.AddEncodedRecord((int)r["id"], r.ToJson());
                }
                break;
            case "meridians":
                MeridiansDao.CleanTable();
                foreach (JsonData r in records)
                {
                    MeridiansDao.AddEncodedRecord((int)r["id"], r.ToJson());
                }
                break;
            case "roads":
                RoadsDao.CleanTable();
                foreach (JsonData r in records)
                {
                    // Roads and treasures hand the DAO the record object itself instead of an id
                    // and JSON text.
                    RoadsDao.AddEncodedRecord(r);
                }
                break;
            case "treasures":
                TreasureDao.CreateTable();
                TreasureDao.CleanTable();
                foreach (JsonData r in records)
                {
                    TreasureDao.AddEncodedRecord(r);
                }
                break;
            case "goods":
                GoodsDao.CleanTable();
                foreach (JsonData r in records)
                {
                    // Each record is turned back into text and mapped onto a Goods object by
                    // LitJson's field matching.
                    GoodsDao.AddEncodedRecord(JsonMapper.ToObject<Goods>(r.ToJson()));
                }
                break;
            case "products":
                DBHelper dbHelper = DBManager.getDBHelper();
                dbHelper.clearTable("product");
                foreach (JsonData r in records)
                {
                    string[] values = new string[ProductColumns.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values are filled in ProductColumns order, so values[i] goes to column
                        // ProductColumns[i]. LitJson's ToString gives a number's text, e.g. 600
                        // becomes "600", and a missing key throws.
                        values[i] = r[ProductColumns[i]].ToString();
                    }
                    dbHelper.InsertIntoPrepare("product", ProductColumns, values);
                }
                dbHelper.Finish();
                break;
            default:
                // An unknown name still returns normally, so FileHandler commits an empty
                // transaction and logs the file as imported with its record count.
                LoggerHelper.Log("Update file " + name + " has no importer, skipped.");
                break;
        }
    }
}
