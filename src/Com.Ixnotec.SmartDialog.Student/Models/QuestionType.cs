namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 问题类型
    /// </summary>
    public enum QuestionType
    {
        /// <summary>
        /// 单选
        /// </summary>
        SingleChoice = 1,

        /// <summary>
        /// 多选
        /// </summary>
        MultipleChoice = 2
    }
}
