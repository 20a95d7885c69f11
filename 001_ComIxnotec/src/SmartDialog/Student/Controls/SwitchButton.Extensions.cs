namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    /// <summary>
    /// Shape choices for an avatar view: rectangle or ellipse.
    /// </summary>
    public enum AvatarViewShape
    {
        Rectangle,
        Ellipse,
    }
}
