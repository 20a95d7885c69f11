/*
 * Picks the data template for a list item from its category id. BookInfo and AIChatRecentItem
 * items supply their CategoryId, ids 11 and 21 map to their own templates, and every other id
 * falls back to DefaultTemplate.
 */
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public class BookListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate ZiYanTemplate { get; set; }
        public DataTemplate XinGaiNianTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items of any other type keep 0, which matches no case and so get DefaultTemplate.
            int categoryId = 0;
            if (item is BookInfo bookInfo)
            {
                categoryId = bookInfo.CategoryId;
            }
            else if (item is AIChatRecentItem aiChatRecentItem)
            {
                categoryId = aiChatRecentItem.CategoryId;
            }

            // A template property that was never set is returned as null.
            switch (categoryId)
            {
                case 11: //字眼分析
                    return this.ZiYanTemplate;
                case 21: //新概念口语
                    return this.XinGaiNianTemplate;
                default:
                    return this.DefaultTemplate;
            }
        }
    }
}
