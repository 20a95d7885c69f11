/*
 * Opens an encrypted SQLite database in the app's data folder and exposes async CRUD plus a few
 * scoped queries over four tables. The key comes from a first-run timestamp kept in settings, so
 * the same key is rebuilt on each launch while that setting persists. Chat queries filter by the
 * logged-in user's id, so LoginInfo.Current must be set before they run.
 */
using System;
using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.Core;
using SQLite;
using System.Security.Cryptography;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Utils;
using System.Threading.Tasks;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class DatabaseService : IDatabaseService
    {
        protected readonly SQLiteAsyncConnection database;

        public DatabaseService(ILocalFileService fileService)
        {
            DateTime initDatetime = SettingService.InitDateTime;
            // UtcStart marks the setting as not yet set; on first run the current time is stored
            // so later launches rebuild the same key.
            if(initDatetime == Constants.UtcStart)
            {
                initDatetime = DateTime.Now;
                SettingService.InitDateTime = initDatetime;
            }

            // The format drops fractions of a second, so the stored value always gives the same
            // string; for example, a time of 14:05:09 gives a string ending in 140509.
            string key = CommonUtils.GetSHA1(initDatetime.ToString("yyyyMMddHHmmss"), 0); //加密秘钥
            string dbFile = fileService.GetDataFilePath("smart_dialog.db3", new string[] { "db" });
            // The true argument stores DateTime values as ticks.
            SQLiteConnectionString connectionString = new SQLiteConnectionString(dbFile, true, key);
            database = new SQLiteAsyncConnection(connectionString);
            // The tables are created before the service is handed out, so the first query finds them.
            InitDb().GetAwaiter().GetResult();
        }

        public virtual Task InitDb()
        {
            return database.CreateTablesAsync<
                                              LoginInfo,
                                              AIChatHistoryItem,
                                              AIChatRecentItem,
                                              BookInfo
                                              >();
        }

        public Task<int> ClearTable(string tableName)
        {
            // Closing brackets in the name are doubled so it stays one quoted identifier; for
            // example, a]b becomes [a]]b].
            return database.ExecuteAsync($"DELETE FROM [{tableName?.Replace("]", "]]")}]");
        }

        public Task<int> ClearTable<T>() where T : new()
        {
            return database.DeleteAllAsync<T>();
        }

        public Task<int> ClearAutoIncreaseLog()
        {
            // SQLite keeps AUTOINCREMENT counters in sqlite_sequence; emptying it lets emptied
            // tables start their ids at 1 again.
            return ClearTable("sqlite_sequence");
        }

        public Task<List<T>> GetTableDataList<T>() where T : new()
        {
            return database.Table<T>().ToListAsync();
        }

        public Task<int> InsertAllData<T>(IEnumerable<T> items) where T : new()
        {
            return database.InsertAllAsync(items);
        }

        public Task<int> UpdateAllData<T>(IEnumerable<T> items) where T : new()
        {
            return database.UpdateAllAsync(items);
        }

        public Task<int> Insert(object item)
        {
            return database.InsertAsync(item);
        }

        public Task<int> UpdateData(object item)
        {
            return database.UpdateAsync(item);
        }

        public Task<int> InsertOrUpdate(object item)
        {
            // Replaces the whole row that has the same primary key, or inserts when there is none.
            return database.InsertOrReplaceAsync(item);
        }

        public Task<int> DeleteData(object item)
        {
            return database.DeleteAsync(item);
        }

        public Task<T> GetOneFromPk<T>(object pk) where T : new()
        {
            // Resolves to null when no row has that key.
            return database.FindAsync<T>(pk);
        }

        public Task<List<AIChatRecentItem>> GetChatRecentItems()
        {
            // Pinned chats come first, then the most recent, for the current user only.
            return database.QueryAsync<AIChatRecentItem>("SELECT * FROM [AIChatRecentItem] WHERE UserId=? Order By IsTop DESC, LastTime DESC", LoginInfo.Current.Id);
        }

        public Task<List<AIChatHistoryItem>> GetChatHistoryItems(int bookId, long lastExcludeId = 0, int countFromEnd = 0)
        {
            var sql = "SELECT * FROM [AIChatHistoryItem] WHERE UserId=? AND BookId=?";
            // For example, lastExcludeId 120 and countFromEnd 20 build "... AND Id < 120 Order By
            // SendTime DESC LIMIT 20", which gives the newest 20 messages before id 120, newest
            // first; with both zero, all rows come back oldest first.
            if(lastExcludeId > 0)
            {
                sql += $" AND Id < {lastExcludeId}";
            }

            sql += " Order By ";
            if(countFromEnd > 0)
            {
                sql += $"SendTime DESC LIMIT {countFromEnd}";
            }
            else
            {
                sql += "SendTime ASC";
            }

            return database.QueryAsync<AIChatHistoryItem>(sql, LoginInfo.Current.Id, bookId);
        }

        public Task<int> DeleteChatHistory(int bookId)
        {
            return database.ExecuteAsync("DELETE FROM [AIChatHistoryItem] WHERE UserId=? AND BookId=?", LoginInfo.Current.Id, bookId);
        }

        public Task<BookInfo?> GetReadingBookResource(int BookId)
        {
            return database.FindAsync<BookInfo>(BookId);
        }

        public Task<List<BookInfo>> GetBookInfos(int CategoryId)
        {
            return database.QueryAsync<BookInfo>("SELECT * FROM [BookInfo] WHERE CategoryId=?", CategoryId);
        }

        public Task<int> DeleteCategoryBook(int categoryId)
        {
            return database.ExecuteAsync("DELETE FROM [BookInfo] WHERE CategoryId=?", categoryId);
        }
    }
}
