/*
 * Asynchronous access to a local database. Generic calls clear, list, insert, update and fetch
 * rows by entity type or key, and object calls write single items. Dedicated queries read and
 * delete chat records and book records by book or category id. The integer results are returned
 * as-is from the implementation.
 */
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IDatabaseService
    {
        Task InitDb();

        //清除表数据并重置自增开始
        Task<int> ClearTable(string tableName);

        //清除表数据并重置自增开始
        Task<int> ClearTable<T>() where T : new();

        Task<int> ClearAutoIncreaseLog();

        Task<List<T>> GetTableDataList<T>() where T : new();

        Task<int> InsertAllData<T>(IEnumerable<T> items) where T : new();

        Task<int> UpdateAllData<T>(IEnumerable<T> items) where T : new();

        Task<int> UpdateData(object item);

        Task<int> Insert(object item);

        Task<int> InsertOrUpdate(object item);

        Task<int> DeleteData(object item);

        Task<T> GetOneFromPk<T>(object pk) where T : new();

        Task<List<AIChatRecentItem>> GetChatRecentItems();

        Task<List<AIChatHistoryItem>> GetChatHistoryItems(int bookId, long lastExcludeId = 0, int countFromEnd = 0);

        Task<int> DeleteChatHistory(int bookId);

        Task<BookInfo> GetReadingBookResource(int bookId);

        // 查询本地数据库里的图书
        Task<List<BookInfo>> GetBookInfos(int CategoryId);

        // 删除本地数据库里的图书类型
        Task<int> DeleteCategoryBook(int categoryId);
    }
}
