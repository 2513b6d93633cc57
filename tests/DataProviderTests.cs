/*
 * Integration tests for the main server's data layer. MainDatabase builds one database file per
 * test process from the shipped SQL script, points the shared CoreConfig connection string at it
 * and initialises DbProvider. Each test's constructor calls it, and only the first call does the
 * work. Tests push entities into singleton buffers that write to the database later, so assertions
 * poll tables through Rows and WaitFor until the expected row counts appear. All tests in a run
 * share this one database, so rows one test writes stay visible to the others.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Oracle.DataAccess.Client;
using TorsaLin.DataProvider;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using Xunit;

namespace TorsaLin.Tests
{
    /// <summary>
    /// The main server's database for the tests: a database file made from the shipped
    /// IniFiles/torsalin.sql (as `sqlite3 IniFiles/torsalin.db &lt; IniFiles/torsalin.sql` does),
    /// once per test run, with DbProvider initialised on it as Init.Dowork does. Other test runs may
    /// share this output folder at the same time, so each run names its own file in the `db`
    /// connection string and deletes the files of runs that have ended.
    /// </summary>
    internal static class MainDatabase
    {
        /// <summary>
        /// Guards made, so concurrent first callers (xUnit may run test classes in parallel) build
        /// the database only once.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Set only after the script and Init have both succeeded; if either throws, the next
        /// Create starts over.
        /// </summary>
        private static bool made;

        public static void Create()
        {
            lock (Lock)
            {
                if (made)
                    return;
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IniFiles");
                // Removes only files named torsalin-<pid>.db…, so the shipped script is never
                // matched. Splitting on '-' and '.' puts the pid at index 1:
                // "torsalin-4312.db-journal" gives "torsalin", "4312", "db", "journal". Files of a
                // live process, this one included, are kept.
                foreach (var old in Directory.GetFiles(dir, "torsalin-*.db*").Where(f => !Running(Path.GetFileName(f).Split('-', '.')[1])))
                    File.Delete(old);
                // Must be set before both the connection below and DbProvider.Init, which read it
                // back through CoreConfig.Create(). Every later Rows call and DbProvider query
                // also goes to this per-process file.
                CoreConfig.Create().OptionConfig.ConnectionString = "Data Source=IniFiles/torsalin-" + Process.GetCurrentProcess().Id + ".db";
                using (var connection = new OracleConnection(CoreConfig.Create().OptionConfig.ConnectionString))
                {
                    connection.Open();
                    var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IniFiles", "torsalin.sql"));
                    // The whole script runs as one command, so it has to build every table and
                    // seed row the tests read, such as terminal 10001 and its bound car.
                    new OracleCommand(script, connection).ExecuteNonQuery();
                }
                // Init runs only once the schema and seed rows exist.
                DbProvider.Create().Init();
                made = true;
            }
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process has that id. A reused pid
        /// therefore keeps an ended run's file alive until that id is free again.
        /// </summary>
        private static bool Running(string pid)
        {
            try
            {
                Process.GetProcessById(int.Parse(pid));
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the terminal code into a decimal parameter named TERMINALCODE, which matches the
        /// :TERMINALCODE placeholder in the callers' SQL; for example, 10001 binds as 10001m. With
        /// no code, no parameter is added, for queries that have no placeholder.
        /// </summary>
        public static DataRow[] Rows(string sql, uint? terminalCode = null)
        {
            return Rows(sql, terminalCode == null ? null : new OracleParameter("TERMINALCODE", (decimal)terminalCode));
        }

        /// <summary>
        /// Each call opens its own connection, so a poll from WaitFor sees rows the buffers have
        /// committed since the previous call. It returns every row of the one filled table, or an
        /// empty array when nothing matches.
        /// </summary>
        public static DataRow[] Rows(string sql, OracleParameter parameter)
        {
            var ds = new DataSet();
            using (var connection = new OracleConnection(CoreConfig.Create().OptionConfig.ConnectionString))
            {
                connection.Open();
                // Named binding matches the parameter to :TERMINALCODE by name rather than by
                // position.
                var cmd = new OracleCommand(sql, connection) { BindByName = true };
                if (parameter != null)
                    cmd.Parameters.Add(parameter);
                new OracleDataAdapter(cmd).Fill(ds, "ds");
            }
            return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        /// <summary>
        /// Runs one statement on a connection the caller opened and still owns, binding each
        /// parameter by name.
        /// </summary>
        public static void Execute(OracleConnection connection, string sql, params OracleParameter[] parameters)
        {
            var cmd = new OracleCommand(sql, connection) { BindByName = true };
            foreach (var p in parameters)
                cmd.Parameters.Add(p);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Fails the test with the message when Poll.Until returns false, i.e. done never held
        /// within the limit (90 by default; BuffersWriteTheirRows passes 60).
        /// </summary>
        public static void WaitFor(Func<bool> done, int seconds = 90)
        {
            Assert.True(Poll.Until(done, seconds, 100), "timed out waiting for the database rows");
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor runs before every test.
    /// MainDatabase.Create returns at once after the first call.
    /// </summary>
    public class DataProviderTests
    {
        /// <summary>
        /// Registered and bound in torsalin.sql
        /// </summary>
        private const uint Terminal = 10001;

        public DataProviderTests()
        {
            MainDatabase.Create();
        }

        [Fact]
        public void DataBufferPushEndsAsHistoryStatusCoordinateAndRealRows()
        {
            // The shipped Refresh line writes real rows every 5 s and history every 60 s; 1 s keeps the test short.
            CoreConfig.Create().OptionConfig.RealBufferRefresh = 1;
            CoreConfig.Create().OptionConfig.HistoryBufferRefresh = 1;
            var time = new DateTime(2026, 12, 18, 8, 30, 15);
            // Push returns before anything is written, which is why the checks below wait for the
            // rows.
            DataBuffer.Create().Push(Frame(time, 31.25m));

            // One frame is expected to yield exactly one row in each of the four tables for this
            // terminal.
            MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM HISTORYDATA WHERE TERMINALCODE = :TERMINALCODE", Terminal).Length == 1
                && MainDatabase.Rows("SELECT * FROM REALDATA WHERE TERMINALCODE = :TERMINALCODE", Terminal).Length == 1
                && MainDatabase.Rows("SELECT * FROM REALSTATUS WHERE TERMINALCODE = :TERMINALCODE", Terminal).Length == 1
                && MainDatabase.Rows("SELECT * FROM REALCOORDINATE WHERE TERMINALCODE = :TERMINALCODE", Terminal).Length == 1);

            var history = MainDatabase.Rows("SELECT * FROM HISTORYDATA WHERE TERMINALCODE = :TERMINALCODE", Terminal)[0];
            Assert.Equal(31.25m, Convert.ToDecimal(history["LATITUDE"]));
            // SPEED comes from the frame's GPSCarSpeed. DBSEQ is the terminal's DbSeq from the
            // seed data, the same 1 that
            // BaseTerminalCacheAnswersRegisteredTerminalsFromTheDatabase reads through the cache.
            Assert.Equal(60m, Convert.ToDecimal(history["SPEED"]));
            Assert.Equal(1m, Convert.ToDecimal(history["DBSEQ"]));
            Assert.Equal("2b1e", history["MD5CODE"]);
            // The frame's two Data values fill DATA1 and DATA2 in order; DATA3 has no value, so it
            // stays null.
            Assert.Equal(new[] { 1.5m, 2m }, new[] { Convert.ToDecimal(history["DATA1"]), Convert.ToDecimal(history["DATA2"]) });
            Assert.Equal(DBNull.Value, history["DATA3"]);
            var status = MainDatabase.Rows("SELECT * FROM REALSTATUS WHERE TERMINALCODE = :TERMINALCODE", Terminal)[0];
            Assert.Equal(12.5m, Convert.ToDecimal(status["VOLTAGE1"]));
            Assert.Equal(time, Convert.ToDateTime(status["TRAVELTIME"]));
            var real = MainDatabase.Rows("SELECT * FROM REALDATA WHERE TERMINALCODE = :TERMINALCODE", Terminal)[0];
            Assert.Equal(1.5m, Convert.ToDecimal(real["DATA1"]));
            var coordinate = MainDatabase.Rows("SELECT * FROM REALCOORDINATE WHERE TERMINALCODE = :TERMINALCODE", Terminal)[0];
            Assert.Equal(121.5m, Convert.ToDecimal(coordinate["LONGITUDE"]));

            // A later frame adds a history row and replaces the terminal's one real row of each kind.
            DataBuffer.Create().Push(Frame(time.AddSeconds(10), 31.5m));
            // The second frame is 10 s later. HISTORYDATA must grow to two rows, while
            // REALCOORDINATE must still hold exactly one row, now with the new latitude 31.5.
            MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM HISTORYDATA WHERE TERMINALCODE = :TERMINALCODE", Terminal).Length == 2
                && MainDatabase.Rows("SELECT * FROM REALCOORDINATE WHERE TERMINALCODE = :TERMINALCODE", Terminal).Select(r => Convert.ToDecimal(r["LATITUDE"])).SequenceEqual(new[] { 31.5m }));
            // Single throws if a second status row was added, so this also checks that REALSTATUS
            // was updated in place.
            Assert.Equal(time.AddSeconds(10), Convert.ToDateTime(MainDatabase.Rows("SELECT * FROM REALSTATUS WHERE TERMINALCODE = :TERMINALCODE", Terminal).Single()["TRAVELTIME"]));
        }

        [Fact]
        public void BuffersWriteTheirRows()
        {
            // A terminal code of its own keeps these rows apart from the Terminal rows the other
            // tests write. The alarm pushes still use Terminal, because the CARID check needs its
            // seeded car binding.
            const uint code = 10002;
            FaultBuffer.Create().Push(new FaultEntity { TerminalCode = code, GUID = "f1", FaultCode = "0102030405", SPN = 258, FMI = 3, SA = 5, EventFlag = 0, BeginTime = new DateTime(2026, 12, 1, 10, 0, 0) });
            PressKeyAlarmBuffer.Create().Push(new PressKeyAlarmEntity { TerminalCode = code, BtnPress = 1, Content = "按键报警 按下", BeginTime = new DateTime(2026, 12, 1, 10, 0, 5), Latitude = 31.2 });
            // Both login pushes share GUID "A". The test expects a single TERMINALLOGINSTATUS row,
            // holding the later Status 0.
            LoginExecuteBuffer.Create().Push(new TerminalLoginStatusEntity { TerminalCode = code, Status = 1, GUID = "A" });
            LoginExecuteBuffer.Create().Push(new TerminalLoginStatusEntity { TerminalCode = code, Status = 0, GUID = "A" });
            // The variables are pushed under "ABCDEF" and the usage record under "abcdef". The
            // test still expects the record's DBCID to reach both variables.
            DBCVarinameBuffer.Create().Push(new DBCVariableEntity { MD5Code = "ABCDEF", Serial = 1, DataType = 1, VariableName = "车速" });
            DBCVarinameBuffer.Create().Push(new DBCVariableEntity { MD5Code = "ABCDEF", Serial = 2, DataType = 1, VariableName = "转速" });
            DbcTerminalUsedRecordBuffer.Create().Push(new DbcTerminalUseredRecordEntity { TerminalCode = code, Md5Code = "abcdef", BeginTime = new DateTime(2026, 12, 1, 9, 0, 0) });
            var alarmTime = new DateTime(2026, 12, 1, 11, 0, 0);
            // The second push repeats terminal, type and begin time and adds an EndTime. It must
            // close the row the first push opened rather than add one, which the Single below
            // checks.
            AlarmBuffer.Create().Push(new TerminalAlarmStatus { TerminalCode = Terminal, AlarmType = 2, BeginTime = alarmTime, Operation = 1 });
            AlarmBuffer.Create().Push(new TerminalAlarmStatus { TerminalCode = Terminal, AlarmType = 2, BeginTime = alarmTime, EndTime = alarmTime.AddMinutes(1), Operation = 2 });

            // The last condition also goes through DbProvider: it waits until the terminal's DBC
            // record exists and its DBCID already has both variables.
            MainDatabase.WaitFor(() => MainDatabase.Rows("SELECT * FROM FAULT WHERE TERMINALCODE = :TERMINALCODE", code).Length == 1
                && MainDatabase.Rows("SELECT * FROM PRESSKEYALARM WHERE TERMINALCODE = :TERMINALCODE", code).Length == 1
                && MainDatabase.Rows("SELECT * FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE AND STATUS = 0", code).Length == 1
                && MainDatabase.Rows("SELECT * FROM DBCTERMINALUSEDRECORD WHERE TERMINALCODE = :TERMINALCODE", code).Length == 1
                && DbProvider.Create().Query(new DbcTerminalUseredRecordEntity { TerminalCode = code }).Cast<DbcTerminalUseredRecordEntity>()
                    .Any(r => DbProvider.Create().Query(new DBCVariableEntity { DbcId = r.DBCID }).Count == 2)
                && MainDatabase.Rows("SELECT * FROM TERMINALALARM WHERE TERMINALCODE = :TERMINALCODE AND ENDTIME IS NOT NULL", Terminal).Length == 1, 60);

            var fault = MainDatabase.Rows("SELECT * FROM FAULT WHERE TERMINALCODE = :TERMINALCODE", code)[0];
            Assert.Equal(new[] { 258m, 3m, 5m }, new[] { Convert.ToDecimal(fault["SPN"]), Convert.ToDecimal(fault["FMI"]), Convert.ToDecimal(fault["SA"]) });
            var key = MainDatabase.Rows("SELECT * FROM PRESSKEYALARM WHERE TERMINALCODE = :TERMINALCODE", code)[0];
            Assert.Equal(DBNull.Value, key["ENDTIME"]);
            // Two login pushes, yet one row: the second updated the first.
            Assert.Single(MainDatabase.Rows("SELECT * FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE", code));
            // The alarm row gets the car the terminal is bound to, and its update closes that row.
            var alarm = MainDatabase.Rows("SELECT * FROM TERMINALALARM WHERE TERMINALCODE = :TERMINALCODE", Terminal).Single();
            Assert.Equal(1m, Convert.ToDecimal(alarm["CARID"]));
            Assert.Equal(alarmTime.AddMinutes(1), Convert.ToDateTime(alarm["ENDTIME"]));

            // What a login reads (AuthenticateLogicF1Method): the terminal's DBC record with its DBCID, then that DBC's variables.
            var record = (DbcTerminalUseredRecordEntity)DbProvider.Create().Query(new DbcTerminalUseredRecordEntity { TerminalCode = code }).Single();
            Assert.Equal("abcdef", record.Md5Code);
            var variables = DbProvider.Create().Query(new DBCVariableEntity { DbcId = record.DBCID }).Cast<DBCVariableEntity>();
            // The names are expected back in Serial order, 1 then 2.
            Assert.Equal(new[] { "车速", "转速" }, variables.Select(v => v.VariableName));
        }

        [Fact]
        public void BaseTerminalCacheAnswersRegisteredTerminalsFromTheDatabase()
        {
            var terminal = BaseTerminalCache.Create().Query(Terminal);
            Assert.Equal("TL0010001", terminal.BarCode);
            Assert.True(terminal.IsBinding);
            Assert.Equal(1, terminal.DbSeq);
            // Terminal + 100 is 10101, which the seed data does not register, so the cache returns
            // null.
            Assert.Null(BaseTerminalCache.Create().Query(Terminal + 100));
            // The car-binding cache is keyed by terminal code.
            Assert.Equal("沪A10001", DataCacheControler.Create().BndCarContactsCache.BindinfoDictionary[Terminal].CARNUMBERSID);
        }

        [Fact]
        public void InitTerminalStatusSetsEveryTerminalOffline()
        {
            // Sets the terminal online first, so the reset below has a 1 to change.
            Assert.True(DbProvider.Create().Update(new TerminalLoginStatusEntity { TerminalCode = Terminal, Status = 1, GUID = "G" }));
            Assert.Equal(1m, Convert.ToDecimal(MainDatabase.Rows("SELECT STATUS FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE", Terminal).Single()[0]));

            Assert.True(DataCacheControler.Create().InitTerminalStatus());
            Assert.Equal(0m, Convert.ToDecimal(MainDatabase.Rows("SELECT STATUS FROM TERMINALLOGINSTATUS WHERE TERMINALCODE = :TERMINALCODE", Terminal).Single()[0]));
        }

        [Fact]
        public void SmsSendCountAddsUpPerDay()
        {
            var day = new DateTime(2026, 11, 30, 9, 0, 0);
            // Two updates on the same day, five hours apart, add up to a single row for that day:
            // 3 + 2 = 5. The row is picked by its date, because SENDTIME keeps whatever time the
            // store wrote.
            Assert.True(DbProvider.Create().Update(new X_CAR_SMSSENDCOUNT { SENDTIME = day, COUNT = 3 }));
            Assert.True(DbProvider.Create().Update(new X_CAR_SMSSENDCOUNT { SENDTIME = day.AddHours(5), COUNT = 2 }));
            Assert.Equal(5m, Convert.ToDecimal(MainDatabase.Rows("SELECT COUNT, SENDTIME FROM X_CAR_SMSSENDCOUNT").Single(r => Convert.ToDateTime(r[1]).Date == day.Date)[0]));
        }

        /// <summary>
        /// Only the time and latitude change between frames. Longitude 121.5, speed 60, voltage
        /// 12.5, the MD5 value and the two Data values are what the assertions above compare.
        /// </summary>
        private static RealtimeUpEntity Frame(DateTime time, decimal latitude)
        {
            var entity = new RealtimeUpEntity
            {
                TerminalCode = Terminal,
                TravelTime = time,
                IsCache = 1,
                IsRealtimeCoordinate = 1,
                Latitude = latitude,
                Longitude = 121.5m,
                GPSCarSpeed = 60m,
                Voltage1 = 12.5,
                ClientDBCMD5Value = "2b1e",
                Data = new[] { 1.5m, 2m },
            };
            entity.Units.Add(new BaseFNEntity { AFN = 0x0C, FN = 0x0101 });
            return entity;
        }
    }
}
