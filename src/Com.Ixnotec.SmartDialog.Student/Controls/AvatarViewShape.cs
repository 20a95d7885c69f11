namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    /// <summary>
    /// Shape choices for an avatar view: rectangle, ellipse or rounded square.
    /// </summary>
    public enum AvatarViewShape
    {
        Rectangle,
        Ellipse,
        RoundedSquare,
    }
}
