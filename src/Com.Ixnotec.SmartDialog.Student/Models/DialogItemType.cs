/*
 * Dialog item kinds; by implicit numbering, TransAuto is 2 and TagLabel is 3.
 */
namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 用来区分AI的问题和用户的回答
    /// </summary>
    public enum DialogItemType
    {
        User = 0,
        AI = 1,
        TransAuto,
        TagLabel,
    }
}
